/*
 * Configures a device series that uses bootloader hardware code 0xE600 with the text "EE6x0", the
 * same code and text as EE600D. Like EE600D, it offers baud rates 300 to 4800 only when the coded
 * firmware revision in _firmwareRev is at least the coded 2.0.0, and it reports that COM port
 * settings are not to be updated. Its display setup matches EE610A: the single OneLine mode and a
 * single Measure entry, whose five measurand codes LimitOutputMVCodes reuses as the output limit.
 * EE610DAZ derives from this class and replaces only the hardware code, model text, device name
 * and autozero settings.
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
    ///<summary>EE610D-Series configuration</summary>
    // ReSharper disable once InconsistentNaming - this is how it is defined in product naming
    internal class EE610D : DeviceConfigurationBase
    {
        ///<inheritdoc/>
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
                                                                        {
                                                                            { 0xE600, "EE6x0" } // EE600D, EE600DAZ, EE610D, EE610DAZ
                                                                        };

        ///<inheritdoc/>
        public override string ModelText => "EE610D";

        ///<inheritdoc/>
        public override IReadOnlyCollection<int> ComBaudRates =>
            _firmwareRev >= Downloader.DeviceFirmware.VersionFormat.BuildFirmwareVersionCoded(2, 0, 0)
                ? [300, 600, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 76800, 115200]
                : [9600, 19200, 38400, 57600, 76800, 115200];

        /// <summary>do not update the COM port settings</summary>
        /// <remarks>EE600D/EE600DAZ uses a separate firmware task for ModBus and so
        /// the port baudrate come in contradiction with HID</remarks>
        public override bool ComDoNotUpdatePortSettings => true;

        ///<inheritdoc/>
        public override CustomModbusMap CustomModbusMap { get; }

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
            // Allocates a new dictionary and array on every read, including each read made through
            // LimitOutputMVCodes, so results are never shared between calls.
            get
            {
                // Only Measure is added, mirroring DisplayModeLimitedByApplication, which also
                // lists Measure alone with the OneLine mode.
                Dictionary<ApplicationId, MVCode[]> result = new Dictionary<ApplicationId, MVCode[]>();
                // Same five codes, in the same order, as EE610A. DewPointTemperature has a default
                // range of 0 to 100 above but is not in this display list.
                MVCode[] standardTransmitterMVCodes = [
                                                          MVCode.HumidityAndTemperature,
                                                          MVCode.RelativeHumidity,
                                                          MVCode.ActualTemperature,
                                                          MVCode.RecalculatedTemperature,
                                                          MVCode.Uptime,
                                                      ];
                // The Measure key must stay, because LimitOutputMVCodes looks it up with the
                // indexer, which throws KeyNotFoundException when the key is absent.
                result.Add(ApplicationId.Measure, standardTransmitterMVCodes);
                // An edit to this list changes the display choices and the LimitOutputMVCodes list
                // together, since the latter reads this result. For example, adding
                // DewPointTemperature would make it both a display code and a permitted output
                // code.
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

        ///<inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode>? supportedMeasurands) =>
            AppResources.deviceName_EE610D;
    }
}
