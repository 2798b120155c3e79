/*
 * Holds two device settings, an averaging filter coefficient and a min/max/avg reset interval, and
 * compares and copies them by value. Code outside this assembly gets instances only through Clone
 * on an existing one.
 */
using System;

namespace QuaviTra.NetStd.Devices.Common
{
    public class DeviceSettings : ICloneable
    {
        /// <summary>
        /// Internal, so code outside the assembly cannot construct this class directly.
        /// </summary>
        internal DeviceSettings() { }
        /// <summary>
        /// A null source leaves both properties at zero.
        /// </summary>
        private DeviceSettings(DeviceSettings other)
        {
            if (other != null)
            {
                AvgFilterCoeffizient = other.AvgFilterCoeffizient;
                MinMaxAvgResetInterval = other.MinMaxAvgResetInterval;
            }
        }

        /// <summary>
        /// Copies both properties, so changing the clone does not affect the original.
        /// </summary>
        public object Clone()
        {
            return new DeviceSettings(this);
        }

        public byte AvgFilterCoeffizient { get; set; }
        public uint MinMaxAvgResetInterval { get; set; }

        /// <summary>
        /// Value equality: two instances are equal when both properties match.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DeviceSettings settings &&
                   AvgFilterCoeffizient == settings.AvgFilterCoeffizient &&
                   MinMaxAvgResetInterval == settings.MinMaxAvgResetInterval;
        }

        /// <summary>
        /// Combines the same two properties as Equals, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = -349428320;
            hashCode = hashCode * -1521134295 + AvgFilterCoeffizient.GetHashCode();
            hashCode = hashCode * -1521134295 + MinMaxAvgResetInterval.GetHashCode();
            return hashCode;
        }
    }
}
