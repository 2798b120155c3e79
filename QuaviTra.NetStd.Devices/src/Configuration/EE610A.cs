/*
 * Configures a device series through overrides of DeviceConfigurationBase: bootloader hardware
 * code 0x600A, customer bus protocol NoneOrCustomerSpecific12, the single OneLine display mode,
 * default measurand ranges, software configuration jumper position 8 and output ids 1 and 2.
 * Measure is the only key in both the display-mode map and the display-measurand map.
 * LimitOutputMVCodes reads its list back from the display getter, so the output list and the
 * display list always match. RequestOutputIds ignores its argument and returns the same two ids
 * for any input, null included. EE610AAZ and EE610A_BI derive from this class without overriding
 * the display or output members.
 */
using System.Collections.Generic;
using System.Linq;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>EE610A-Series configuration</summary>
    // ReSharper disable once InconsistentNaming - this is how it is defined in product naming
    internal class EE610A : DeviceConfigurationBase
    {
        ///<inheritdoc/>
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
                                                                        {
                                                                            {0x600A, "EE6x0A"} // EE610A
                                                                        };

        ///<inheritdoc/>
        public override string ModelText => "EE610A";

        ///<inheritdoc/>
        public override BusProtocolType CustomerBusProtocol => BusProtocolType.NoneOrCustomerSpecific12;

        /// <inheritdoc/>
        public override HashSet<DeviceFeature> DefaultFeatures =>
            base.DefaultFeatures.Append(DeviceFeature.ImportExport,
                                        DeviceFeature.LiveValues,
                                        DeviceFeature.UserText);

        ///<inheritdoc/>
        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
            MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
                                     {
                                         { MVCode.HumidityAndTemperature, new Limit<double>(-100, 100) },
                                         { MVCode.DewPointTemperature, new Limit<double>(0, 100) },
                                         { MVCode.Voltage, new Limit<double>(0, 10000) }
                                     });

        ///<inheritdoc/>
        public override IReadOnlyCollection<DisplayMode> DisplayModes => [
                                                                             DisplayMode.OneLine
                                                                         ];

        ///<inheritdoc/>
        public override IReadOnlyDictionary<ApplicationId, IReadOnlyCollection<DisplayMode>>
            DisplayModeLimitedByApplication =>
                new Dictionary<ApplicationId, IReadOnlyCollection<DisplayMode>>
                {
                    {
                        ApplicationId.Measure,
                        DisplayModes.ToArray()
                    }
                };

        /// <summary>off mode support</summary>
        /// <remarks>The ModBus API writes 0 to MVCode range for display lines instead of a separat off mode via product configuration.
        /// Off mode would be confusing with range 0 selector visible at UI</remarks>
        public override bool DisplayModeOffSupported => false;

        ///<inheritdoc/>
        public override IReadOnlyDictionary<ApplicationId, MVCode[]> DisplayMVCodesLimitedByApplication
        {
            // Builds a fresh dictionary and array on each read. LimitOutputMVCodes calls this
            // getter every time it is read, so each output-limit read also allocates.
            get
            {
                // Holds one key only, Measure, matching DisplayModeLimitedByApplication. Any other
                // ApplicationId has no entry here.
                Dictionary<ApplicationId, MVCode[]> result = new Dictionary<ApplicationId, MVCode[]>();
                // These are the same five codes that close every list of the EE600D display
                // getter, but here they make up the whole list. Unlike EE600D, the default range
                // for HumidityAndTemperature is -100 to 100, not 0 to 10000.
                MVCode[] standardTransmitterMVCodes = [
                                                          MVCode.HumidityAndTemperature,
                                                          MVCode.RelativeHumidity,
                                                          MVCode.ActualTemperature,
                                                          MVCode.RecalculatedTemperature,
                                                          MVCode.Uptime,
                                                      ];
                // LimitOutputMVCodes indexes this map with ApplicationId.Measure. If this key is
                // removed or changed, that property throws KeyNotFoundException instead of
                // returning null.
                result.Add(ApplicationId.Measure, standardTransmitterMVCodes);
                // The MVCode[] built here is also what LimitOutputMVCodes hands out for that read,
                // as a read-only collection view over the same array.
                return result;
            }
        }

        ///<inheritdoc/>
        public override IReadOnlyCollection<MVCode>? LimitOutputMVCodes =>
            DisplayMVCodesLimitedByApplication[ApplicationId.Measure];

        /// <summary>possibles range bar settings of this device</summary>
        public override RangeBar RangeBarSettings { get; }

        ///<inheritdoc/>
        public override IReadOnlyCollection<MVClass> MainMeasurands => [
                                                                           MVClass.Temperature
                                                                       ];

        ///<inheritdoc/>
        public override ResponseTimeFeature ResponseTime { get; }

        /// <summary>software configuration jumper position</summary>
        /// <remarks>jumper settings will be ignored</remarks>
        public override int? SoftwareConfigurationJumperPos => 8;

        ///<inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode>? supportedMeasurands) =>
            AppResources.deviceName_EE610A;

        ///<inheritdoc/>
        public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode>? supportedMeasurands) => [
                                                                                                                   1,
                                                                                                                   2
                                                                                                               ];
    }
}
