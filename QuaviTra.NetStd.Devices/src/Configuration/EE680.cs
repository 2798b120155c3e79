using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>
    /// Parameterization of EE680.
    /// </summary>
    /// <seealso cref="DeviceConfigurationBase" />
    internal class EE680 : DeviceConfigurationBase
    {
        #region fields

        #endregion

        #region properties
        /// <summary>
        /// Gets the boot loader hw code.
        /// </summary>
        public override IDictionary<ushort, string> BootloaderHWCode
        {
            // A new dictionary is built on every read, so callers may change the returned map
            // without affecting later reads or other instances.
            get
            {
                // The only entry pairs hardware code 0xE680 with the value of ModelText, so
                // renaming the model also changes the name reported for this code.
                return new Dictionary<ushort, string>()
                {
                    {0xE680, ModelText }
                };
            }
        }
        /// <summary>
        /// Gets the device model text.
        /// </summary>
        /// <value>
        /// The model text of the device
        /// </value>
        public override string ModelText
        {
            // This string is also the value stored under the bootloader hardware code above, so
            // both change together.
            get
            {
                return "EE680";
            }
        }

        /// <summary>
        /// Gets the com baud rates of the device.
        /// </summary>
        public override IReadOnlyCollection<int> ComBaudRates
        {
            // A new array is returned on every read; the rates run from lowest to highest, and any
            // order change here is visible to whoever lists them.
            get
            {
                return new[] { 9600, 19200, 38400, 57600, 76800, 115200 };
            }
        }

        /// <summary>
        /// Gets the default MVCode ranges.
        /// </summary>
        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges
        {
            // Temperature defaults to -20 to 70, while flow and velocity share 0 to 40; the
            // literal dictionary passes through MVCodeRangeFactory.Build before callers see it.
            get
            {
                return MVCodeRangeFactory.Build(
                    new Dictionary<MVCode, Limit<double>>()
                    {
                        { MVCode.TEMPERATURE, new Limit<double>(-20.0, 70.0)},
                        { MVCode.FLOW, new Limit<double>(0.0, 40.0)},
                        { MVCode.VELOCITY, new Limit<double>(0.0, 40.0)}
                    }
                );
            }
        }

        /// <summary>
        /// Gets the default features.
        /// </summary>
        public override HashSet<DeviceFeature> DefaultFeatures
        {
            // The features are added to the base set rather than replacing it, so anything the
            // base class enables stays enabled; UserText is included here but not for EE820 or
            // EE850.
            get
            {
                return base.DefaultFeatures.Append(
                    DeviceFeature.CustomerCalibration,
                    DeviceFeature.FactorySettings,
                    DeviceFeature.ImportExport,
                    DeviceFeature.LiveValues,
                    DeviceFeature.UserText
                );
            }
        }

        /// <summary>
        /// Gets a value indicating whether an analog output mode selector should be visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show analog mode selector]; otherwise, <c>false</c>.
        /// </value>
        public override bool EnableAnalogOutputModeSelection
        {
            get
            {
                // Returning true means the analog output mode selector is shown for this model.
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether analog output mode selection is shared between the 'analog out' windows. 
        /// </summary>
        /// <value>
        ///   <c>true</c> if the mode is shared; otherwise, <c>false</c>.
        /// </value>
        public override bool ShareAnalogOutputMode
        {
            // With true, a mode chosen in one analog out window applies to all of them instead of
            // each output keeping its own.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the averaging settings.
        /// </summary>
        public override Averaging Averaging { get; } = new Averaging()
        {
            NrLimit = new Limit<int>(1, 40)
        };

        /// <summary>
        /// Gets the communication mode settings.
        /// </summary>
        public override CommunicationModeFeature CommunicationMode { get; } = new CommunicationModeFeature()
        {
            AvailableModesSinceFwRev = new Dictionary<string, IReadOnlyCollection<CommunicationMode>>
            {
                {"0.0.0", new []{Features.CommunicationMode.Analogue, Features.CommunicationMode.Modbus} }
            },
            EE31_0xD5_Values = new Dictionary<CommunicationMode, EE31Value>
            {
                {Features.CommunicationMode.Analogue, new EE31Value{ Byte = 0x0A } },
                {Features.CommunicationMode.Modbus, new EE31Value{ Byte = 0x00 } }
            },
            EE31_0xE5_Values = new Dictionary<CommunicationMode, BusProtocolType>
            {
                {Features.CommunicationMode.Analogue, BusProtocolType.EE_ASCII_CHECKSUM_BIN },
                {Features.CommunicationMode.Modbus, BusProtocolType.EE_ASCII_CHECKSUM_BIN }
            }
        };

        /// <summary>
        /// Gets the configuration updates applied silently.
        /// </summary>
        public override IReadOnlyCollection<IConfigurationUpdateSilent> ConfigurationUpdatesSilent { get; } = new[] { new EE680TemperatureRangeUpdate() };

        /// <summary>
        /// Gets the low flow cut off settings.
        /// </summary>
        public override LowFlowCutOff LowFlowCutOff { get; } = new LowFlowCutOff()
        {
            State = false,
            SwitchOff = new SelectableUnitValue()
            {
                AvailableUnits = new[] { MVCode.VELOCITY, MVCode.VELOCITY_2 },
                SelectedUnit = MVCode.VELOCITY
            },
            Hysteresis = new SelectableUnitValue()
            {
                AvailableUnits = new[] { MVCode.VELOCITY, MVCode.VELOCITY_2 },
                SelectedUnit = MVCode.VELOCITY
            }
        };

        /// <summary>
        /// Gets the optical status indication settings.
        /// </summary>
        public override OpticalStatusIndication OpticalStatusIndication { get; } = new OpticalStatusIndication
        {
            ModeRanges = new IOpticalStatusIndicationRange[]
            {
                new OpticalStatusIndicationRange
                {
                    // Velocity and temperature each get their own range entry, and each entry
                    // starts on the first unit of its list.
                    AvailableUnits = new[] { MVCode.VELOCITY, MVCode.VELOCITY_2 },
                    SelectedUnit = MVCode.VELOCITY
                },
                new OpticalStatusIndicationRange
                {
                    AvailableUnits = new[] { MVCode.TEMPERATURE, MVCode.ABSOLUT_TEMPERATURE },
                    SelectedUnit = MVCode.TEMPERATURE
                }
            }
        };

        /// <summary>
        /// Gets the standard reference temperature and pressure.
        /// </summary>
        public override StandardRefTempAndPressureValue StdRefTempAndPressure { get; } = new StandardRefTempAndPressureValue
        {
            Temperature = new SelectableUnitValue
            {
                AvailableUnits = new[] { MVCode.TEMPERATURE, MVCode.ABSOLUT_TEMPERATURE },
                SelectedUnit = MVCode.TEMPERATURE
            },
            Pressure = new SelectableUnitValue
            {
                AvailableUnits = new[] { MVCode.ABSOLUT_PRESSURE, MVCode.ABSOLUT_PRESSURE_2 },
                SelectedUnit = MVCode.ABSOLUT_PRESSURE
            }
        };

        #endregion

        #region implementation
        /// <summary>
        /// Gets the request output ids.
        /// </summary>
        /// <param name="supportedMeasurands">The supported measurands.</param>
        /// <returns>Output number(s)</returns>
        public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands)
        {
            // Outputs 1 and 2 are always requested, whatever measurands are passed in; the
            // argument is not read.
            return new byte[] { 1, 2 };
        }
        #endregion

        #region private constructor pattern
        /// <summary>
        /// Initializes a new instance of the <see cref="EE680" /> class.
        /// Contains device specific parameters to EE680.
        /// </summary>
        public EE680()
        {
        }
        #endregion
    }
}
