/*
 * Adapts an I2C ASIC device to the generic device interface. It holds the device handle and the
 * measurement values and calibration data that the other parts of this class fill, and exposes
 * them through read-only properties. Several members are fixed: empty firmware and configuration
 * update lists, I2C as the bus protocol, and no calibration point type selection.
 */
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.I2C;
using Microsoft.Extensions.Logging;
using System.ComponentModel;

namespace QuaviTra.NetStd.Devices
{
    internal partial class EEComplexDeviceI2C : FeatureDeviceBase, IEEDevice, INotifyPropertyChanged
    {
        private static readonly ILogger Logger = LogManager.GetLogger(nameof(EEComplexDeviceI2C));
        private readonly II2CAsicDevice _i2cDevice;
        private readonly string _deviceName;

        /// <summary>
        /// Starts empty and is replaced when the CustomerCalibration feature is initialized. Both
        /// the CustomerCalibration property and the factory settings read it.
        /// </summary>
        private IReadOnlyCollection<CalibrationData> _calibrationData = Array.Empty<CalibrationData>();
        /// <summary>
        /// Filled by Basic initialization and updated in place by each timer tick.
        /// </summary>
        private List<MeasurementValue> _MeasurementValues = new();

        public EEComplexDeviceI2C(II2CAsicDevice device)
        {
            _i2cDevice = device;
            // The serial is read once at construction and kept as a labeled value.
            this.SerialNumber = new LabeledValue()
            {
                PropertyName = nameof(this.SerialNumber),
                Value = _i2cDevice.Serial
            };

            _deviceName = device.GetCustomDeviceName();
        }
        public IReadOnlyCollection<ICalibrationData> CustomerCalibration
        {
            get { return _calibrationData; }
        }

        public bool CustomerCalibrationPointTypeSelectionAvailable { get => false; }
        public IReadOnlyCollection<IConfigurationUpdate> ConfigurationUpdates => Array.Empty<IConfigurationUpdate>();
        public BusProtocolType DefaultBusProtocol => BusProtocolType.I2C;
        /// <summary>
        /// Falls back to the device's model text when no custom name was found.
        /// </summary>
        public string? DeviceName => _deviceName ?? ModelText;
        public string? DeviceWarning { get => null; }
        public IReadOnlyCollection<IFirmwareUpdateDefinition> FirmwareUpdatesAvailable => Array.Empty<IFirmwareUpdateDefinition>();
        public FirmwareInfo FirmwareRev => new();
        public IReadOnlyCollection<ILabeledValue> FirmwareRevSlaves => Array.Empty<ILabeledValue>();

        /// <summary>
        /// Fixed at three, regardless of how many values the device provides.
        /// </summary>
        public int MaxNrOfDisplayedMeasurements => 3;
        public IReadOnlyCollection<IMeasurementValue> MeasurementValues => _MeasurementValues;
        public string ModelText => _i2cDevice.ModelText;

        public ILabeledValue SerialNumber { get; }
    }
}
