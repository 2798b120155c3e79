/*
 * Configures the EE600A flow device and acts as the base class for the AZ, ZL and BI variants,
 * which override its hardware code, model text, device name and a few ranges. Display measurands
 * are limited per application through a dictionary rebuilt on every read. In it, each application
 * also offers the same five calibrated volume flow codes.
 */
namespace QuaviTra.NetStd.Devices.Configuration;

using System.Collections.Generic;
using System.Linq;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

internal class EE600A : DeviceConfigurationBase
{
    /// <summary>
    /// A fresh dictionary mapping hardware code 0x600A to its text is returned on each read;
    /// subclasses replace it rather than add to it.
    /// </summary>
    public override IDictionary<ushort, string> BootloaderHWCode =>
        new Dictionary<ushort, string>
        {
            { 0x600A, "EE6x0A" }
        };

    public override string ModelText => "EE600A";

    public override DifferentialPressureApplications DifferentialPressureApplicationSettings { get; }

    public override BusProtocolType CustomerBusProtocol => BusProtocolType.AsciiLight485;

    public override HashSet<DeviceFeature> DefaultFeatures => base.DefaultFeatures.Append(
        DeviceFeature.ImportExport,
        DeviceFeature.LiveValues,
        DeviceFeature.UserText
    );

    /// <summary>
    /// Only three flow measurands get default ranges: StandardVolumeFlow is capped at 100 while the
    /// other two reach 10000. EE600A_BI widens VolumeFlowCalibrated to admit negative values.
    /// </summary>
    public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
        MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
        {
            { MVCode.VolumeFlowCalibrated, new Limit<double>(0, 10000) },
            { MVCode.StandardVolumeFlow, new Limit<double>(0, 100) },
            { MVCode.MassFlow, new Limit<double>(0, 10000) },
        });

    public override bool DisplayModeOffSupported => false;

    public override IReadOnlyDictionary<ApplicationId, MVCode[]> DisplayMVCodesLimitedByApplication
    {
        get
        {
            // Dictionary.Add throws on a repeated key, so each ApplicationId may be added only
            // once. Every list ends with VolumeFlowCalibrated, its Body/Left/Right variants and
            // VolumeFlowAverage; the leading codes set the applications apart, e.g. AirVelocity
            // puts four air velocity codes first for nine in total.
            Dictionary<ApplicationId, MVCode[]> dictionary = new Dictionary<ApplicationId, MVCode[]>();

            //default (display)
            dictionary.Add(ApplicationId.VolumeFlowRate, new[] {
                    MVCode.VolumeFlowCalibrated,
                    MVCode.VolumeFlowCalibratedBody,
                    MVCode.VolumeFlowCalibratedLeft,
                    MVCode.VolumeFlowCalibratedRight,
                    MVCode.VolumeFlowAverage,
                });

            // air velocity
            dictionary.Add(ApplicationId.AirVelocity,
                new[] {
                    MVCode.AirVelocity,
                    MVCode.AirVelocityBody,
                    MVCode.AirVelocityLeft,
                    MVCode.AirVelocityRight,
                    MVCode.VolumeFlowCalibrated,
                    MVCode.VolumeFlowCalibratedBody,
                    MVCode.VolumeFlowCalibratedLeft,
                    MVCode.VolumeFlowCalibratedRight,
                    MVCode.VolumeFlowAverage,
                });

            // differential pressure
            dictionary.Add(ApplicationId.DifferentialPressure,
                new[] {
                    MVCode.DifferentialPressureLive,
                    MVCode.DifferentialPressureAsPaValueLive,
                    MVCode.VolumeFlowCalibrated,
                    MVCode.VolumeFlowCalibratedBody,
                    MVCode.VolumeFlowCalibratedLeft,
                    MVCode.VolumeFlowCalibratedRight,
                    MVCode.VolumeFlowAverage,
                });

            // standard volume flow
            dictionary.Add(ApplicationId.DFStandardVolumeFlow,
                new[] {
                    MVCode.StandardVolumeFlow,
                    MVCode.VolumeFlowCalibrated,
                    MVCode.VolumeFlowCalibratedBody,
                    MVCode.VolumeFlowCalibratedLeft,
                    MVCode.VolumeFlowCalibratedRight,
                    MVCode.VolumeFlowAverage,
                });

            // mass flow
            dictionary.Add(ApplicationId.DFMasssFlow,
                new[] {
                    MVCode.MassFlow,
                    MVCode.MassFlowBody,
                    MVCode.VolumeFlowCalibrated,
                    MVCode.VolumeFlowCalibratedBody,
                    MVCode.VolumeFlowCalibratedLeft,
                    MVCode.VolumeFlowCalibratedRight,
                    MVCode.VolumeFlowAverage,
                });

            // A new dictionary and new arrays are built on each get, so a caller may modify the
            // result without affecting later reads.
            return dictionary;
        }
    }

    public override RangeBar RangeBarSettings { get; }

    public override IReadOnlyCollection<MVClass> MainMeasurands => new[]{
            MVClass.VolumeFlowCalibrated
        };

    public override ResponseTimeFeature ResponseTime { get; }

    public override int? SoftwareConfigurationJumperPos => 8;

    /// <summary>
    /// The name comes from AppResources instead of a literal, and the measurands argument is
    /// ignored.
    /// </summary>
    public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
    {
        return AppResources.deviceName_EE600A;
    }

    /// <summary>
    /// Both live values are requested regardless of measurands; EE600AZL narrows this to the first
    /// one only.
    /// </summary>
    public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands)
    {
        return new[] { LiveValue.FirstLiveValue, LiveValue.SecondLiveValue };
    }
}
