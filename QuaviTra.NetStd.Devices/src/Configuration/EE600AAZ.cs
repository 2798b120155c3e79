/*
 * Auto-zero variant of EE600A with its own hardware code 0xE601 and device name, plus default
 * AutoZero settings created once per instance.
 */
namespace QuaviTra.NetStd.Devices.Configuration;

using System.Collections.Generic;

using QuaviTra.NetStd.Devices.Features;

internal class EE600AAZ : EE600A
{
    public override IDictionary<ushort, string> BootloaderHWCode =>
        new Dictionary<ushort, string>
        {
            { 0xE601, "EE6x0-AZ" }
        };

    /// <summary>
    /// Resolves to "EE600A-AZ".
    /// </summary>
    public override string ModelText => base.ModelText + "-AZ";

    public override string GetCustomDeviceName(System.Collections.Generic.IEnumerable<Measurement.MVCode> supportedMeasurands)
    {
        return AppResources.deviceName_EE600AAZ;
    }

    public override AutoZero AutoZeroSettings { get; } = new AutoZero();
}
