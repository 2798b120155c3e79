using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>
    /// Parameterization of EE851.
    /// </summary>
    /// <seealso cref="EE850"/>
    internal class EE850D : DeviceConfigurationBase
    {
        #region properties
        /// <summary>
        /// Gets the boot loader hw code.
        /// </summary>
        public override IDictionary<ushort, string> BootloaderHWCode
        {
            // The dictionary maps hardware code 0x850D to the value of ModelText and is rebuilt on
            // each read.
            get
            {
                return new Dictionary<ushort, string>()
                {
                    {0x850D, ModelText }
                };
            }
        }

        /// <summary>
        /// Gets the com baud rates of the device.
        /// </summary>
        public override IReadOnlyCollection<int> ComBaudRates
        {
            // The rates match EE680 and are returned as a new array on every read.
            get
            {
                return new[] { 9600, 19200, 38400, 57600, 76800, 115200 };
            }
        }

        /// <summary>
        /// Gets a value indicating whether EE31 port baud rate and other parameters should be updated as set.
        /// </summary>
        /// <value>
        ///   <c>true</c> if do not update port settings; otherwise, <c>false</c>.
        /// </value>
        public override bool ComDoNotUpdatePortSettings
        {
            // Returning true tells callers not to apply changed EE31 port baud rate or other
            // parameters.
            get
            {
                return true;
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
                // This binary checksum variant differs from the plain one used by EE850 and EE820.
                return BusProtocolType.EE_ASCII_CHECKSUM_BIN;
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
                    DeviceFeature.LiveValues,
                    DeviceFeature.UserText
                );
            }
        }

        /// <summary>
        /// Gets the default MVCode ranges.
        /// </summary>
        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges
        {
            // These ranges are the same as EE820's, including the temperature span of -273.1 to
            // 382.2.
            get
            {
                return MVCodeRangeFactory.Build(
                    new Dictionary<MVCode, Limit<double>>()
                    {
                        { MVCode.TEMPMEASVALUE1, new Limit<double>(0.0, 10000.0)},
                        { MVCode.TEMPMEASVALUE2, new Limit<double>(0.0, 10000.0)},
                        { MVCode.TEMPERATURE, new Limit<double>(-273.1, 382.2)}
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
            // The same string is also the bootloader code's value above.
            get
            {
                return "EE850D";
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
            // The read-only flag from the shared name builder is discarded here, so this model
            // never makes output limits read only.
            bool dummy;
            // The EE850 base name is reused with the digital suffix, giving names such as the
            // EE850 name + "-M11" + " " + the digital suffix.
            return EE850.GetEE850DeviceName(supportedMeasurands, AppResources.deviceName_EE850,
                AppResources.deviceName_Digital, out dummy);
        }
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
        /// Initializes a new instance of the <see cref="EE850D" /> class.
        /// Contains device specific parameters to EE851.
        /// </summary>
        public EE850D()
        {
        }
        #endregion
    }
}
