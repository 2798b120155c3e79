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
    /// Parameterization of EE85, EE86, EE87
    /// </summary>
    /// <seealso cref="DeviceConfigurationBase" />
    internal class EE850 : DeviceConfigurationBase
    {
        #region fields

        /// <summary>
        /// Directly option to output combination.
        /// </summary>
        /// <remarks>Hide third output.</remarks>
        private IReadOnlyDictionary<int, string> _analogOutDescriptionResources = new Dictionary<int, string>();
        /// <summary>
        /// The value is only assigned inside GetCustomDeviceName, so it reads false until that
        /// method has run.
        /// </summary>
        private bool _outputMinMaxReadOnly;
        #endregion

        #region properties
        /// <summary>
        /// A new empty dictionary is returned on each read; no hardware code maps to EE850.
        /// </summary>
        public override IDictionary<ushort, string> BootloaderHWCode
        {
            get
            {
                // returns no usable value
                return new System.Collections.Generic.Dictionary<ushort, string>();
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
            get
            {
                return MVCodeRangeFactory.Build(
                    new Dictionary<MVCode, Limit<double>>()
                    {
                        { MVCode.TEMPMEASVALUE1, new Limit<double>(0.0, 10000.0)},
                        { MVCode.TEMPMEASVALUE2, new Limit<double>(0.0, 10000.0)},
                        { MVCode.TEMPERATURE, new Limit<double>(-50.0, 100.0)}
                    }
                );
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
            get
            {
                return "EE850";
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
            get
            {
                // The value starts as an empty map and becomes the EE820 map only after
                // RequestOutputIds has matched the temperature-only case; the result depends on
                // call order and is never reset afterwards.
                return _analogOutDescriptionResources;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [output minimum and maximum read only].
        /// </summary>
        /// <value>
        /// <c>true</c> if [output minimum and maximum read only]; otherwise, <c>false</c>.
        /// </value>
        public override bool OutputMinMaxReadOnly
        {
            get
            {
                // The value reflects the most recent GetCustomDeviceName call and stays false
                // until that call happens.
                return _outputMinMaxReadOnly;
            }
        }
        #endregion

        #region implementation
        /// <summary>
        /// Gets the custom name of the device.
        /// </summary>
        /// <param name="supportedMeasurands">The supported measurands.</param>
        /// <returns>
        /// Name for the GUI
        /// </returns>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            // The out argument writes straight into the instance field, so getting the name also
            // updates OutputMinMaxReadOnly.
            return GetEE850DeviceName(supportedMeasurands, AppResources.deviceName_EE850,
                AppResources.deviceName_Analog, out _outputMinMaxReadOnly);
        }
        #region private static - ease for device 851
        /// <summary>
        /// Gets the custom name of the device.
        /// </summary>
        /// <param name="supportedMeasurands">The supported measurands.</param>
        /// <param name="deviceName">Base version of display name.</param>
        /// <param name="deviceSuffix">Device type part of the name.</param>
        /// <param name="outputMinMaxReadOnly">Wait state limits are read only.</param>
        /// <returns>
        /// Name for the GUI
        /// </returns>
        public static string GetEE850DeviceName(IEnumerable<MVCode> supportedMeasurands, string deviceName, string deviceSuffix, out bool outputMinMaxReadOnly)
        {
            // The flag stays false unless the -M10 branch below matches.
            outputMinMaxReadOnly = false;
            // The classes are distinct, but the sequence is lazy, and each Contains below
            // enumerates supportedMeasurands again.
            var classes = supportedMeasurands
                .Select(x => MVEnumerator.GetClass(x))
                .Distinct();
            // If no branch matches, for example with no temperature class or with Status but no
            // HighResolution, the base name is used unchanged.
            var result = deviceName;
            // Temperature only gives -M10; adding HighResolution gives -M11; adding Status as well
            // gives -M12.
            if (classes.Contains(MVClass.Temperature) &&
                !classes.Contains(MVClass.HighResolution) && !classes.Contains(MVClass.Status))
            {
                // Only the temperature-only variant makes the output minimum and maximum read
                // only.
                outputMinMaxReadOnly = true;
                result = deviceName + "-M10";
            }
            else if (classes.Contains(MVClass.Temperature) &&
                     classes.Contains(MVClass.HighResolution) && !classes.Contains(MVClass.Status))
            {
                result = deviceName + "-M11";
            }
            else if (classes.Contains(MVClass.Temperature) &&
                     classes.Contains(MVClass.HighResolution) && classes.Contains(MVClass.Status))
            {
                result = deviceName + "-M12";
            }
            // A null or empty suffix leaves the name without a trailing space, e.g. "name-M11"
            // rather than "name-M11 ".
            if (!string.IsNullOrEmpty(deviceSuffix))
            {
                result += " " + deviceSuffix;
            }

            // A typical result is name + "-M10" + " " + suffix.
            return result;
        }
        #endregion
        /// <summary>
        /// Gets output limits for selected output mode.
        /// </summary>
        public override IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutLimit { get; } = new Dictionary<AnalogOutputMode, Limit<float>>()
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
            var classes = supportedMeasurands
                .Select(x => MVEnumerator.GetClass(x))
                .Distinct();
            //3.Ausgang nur temperatur
            if (classes.Contains(MVClass.Temperature) &&
                 !classes.Contains(MVClass.HighResolution) && !classes.Contains(MVClass.Status))
            {
                // A side effect is that only the temperature-only case switches the output
                // description map, and later calls never switch it back.
                _analogOutDescriptionResources = EE820.CombinedAnalogOutDescriptionResources;
                return new byte[] { 1, 3 };
            }
            // HighResolution without Status skips output 3 and leaves the description map
            // untouched.
            if (classes.Contains(MVClass.Temperature) &&
                 classes.Contains(MVClass.HighResolution) && !classes.Contains(MVClass.Status))
            {
                return new byte[] { 1, 2 };
            }
            // Every other combination, including an empty input, requests all three outputs.
            return new byte[]
            {
                1, 2,
                3
            };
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
        /// Initializes a new instance of the <see cref="EE850" /> class.
        /// Contains device specific parameters to EE85, EE86, EE87.
        /// </summary>
        public EE850()
        {
        }
        #endregion
    }
}
