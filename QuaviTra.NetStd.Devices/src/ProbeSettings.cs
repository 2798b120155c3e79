/*
 * Holds a device's probe bus settings: retry count, timeout, RS485 settings, the discovery flag,
 * and the probe and datapoint maxima taken from the device configuration. The maxima are set only
 * by UpdateConfig or by the copy that Clone makes. Equals and GetHashCode cover the same six
 * values, so equal settings hash alike.
 */
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.Common;
using System.Collections.Generic;
using System;

namespace QuaviTra.NetStd.Devices
{
    internal class ProbeSettings : DeviceConfigDependentBase<IDeviceConfigScannableProbes>, ICloneable, IProbeSettings
    {
        #region Public Properties

        /// <summary>
        /// Number of attempts for a request (range: 0-10).
        /// </summary>
        public int NrOfRetries { get; set; } = 3;

        /// <summary>
        /// Timeout of a request in ms (range: 0-4000).
        /// </summary>
        public int TimeoutMs { get; set; } = 1000;

        #endregion

        #region Constructors

        public ProbeSettings() { }

        /// <summary>
        /// Copies every compared member, taking RS485Settings through its own Clone rather than by
        /// reference. A null other leaves the defaults of 3 retries and 1000 ms.
        /// </summary>
        private ProbeSettings(ProbeSettings other)
        {
            if (null != other)
            {
                MaxNrOfDataPoints = other.MaxNrOfDataPoints;
                MaxNrOfProbes = other.MaxNrOfProbes;
                NrOfRetries = other.NrOfRetries;
                RS485Settings = (ICommunicationSettings)other.RS485Settings.Clone();
                SensorDiscoveryOn = other.SensorDiscoveryOn;
                TimeoutMs = other.TimeoutMs;
            }
        }

        /// <summary>
        /// Only the two maxima come from config; retries and timeout keep their defaults.
        /// </summary>
        public ProbeSettings(IDeviceConfigScannableProbes config)
        {
            UpdateConfig(config);
        }

        #endregion

        #region Public Methods
        public object Clone() => new ProbeSettings(this);

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            var other = obj as ProbeSettings;
            return other != null &&
                   MaxNrOfProbes == other.MaxNrOfProbes &&
                   MaxNrOfDataPoints == other.MaxNrOfDataPoints &&
                   NrOfRetries == other.NrOfRetries &&
                   EqualityComparer<ICommunicationSettings>.Default.Equals(RS485Settings, other.RS485Settings) &&
                   SensorDiscoveryOn == other.SensorDiscoveryOn &&
                   TimeoutMs == other.TimeoutMs;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Folds in each of the six members in turn by multiplying the running value and adding
            // that member's hash. These are the same members Equals compares, and the default
            // comparer gives 0 for a null RS485Settings.
            var hashCode = 509011414;
            hashCode = hashCode * -1521134295 + MaxNrOfProbes.GetHashCode();
            hashCode = hashCode * -1521134295 + MaxNrOfDataPoints.GetHashCode();
            hashCode = hashCode * -1521134295 + NrOfRetries.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<ICommunicationSettings>.Default.GetHashCode(RS485Settings);
            hashCode = hashCode * -1521134295 + SensorDiscoveryOn.GetHashCode();
            hashCode = hashCode * -1521134295 + TimeoutMs.GetHashCode();
            return hashCode;
        }
        #endregion

        #region Implement Interface

        public int MaxNrOfProbes { get; private set; }

        public int MaxNrOfDataPoints { get; private set; }

        /// <summary>
        /// Builds a new 0..10 Limit on each read; the NrOfRetries setter does not apply it.
        /// </summary>
        public Limit<int> NrOfRetriesLimit => new Limit<int>(0, 10);

        public ICommunicationSettings RS485Settings { get; set; }

        public bool SensorDiscoveryOn { get; set; }

        public Limit<int> TimeoutMsLimit => new Limit<int>(0, 4000);

        /// <summary>
        /// Refreshes only the maxima, so retries, timeout, RS485 and discovery values keep whatever
        /// was set before a configuration change.
        /// </summary>
        public override void UpdateConfig(IDeviceConfigScannableProbes config)
        {
            MaxNrOfProbes = config.MaxNrOfProbes;
            MaxNrOfDataPoints = config.MaxNrOfDatapoints;
        }
        #endregion
    }
}
