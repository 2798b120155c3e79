/*
 * Holds a labelled numeric value with a display precision and a warning flag that a supplied
 * function computes on demand.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public class ValueWithWarningViewModel : LocalizationViewModelBase
{
    private readonly string labelTranslationKey;

    private readonly Func<bool> isWarning;
    
    private double value;
    private int precision;

    public ValueWithWarningViewModel(string translationKey, double value, int precision, Func<bool> isWarningFunc)
    {
        labelTranslationKey = translationKey;
        this.value = value;
        Precision = precision;

        isWarning = isWarningFunc;
    }

    /// <summary>
    /// The label is looked up from the translation key each time it is read.
    /// </summary>
    public string Label => FromTranslation(labelTranslationKey, "Label");
    
    public int Precision
    {
        get => precision;
        set => SetProperty(ref precision, value);
    }

    public double Value
    {
        get => value; 
        set
        {
            if (SetProperty(ref this.value, value))
            {
                // Warning has no stored state, so each value change notifies it to make the view
                // run the warning function again.
                RaisePropertyChanged(nameof(Warning)); 
            }
        }
    }

    public bool Warning => isWarning();
}
