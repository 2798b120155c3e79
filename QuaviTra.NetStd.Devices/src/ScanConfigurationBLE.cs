using System;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Used by BLE Backend
    /// </summary>
    public class ScanConfigurationBLE : IScanConfiguration
    {
        #region Constructors
        public ScanConfigurationBLE()
        {
            // Null Uuid means no device is selected. It is distinct from Guid.Empty in Equals.
            Uuid = null;
        }

        /// <summary>
        /// A null other gives the same state as the default constructor.
        /// </summary>
        public ScanConfigurationBLE(ScanConfigurationBLE other)
        {
            if (other != null)
            {
                Uuid = other.Uuid;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanConfigurationBLE"/> class.
        /// </summary>
        /// <param name="device">The device identified by its BLE UUID.</param>
        public ScanConfigurationBLE(Guid device)
        {
            Uuid = device;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the UUID for the BLENet device
        /// </summary>
        public Guid? Uuid { get; private set; }
        #endregion

        #region Public Methods

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            var other = obj as ScanConfigurationBLE;
            // Two instances with null Uuid compare equal.
            return other != null &&
                   EqualityComparer<Guid?>.Default.Equals(Uuid, other.Uuid);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var hashCode = 609524679;
            hashCode = hashCode * -1521134295 + EqualityComparer<Guid?>.Default.GetHashCode(Uuid);
            return hashCode;
        }
        #endregion
    }
}
