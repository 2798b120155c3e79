/*
 * Presents a measurand code with its display text and class text. It builds the combined "class
 * [code]" label either for an instance or through static calls with the same rule.
 */
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.Measurement;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

public class MeasurandViewModel
{
    /// <summary>
    /// Resource key shown instead of the class and code when the code is MCNULL; null or empty
    /// means no override.
    /// </summary>
    private readonly string invalidDefaultClassAndcodeOverride;

    public MeasurandViewModel(MVCode mvCode, string invalidDefaultClassAndcodeOverride = null)
    {
        this.invalidDefaultClassAndcodeOverride = invalidDefaultClassAndcodeOverride;
        Code = mvCode;
        // Text, class and class text are looked up once here and stay fixed for the instance.
        Text = StringLoader.MVCodeString(mvCode);
        MeasurandClass = MVEnumerator.GetClass(mvCode);
        ClassText = StringLoader.MVClassString(MeasurandClass);
    }

    public string Text { get; }
    public string ClassText { get; }

    public string ClassAndCode
    {
        get
        {
            // Both conditions must hold: an override set with a valid code, or MCNULL without an
            // override, still gives the normal label.
            if (!string.IsNullOrEmpty(invalidDefaultClassAndcodeOverride) && Code == MVCode.MCNULL)
            {
                return LocalizationProvider.GetLocalizedValue<string>(invalidDefaultClassAndcodeOverride);
            }

            // For example, class text "Voltage" and code text "U1" give "Voltage [U1]".
            return ClassText + " [" + Text + "]";
        }
    }

    public MVCode Code { get; }
    public MVClass MeasurandClass { get; }

    public static string                   ClassAndCodeString(MVCode mvCode, string codeString, string classString, string invalidDefaultClassAndcodeOverride = null)
    {
        if (!string.IsNullOrEmpty(invalidDefaultClassAndcodeOverride) && mvCode == MVCode.MCNULL)
        {
            return LocalizationProvider.GetLocalizedValue<string>(invalidDefaultClassAndcodeOverride);
        }

        return classString + " [" + codeString + "]";
    }

    /// <summary>
    /// Looks up both strings from the code and delegates, giving the same label as ClassAndCode on
    /// a new instance.
    /// </summary>
    public static string ClassAndCodeString(MVCode mvCode, string invalidDefaultClassAndcodeOverride = null) => ClassAndCodeString(mvCode, StringLoader.MVCodeString(mvCode), StringLoader.MVClassString(MVEnumerator.GetClass(mvCode)), invalidDefaultClassAndcodeOverride);
}
