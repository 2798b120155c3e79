/*
 * Auto-zero version of EE600AZL that inherits its hardware code 0x60A2 and output limits.
 */
namespace QuaviTra.NetStd.Devices.Configuration;

using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

internal class EE600AZLAZ : EE600AZL
{
    public override string ModelText => "EE600A-ZL-AZ";

    public override string GetCustomDeviceName(System.Collections.Generic.IEnumerable<Measurement.MVCode> supportedMeasurands)
    {
        return AppResources.deviceName_EE600A_ZL_AZ;
    }

    /// <summary>
    /// The auto-zero interval is bounded 90 to 10080, while the other AZ variants keep the AutoZero
    /// defaults.
    /// </summary>
    public override AutoZero AutoZeroSettings { get; } = new AutoZero
    {
        IntervalLimit = new Limit<uint>(90, 10080)
    };
}
