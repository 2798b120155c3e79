using System;
using System.Collections.Generic;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>EE650-Series configuration</summary>
    // ReSharper disable once InconsistentNaming - this is how it is defined in product naming
    internal class EE650 : DeviceConfigurationBase
    {
        /// <inheritdoc/>
        /// <remarks>
        /// You cannot detect the model by bootloader hw-code as the EE650/EE660 device has got
        /// a same Bootloader for all models (EE650, EE650D, EE660-B, EE660D-B).
        /// </remarks>
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>();

        ///<inheritdoc/>
        public override BusProtocolType CustomerBusProtocol => BusProtocolType.NoneOrCustomerSpecific12;

        /// <inheritdoc/>
        public override HashSet<DeviceFeature> DefaultFeatures =>
            base.DefaultFeatures.Append(DeviceFeature.CustomerCalibration,
                                        DeviceFeature.FactorySettings,
                                        DeviceFeature.ImportExport,
                                        DeviceFeature.LiveValues);

        ///<inheritdoc/>
        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
            MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
                                     {
                                         [MVCode.Temperature] = new Limit<double>(-273.1, 382.2),
                                         [MVCode.Pressure] = new Limit<double>(0, 20),
                                     });

        ///<inheritdoc/>
        public override string ModelText => "EE650";

        /// <inheritdoc/>
        public override bool OutputMeasurementRangeReadOnly => true;

        /// <inheritdoc/>
        public override bool OutputMinMaxReadOnly => true;

        /// <inheritdoc/>
        public override bool OutputMinMaxHideInfo => true;

        ///<inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode>? supportedMeasurands) =>
            AppResources.deviceName_EE650;

        ///<inheritdoc/>
        public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode>? supportedMeasurands) =>
        [
            1,
            2
        ];

        ///<inheritdoc/>
        public override void GetMeasurementRangeReadOnlyText(MVCode measurand,
                                                             float minRange,
                                                             float maxRange,
                                                             out string minReadOnlyText,
                                                             out string maxReadOnlyText,
                                                             out bool readOnlyMeasurandClassText)
        {
            // Out parameters are cleared first so that every early return leaves empty texts and a
            // false flag.
            minReadOnlyText = string.Empty;
            maxReadOnlyText = string.Empty;
            readOnlyMeasurandClassText = false;

            // Read-only texts are produced only for Pressure ranges starting at or below zero; any
            // positive minimum or other measurand keeps the empty defaults.
            if(measurand != MVCode.Pressure ||
               minRange > 0)
            {
                return;
            }

            // Maps the upper Pressure range to the PressureSi value shown beside it; below 1.0 the
            // value stays at 200, the same as for 1.0.
            float secondMaxRange = 200;
            // The checks go from highest threshold down, so each range takes the first bound it
            // reaches; e.g. 12 is at least 10.0 and gives 2000, and 25 gives 4000.
            if(maxRange >= 20.0)
            {
                secondMaxRange = 4000;
            }
            else if(maxRange >= 15.0)
            {
                secondMaxRange = 3000;
            }
            else if(maxRange >= 10.0)
            {
                secondMaxRange = 2000;
            }
            else if(maxRange >= 2.0)
            {
                // The step from 2.0 to 10.0 is coarse: 2.0 and 9.9 both give 400.
                secondMaxRange = 400;
            }
            else if(maxRange >= 1.5)
            {
                secondMaxRange = 300;
            }
            else if(maxRange >= 1.0)
            {
                secondMaxRange = 200;
            }

            // Both lines start at zero, since only non-positive minimum ranges reach this point;
            // each unit text comes from StringLoader.
            minReadOnlyText = $"0 {StringLoader.MVCodeString(MVCode.Pressure)}{Environment.NewLine}" +
                              $"0 {StringLoader.MVCodeString(MVCode.PressureSi)}";

            // The format "0.#" keeps at most one decimal, so a maxRange of 1.5 shows as "1.5" and
            // 20 shows as "20".
            maxReadOnlyText = $"{maxRange:0.#} {StringLoader.MVCodeString(MVCode.Pressure)}{Environment.NewLine}" +
                              $"{secondMaxRange:0.#} {StringLoader.MVCodeString(MVCode.PressureSi)}";

            // Set last, so it is true only when both texts have been filled.
            readOnlyMeasurandClassText = true;
        }

        ///<inheritdoc/>
        public override IEECmdConverters CmdConverters { get; } =
            new EECmdConverters
            {
                // protocol 0 does not support mvcodes, but EE32.ACTIVE_MEASURANDS_1 and EE32.ACTIVE_MEASURANDS_2.
                // all CSHA1 Pressure devices seems to support this indices, so might be a problem, if we run into other devices
                // (older firmware versions) without support
                // starting from EE650 (2022) firmware 2.0.2 the device responds with a software error if we use ACTIVE_MEASURANDS_1/2 commands
                UseMVCodeInsteadOfEE31Index = false
            };
    }
}
