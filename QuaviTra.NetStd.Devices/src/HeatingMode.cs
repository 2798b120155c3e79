/*
 * Models one heating-mode setting as a configurable mode plus an on/off switch, with a display
 * name looked up from resources by a key that the Mode setter derives. Cloning, copying, equality
 * and hashing all work from Mode and Switch only.
 */
using System.Text.Json.Serialization;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Configuration;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Holds all possible setup parameters for the heating mode
    /// </summary>
    internal class HeatingMode : IHeatingMode
    {
        private ConfigurableMode mode;
        private string nameResourceKey;

        /// <summary>
        /// The resource key stays unset until Mode is assigned.
        /// </summary>
        public HeatingMode()
        {
        }

        public HeatingMode(ConfigurableMode configurableMode, string nameResourceKey)
        {
            // Assigning through the property also sets the resource key that Name uses.
            Mode = configurableMode;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public HeatingMode(IHeatingMode other)
        {
            // Only HeatingMode instances are copied; any other IHeatingMode leaves the defaults.
            if (other is HeatingMode heatingMode)
            {
                Mode = heatingMode.Mode;
                Switch = heatingMode.Switch;
            }
        }

        /// <inheritdoc />
        [JsonIgnore]
        public string Name => AppResources.ResourceManager.GetString(nameResourceKey);

        /// <inheritdoc />
        public ConfigurableMode Mode
        {
            get => mode;
            set
            {
                mode = value;
                // ProbeHeating gives "heatingmode_Probe"; every other mode gives
                // "heatingmode_Sensor".
                nameResourceKey = mode == ConfigurableMode.ProbeHeating ? "heatingmode_Probe" : "heatingmode_Sensor";
            }
        }

        /// <inheritdoc />
        public bool Switch { get; set; }

        /// <inheritdoc />
        public object Clone()
        {
            return new HeatingMode(this);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj is HeatingMode other &&
                Mode == other.Mode &&
                Switch == other.Switch)
            {
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares, so equal instances hash alike.
            var hashCode = 1410821126;
            hashCode = hashCode * -1521134295 + Mode.GetHashCode();
            hashCode = hashCode * -1521134295 + Switch.GetHashCode();
            return hashCode;
        }
    }
}
