using System.Collections.Generic;
using System.Linq;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>
    /// Parameterization of EE820.
    /// </summary>
    /// <seealso cref="DeviceConfigurationBase" />
    internal class EE820 : DeviceConfigurationBase
    {
        #region fields

        /// <summary>
        /// Directly option to output combination.
        /// </summary>
        /// <remarks>Both outputs and only raw temperature</remarks>
        public static IReadOnlyDictionary<int, string> CombinedAnalogOutDescriptionResources { get; } = new Dictionary<int, string>
        {
            {
                1, "analogOut1_Voltage"
            },
            {
                3, "analogOut1_Current"
            }
        };
        #endregion

        #region properties
        /// <summary>
        /// The empty dictionary holds no hardware code, so no lookup by code can resolve to this
        /// model.
        /// </summary>
        public override IDictionary<ushort, string> BootloaderHWCode
        {
            // A fresh empty dictionary is created on each read, so adding to it changes nothing
            // for later reads.
            get
            {
                // returns no usable value
                return new Dictionary<ushort, string>();
            }
        }

        /// <summary>
        /// Gets the type of the the customer bus protocol.
        /// </summary>
        /// <value>
        /// The type of the customer bus protocol.
        /// </value>
        public override BusProtocolType CustomerBusProtocol
        {
            // EE820 reports the plain checksum protocol, whereas EE850D and EE680 use the _BIN
            // variant.
            get
            {
                return BusProtocolType.EE_ASCII_CHECKSUM;
            }
        }

        /// <summary>
        /// Gets the default features.
        /// </summary>
        public override HashSet<DeviceFeature> DefaultFeatures
        {
            // Same feature additions as EE850, without UserText.
            get
            {
                return base.DefaultFeatures.Append(
                    DeviceFeature.CustomerCalibration,
                    DeviceFeature.FactorySettings,
                    DeviceFeature.ImportExport,
                    DeviceFeature.LiveValues
                );
            }
        }

        /// <summary>
        /// Gets the default MVCode ranges.
        /// </summary>
        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges
        {
            // The temperature default spans -273.1 to 382.2, while both raw temperature
            // measurement values span 0 to 10000.
            get
            {
                var defaultsWithTempInC = MVCodeRangeFactory.Build(
                    new Dictionary<MVCode, Limit<double>>()
                    {
                        { MVCode.TEMPMEASVALUE1, new Limit<double>(0.0, 10000.0)},
                        { MVCode.TEMPMEASVALUE2, new Limit<double>(0.0, 10000.0)},
                        { MVCode.TEMPERATURE, new Limit<double>(-273.1, 382.2)}
                    }
                );
                // The local name records that the temperature range is given in degrees Celsius.
                return defaultsWithTempInC;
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
            // Keep this text distinct from the other models so they stay distinguishable.
            get
            {
                return "EE820";
            }
        }

        /// <summary>
        /// Gets the analog output descriptions
        /// </summary>
        /// <value>
        /// The device resource keys for descriptions.
        /// Key is output number, value is description.
        /// </value>
        public override IReadOnlyDictionary<int, string> OutputDescriptionResource
        {
            // The same static map is returned every time, and EE850 reuses it for its
            // temperature-only variant; a change here affects both models.
            get
            {
                return CombinedAnalogOutDescriptionResources;
            }
        }
        #endregion

        #region implementation
        /// <summary>
        /// Gets output limits for selected output mode.
        /// </summary>
        public override IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutLimit { get; } = new Dictionary<AnalogOutputMode, Limit<float>>
        {
            {
                AnalogOutputMode.Current, new Limit<float>(4, 20)
            },
            {
                AnalogOutputMode.Voltage, new Limit<float>(0, 10)
            }
        };
        /// <summary>
        /// Gets the request output ids.
        /// </summary>
        /// <param name="supportedMeasurands">The supported measurands.</param>
        /// <returns>Output number(s)</returns>
        public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands)
        {
            //Output 1: V or mA; Output 3: temperature as Digital or as voltage
            return new byte[] { 1, 3 };
        }

        /// <summary>
        /// Gets the converters set for custom connector application.
        /// </summary>
        /// <value>
        /// The commands converter set.
        /// </value>
        public override IEECmdConverters CmdConverters { get; } = new EECmdConverters
        {
            UseMVCodeInsteadOfEE31Index = false
        };

        /// <summary>
        /// Gets measurement range calculation.
        /// </summary>
        /// <value>
        /// The measurement range.
        /// </value>
        public override MeasurementRange MeasurementRange { get; } = new MeasurementRange
        {
            Measurand = MVCode.TEMPMEASVALUE1
        };
        #endregion

        #region private constructor pattern
        /// <summary>
        /// Initializes a new instance of the <see cref="EE820" /> class.
        /// Contains device specific parameters to EE820.
        /// </summary>
        public EE820()
        {
        }
        #endregion
    }
}
