using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Calibration reset'
/// </summary>
public class CalibrationResetCmdParams : EECmdParamBase<EECmdResultBase>
{
    /// <summary>
    /// Constructor for probe zero
    /// </summary>
    public CalibrationResetCmdParams() 
        : base(99)
    {
    }

    /// <summary>
    /// Constructor for other resets
    /// </summary>
    /// <param name="mode">Reset mode (0: PSE zero, 1: PSE output, 2: Sensor values)</param>
    /// <param name="data">Data for resetting, depending on <paramref name="mode"/></param>
    /// <param name="variantIndex">Optional variant index for the reset of sensor values</param>
    /// <remarks>Always use <see cref="SensorTypeAttribute.Variants"/> and
    /// insert <see cref="SensorVariantAttribute.VariantIndex"/></remarks>
    public CalibrationResetCmdParams(
        byte mode, byte data, byte? variantIndex = null) 
        : base(99)
    {
        // The mode is kept so ConvertData can tell whether byte 1 is a measurand code.
        _mode = mode;

        // Modes other than 1 or 2, including 0, leave CmdData as the base set it, so data and
        // variantIndex are not sent.
        if (mode == 1) // ==> PSE output
        {
            // Output numbers start at 1.
            if (data < 1)
                throw new ArgumentOutOfRangeException(
                    "Output number must be equal or greater than 1");
            CmdData = [mode, data];
        }
        else if (mode == 2) // ==> Sensor values
        {
            // The variant index is appended as a third byte only when one is given.
            CmdData = variantIndex == null 
                ? [mode, data]
                : [mode, data, (byte)variantIndex];
        }
    }

    /// <summary>
    /// In mode 2, byte 1 is translated in place from MVCode to the device's measurand index before
    /// sending. Without converters it is sent unchanged.
    /// </summary>
    internal override void ConvertData(IEECmdConverters? protConverters)
    {
        if (protConverters != null && _mode == 2) // ==> Sensor Values
            CmdData![1] = protConverters.MVCodeToEE31MVIndex((MVCode)CmdData[1], false);
    }

    private readonly byte _mode;
}
