/*
 * Describes one device series by overriding members of DeviceConfigurationBase with fixed values:
 * bootloader hardware code 0xE600, model text, default features, measurand ranges and
 * per-application display measurands. The offered baud rates are the only value here that depends
 * on device state. They read _firmwareRev, inherited from the base, and include the slow rates 300
 * to 4800 only when the coded firmware revision is at least the coded 2.0.0. The display getter
 * builds a new dictionary and new arrays on each read. EE600DAZ derives from this class and
 * replaces only the hardware code, model text, device name and autozero settings.
 */
using System.Collections.Generic;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
    ///<summary>EE600D-Series configuration</summary>
    // ReSharper disable once InconsistentNaming - this is how it is defined in product naming
    internal class EE600D : DeviceConfigurationBase
    {
        ///<inheritdoc/>
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
                                                                        {
                                                                            { 0xE600, "EE6x0" } // EE600D, EE600DAZ, EE610D, EE610DAZ
                                                                        };

        ///<inheritdoc/>
        public override string ModelText => "EE600D";

        ///<inheritdoc/>
        public override QuaviTra.NetStd.Devices.Features.DifferentialPressureApplications
            DifferentialPressureApplicationSettings { get; }

        ///<inheritdoc/>
        public override QuaviTra.NetStd.Devices.Features.CustomModbusMap CustomModbusMap { get; }

        ///<inheritdoc/>
        public override IReadOnlyCollection<int> ComBaudRates =>
            _firmwareRev >= Downloader.DeviceFirmware.VersionFormat.BuildFirmwareVersionCoded(2, 0, 0)
                ? [300, 600, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 76800, 115200]
                : [9600, 19200, 38400, 57600, 76800, 115200];

        /// <summary>do not update the COM port settings</summary>
        /// <remarks>EE600D/EE600DAZ uses a separate firmware task for ModBus and so
        /// the port baudrate come in contradiction with HID</remarks>
        public override bool ComDoNotUpdatePortSettings => true;

        /// <inheritdoc/>
        public override HashSet<DeviceFeature> DefaultFeatures =>
            base.DefaultFeatures.Append(DeviceFeature.ImportExport,
                                        DeviceFeature.LiveValues,
                                        DeviceFeature.UserText);

        ///<inheritdoc/>
        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
            MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
                                     {
                                         { MVCode.HumidityAndTemperature, new Limit<double>(0, 10000) },
                                         { MVCode.DewPointTemperature, new Limit<double>(0, 100) },
                                         { MVCode.Voltage, new Limit<double>(0, 10000) }
                                     });

        /// <summary>off mode support</summary>
        /// <remarks>The ModBus API writes 0 to MVCode range for display lines instead of a separat off mode via product configuration.
        /// Off mode would be confusing with range 0 selector visible at UI</remarks>
        public override bool DisplayModeOffSupported => false;

        /// <inheritdoc/>
        public override IReadOnlyDictionary<ApplicationId, MVCode[]> DisplayMVCodesLimitedByApplication
        {
            // Rebuilds the whole mapping on every read, so each caller gets its own dictionary and
            // arrays, and changing one result cannot alter what later reads return; the cost is a
            // set of allocations per access.
            get
            {
                // Dictionary.Add below throws ArgumentException if an ApplicationId is added
                // twice, so each application may appear only once, and a new application needs a
                // new, distinct key.
                Dictionary<ApplicationId, MVCode[]> result = new Dictionary<ApplicationId, MVCode[]>();
                // Base list: the five humidity, temperature and uptime codes, which also close
                // every other list in this getter.
                MVCode[] humidityMVCodes = [
                                               MVCode.HumidityAndTemperature,
                                               MVCode.RelativeHumidity,
                                               MVCode.ActualTemperature,
                                               MVCode.RecalculatedTemperature,
                                               MVCode.Uptime,
                                           ];
                // Measure gets the smallest list, five codes, with no output or status codes such
                // as A1Current.
                result.Add(ApplicationId.Measure, humidityMVCodes);

                // Stored under ApplicationId.Humidity below, not under a transmitter key.
                // A1Current, A1Voltage, SystemStatusFlag and StartupCount come before the five
                // shared codes, giving nine codes.
                MVCode[] standardTransmitterMVCodes = [
                                                          MVCode.A1Current,
                                                          MVCode.A1Voltage,
                                                          MVCode.SystemStatusFlag,
                                                          MVCode.StartupCount,
                                                          MVCode.HumidityAndTemperature,
                                                          MVCode.RelativeHumidity,
                                                          MVCode.ActualTemperature,
                                                          MVCode.RecalculatedTemperature,
                                                          MVCode.Uptime,
                                                      ];
                // Humidity therefore offers nine codes, the longest list in this map.
                result.Add(ApplicationId.Humidity, standardTransmitterMVCodes);

                // Pressure and PressureSi come ahead of the five shared codes, seven codes in all.
                MVCode[] measureHeatTraceParameter = [
                                                         MVCode.Pressure,
                                                         MVCode.PressureSi,
                                                         MVCode.HumidityAndTemperature,
                                                         MVCode.RelativeHumidity,
                                                         MVCode.ActualTemperature,
                                                         MVCode.RecalculatedTemperature,
                                                         MVCode.Uptime,
                                                     ];
                // The two pressure codes are offered only under this application key.
                result.Add(ApplicationId.MeasureHeatTraceParameter, measureHeatTraceParameter);

                // Only DewPointTemperature is added before the shared codes, giving six. It also
                // has a default range of 0 to 100 in DefaultMVCodeRanges.
                MVCode[] hmtVCodes = [
                                         MVCode.DewPointTemperature,
                                         MVCode.HumidityAndTemperature,
                                         MVCode.RelativeHumidity,
                                         MVCode.ActualTemperature,
                                         MVCode.RecalculatedTemperature,
                                         MVCode.Uptime,
                                     ];
                // DewPointTemperature is offered for display only under this key.
                result.Add(ApplicationId.HumidityMeasureTemperatureAndBarometricPressure, hmtVCodes);

                // Voltage and Current come ahead of the shared codes, seven codes. Of the two,
                // only Voltage has a range set in DefaultMVCodeRanges (0 to 10000).
                MVCode[] hvVCodes = [
                                        MVCode.Voltage,
                                        MVCode.Current,
                                        MVCode.HumidityAndTemperature,
                                        MVCode.RelativeHumidity,
                                        MVCode.ActualTemperature,
                                        MVCode.RecalculatedTemperature,
                                        MVCode.Uptime,
                                    ];
                // Current is offered only under this key.
                result.Add(ApplicationId.VoltageAndCurrentMeasurand, hvVCodes);
                // The result holds five keys: Measure, Humidity, MeasureHeatTraceParameter,
                // HumidityMeasureTemperatureAndBarometricPressure and VoltageAndCurrentMeasurand.
                // Any other application has no entry, and an indexer lookup for it would throw
                // KeyNotFoundException.
                return result;
            }
        }

        /// <summary>possibles range bar settings of this device</summary>
        public override RangeBar RangeBarSettings { get; }

        ///<inheritdoc/>
        public override IReadOnlyCollection<MVClass> MainMeasurands => [
                                                                           MVClass.Temperature
                                                                       ];

        ///<inheritdoc/>
        public override ResponseTimeFeature ResponseTime { get; }

        ///<inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode>? supportedMeasurands) =>
            AppResources.deviceName_EE600D;
    }
}
