using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTra.NetStd.Communication;

namespace QuaviTra.NetStd.Devices
{
    #region Public Types
    /// <summary>
    /// Represents a device configuration for the UartBackend.
    /// </summary>
    public class ScanConfigurationUART : IScanConfiguration
    {
        #region Public Constructors
        public ScanConfigurationUART()
        { }

        /// <summary>
        /// Throws on a null other, unlike the BLE copy constructor.
        /// </summary>
        public ScanConfigurationUART(ScanConfigurationUART other)
            : this(other.Port, other.ComPortSettings, other.BusAddress)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanConfigurationUART"/> class.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="busAddr">The bus address.</param>
        public ScanConfigurationUART(
            string port,
            IEnumerable<ComPortSettings> settings,
            ushort? busAddr = null
        )
        {
            BusAddress = busAddr;
            Port = port;
            // Deep cloned so that later changes to the caller's settings do not alter this
            // configuration. A null settings fails here.
            ComPortSettings = settings.DeepClone();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the bus address of the device.
        /// </summary>
        /// <value>
        /// The bus address.
        /// </value>
        public ushort? BusAddress { get; set; }

        /// <summary>
        /// Allow another classes require access to the dto.
        /// </summary>
        internal IEnumerable<ComPortSettings> ComPortSettings { get; private set; } = new[]
            {new ComPortSettings()};
        /// <summary>
        /// Gets the port.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        public string Port { get; private set; }
        #endregion

        #region Public Methods


        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            //https://stackoverflow.com/questions/2097049/how-to-get-value-from-nullable-types-if-null-then-assign-default-value
            return obj is ScanConfigurationUART p &&
                   (BusAddress ?? -1) == (p.BusAddress ?? -1) &&
                   ComPortSettings.SequenceEqual(p.ComPortSettings) &&
                   Port == p.Port;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            var hashCode = 1700575265;
            hashCode = hashCode * -1521134295 + BusAddress.GetHashCode();
            foreach (var settings in ComPortSettings)
                hashCode = hashCode * -1521134295 + EqualityComparer<ComPortSettings>
                    .Default.GetHashCode(settings);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default
                .GetHashCode(Port);
            return hashCode;
        }
        #endregion
    }
    #endregion
}
