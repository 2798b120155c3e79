/*
 * ZL variant of EE600A that adds analog output error indication limits, makes output min/max
 * read-only, drops the backlight switch and requests only the first live value.
 */
namespace QuaviTra.NetStd.Devices.Configuration;

using System.Collections.Generic;

using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

internal class EE600AZL : EE600A
{
    /// <summary>
    /// The error indication window is 4 to 21 for current mode and 0 to 11 for voltage mode; a new
    /// dictionary is built on each read.
    /// </summary>
    public override IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutputErrorIndicationLimit =>
        new Dictionary<AnalogOutputMode, Limit<float>>
        {
            { AnalogOutputMode.Current, new Limit<float>(4, 21) },
            { AnalogOutputMode.Voltage, new Limit<float>(0, 11) },
        };

    public override IDictionary<ushort, string> BootloaderHWCode =>
        new Dictionary<ushort, string>
        {
            { 0x60A2, "EE6x0A-ZL" }
        };

    /// <summary>
    /// Written as a literal rather than derived from the base ModelText.
    /// </summary>
    public override string ModelText => "EE600A-ZL";

    public override bool DisplayEnableBackLightSwitch => false;

    public override bool OutputMinMaxReadOnly => true;

    public override RangeBar RangeBarSettings { get; }

    public override string GetCustomDeviceName(System.Collections.Generic.IEnumerable<Measurement.MVCode> supportedMeasurands)
    {
        return AppResources.deviceName_EE600A_ZL;
    }

    public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<Measurement.MVCode> supportedMeasurands)
    {
        return new[] { LiveValue.FirstLiveValue };
    }
}
