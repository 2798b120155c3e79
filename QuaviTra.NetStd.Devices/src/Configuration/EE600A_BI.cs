/*
 * BI variant of EE600A with its own hardware code and device name, whose calibrated volume flow
 * range admits negative values.
 */
namespace QuaviTra.NetStd.Devices.Configuration;

using System.Collections.Generic;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

internal class EE600A_BI : EE600A
{
    public override IDictionary<ushort, string> BootloaderHWCode =>
        new Dictionary<ushort, string>
        {
            { 0x60AB, "EE6x0A-BI" }
        };

    public override string ModelText => "EE600A-BI";

    /// <summary>
    /// Adds the same three features that EE600A already appends, on top of EE600A's own set.
    /// </summary>
    public override HashSet<DeviceFeature> DefaultFeatures => base.DefaultFeatures.Append(
        DeviceFeature.ImportExport,
        DeviceFeature.LiveValues,
        DeviceFeature.UserText
    );

    /// <summary>
    /// VolumeFlowCalibrated spans -10000 to 10000 here instead of 0 to 10000; the other two ranges
    /// match EE600A.
    /// </summary>
    public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
        MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
        {
            { MVCode.VolumeFlowCalibrated, new Limit<double>(-10000, 10000) },
            { MVCode.StandardVolumeFlow, new Limit<double>(0, 100) },
            { MVCode.MassFlow, new Limit<double>(0, 10000) },
        });

    public override string GetCustomDeviceName(System.Collections.Generic.IEnumerable<Measurement.MVCode> supportedMeasurands)
    {
        return AppResources.deviceName_EE600A_BI;
    }
}
