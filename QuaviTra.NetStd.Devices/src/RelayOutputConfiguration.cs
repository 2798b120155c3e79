/*
 * Holds the settings of one relay output on top of the shared output fields, with a bool error
 * indication value and RelayOutputMode as the mode type. It keeps a normal state and two switch
 * point and hysteresis pairs, the second pair nullable. Clone, Equals and GetHashCode follow the
 * same pattern as the analog output: the base first, then the relay fields.
 */
using System;
using System.Collections.Generic;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Devices
{
    internal class RelayOutputConfiguration : OutputConfigurationBase<bool, RelayOutputMode>, IRelayOutputConfiguration
    {
        public RelayOutputConfiguration(byte id) : base(id)
        {
        }

        private RelayOutputConfiguration(RelayOutputConfiguration other)
            : base(other)
        {
            // A null source leaves the relay fields at their defaults, and the base makes the same
            // check.
            if (null != other)
            {
                this.NormalState = other.NormalState;
                this.SwitchPoint1 = other.SwitchPoint1;
                this.Hysteresis1 = other.Hysteresis1;
                this.SwitchPoint2 = other.SwitchPoint2;
                this.Hysteresis2 = other.Hysteresis2;
            }
        }

        #region object override

        public override bool Equals(object obj)
        {
            // SwitchPoint2 and Hysteresis2 match only if both are null or both hold the same
            // value.
            return obj is RelayOutputConfiguration configuration &&
                   base.Equals(obj) &&
                   NormalState == configuration.NormalState &&
                   SwitchPoint1 == configuration.SwitchPoint1 &&
                   Hysteresis1 == configuration.Hysteresis1 &&
                   EqualityComparer<float?>.Default.Equals(SwitchPoint2, configuration.SwitchPoint2) &&
                   EqualityComparer<float?>.Default.Equals(Hysteresis2, configuration.Hysteresis2);
        }

        public override int GetHashCode()
        {
            int hashCode = 885678767;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + NormalState.GetHashCode();
            hashCode = hashCode * -1521134295 + SwitchPoint1.GetHashCode();
            hashCode = hashCode * -1521134295 + Hysteresis1.GetHashCode();
            // A null nullable hashes to 0, so an unset second pair still gives a stable hash.
            hashCode = hashCode * -1521134295 + SwitchPoint2.GetHashCode();
            hashCode = hashCode * -1521134295 + Hysteresis2.GetHashCode();
            return hashCode;
        }

        #endregion
        #region ICloneable

        public object Clone()
        {
            return new RelayOutputConfiguration(this);
        }

        #endregion
        #region IRelayOutputConfiguration

        public RelayOutputNormalState NormalState { get; set; }

        public float SwitchPoint1 { get; set; }
        public float Hysteresis1 { get; set; }

        public float? SwitchPoint2 { get; set; }
        public float? Hysteresis2 { get; set; }

        #endregion

    }
}
