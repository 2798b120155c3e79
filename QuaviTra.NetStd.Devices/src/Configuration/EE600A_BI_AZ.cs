/*
 * Auto-zero version of EE600A_BI: ModelText becomes "EE600A-BI-AZ", and the 0x60AB hardware code
 * is inherited.
 */
namespace QuaviTra.NetStd.Devices.Configuration;

using QuaviTra.NetStd.Devices.Features;

internal class EE600A_BI_AZ : EE600A_BI
{
    public override string ModelText => base.ModelText + "-AZ";

    public override string GetCustomDeviceName(System.Collections.Generic.IEnumerable<Measurement.MVCode> supportedMeasurands)
    {
        return AppResources.deviceName_EE600A_BI_AZ;
    }

    public override AutoZero AutoZeroSettings { get; } = new AutoZero();
}
