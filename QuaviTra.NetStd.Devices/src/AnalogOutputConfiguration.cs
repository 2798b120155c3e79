/*
 * Holds the settings of one analog output on top of the shared output fields, with a float error
 * indication value and AnalogOutputMode as the mode type. Clone goes through a private copy
 * constructor that lets the base copy the shared fields first and then copies the five analog
 * fields. Equals and GetHashCode chain to the base, so shared and analog fields both take part.
 * The two limit tables are rebuilt on every read and left out of JSON.
 */
using System;
using System.Collections.Generic;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.Measurement;
using Newtonsoft.Json;

namespace QuaviTra.NetStd.Devices
{
    internal class AnalogOutputConfiguration : OutputConfigurationBase<float, AnalogOutputMode>, IAnalogOutputConfiguration
    {
        public AnalogOutputConfiguration(byte id) : base(id)
        {
        }

        /// <summary>
        /// A null source leaves every field at its default, and the base constructor makes the same
        /// check.
        /// </summary>
        private AnalogOutputConfiguration(AnalogOutputConfiguration other)
            : base(other)
        {
            if (null != other)
            {
                this.AnalogOutMin = other.AnalogOutMin;
                this.AnalogOutMax = other.AnalogOutMax;
                this.ConstantOutput = other.ConstantOutput;
                this.ConstantOutputValue = other.ConstantOutputValue;
                this.SupportsConstValueOutput = other.SupportsConstValueOutput;
            }
        }

        #region object override

        public override bool Equals(object obj)
        {
            // The type test rejects a relay configuration or a bare base instance, and base.Equals
            // adds all shared fields, so two configurations are equal only if every field matches.
            return obj is AnalogOutputConfiguration configuration &&
                   base.Equals(obj) &&
                   AnalogOutMin == configuration.AnalogOutMin &&
                   AnalogOutMax == configuration.AnalogOutMax &&
                   ConstantOutput == configuration.ConstantOutput &&
                   ConstantOutputValue == configuration.ConstantOutputValue &&
                   SupportsConstValueOutput == configuration.SupportsConstValueOutput;
        }

        public override int GetHashCode()
        {
            int hashCode = -1688243569;
            // Mixing in the base hash keeps the hash consistent with Equals, which also compares
            // the shared fields.
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + AnalogOutMin.GetHashCode();
            hashCode = hashCode * -1521134295 + AnalogOutMax.GetHashCode();
            hashCode = hashCode * -1521134295 + ConstantOutput.GetHashCode();
            hashCode = hashCode * -1521134295 + ConstantOutputValue.GetHashCode();
            hashCode = hashCode * -1521134295 + SupportsConstValueOutput.GetHashCode();
            return hashCode;
        }

        #endregion
        #region ICloneable

        public object Clone()
        {
            return new AnalogOutputConfiguration(this);
        }
        #endregion

        #region IAnalogOutputConfiguration

        public float AnalogOutMin { get; set; }
        public float AnalogOutMax { get; set; }

        /// <summary>
        /// Each read builds a new dictionary: mode0_20 allows 0 to 20 and mode0_10 allows 0 to 10.
        /// Any other mode is absent, so the indexer would throw KeyNotFoundException for it.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutLimit => new Dictionary<AnalogOutputMode, Limit<float>>
        {
            {AnalogOutputMode.mode0_20 , new Limit<float>(0f, 20f) },
            {AnalogOutputMode.mode0_10 , new Limit<float>(0f, 10f) }
        };

        public AnalogConstValueType ConstantOutput { get; set; }

        public float ConstantOutputValue { get; set; }

        /// <summary>
        /// Each range reaches one unit above the matching AnalogOutLimit range, 0 to 21 against 0
        /// to 20 and 0 to 11 against 0 to 10.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyDictionary<AnalogOutputMode, Limit<float>> ErrorIndicationLimit => new Dictionary<AnalogOutputMode, Limit<float>>
        {
            {AnalogOutputMode.mode0_20,  new Limit<float>(0f, 21f) },
            {AnalogOutputMode.mode0_10,  new Limit<float>(0f, 11f) }
        };

        /// <summary>
        /// Supports to switch to const analog output configured in <see cref="ConstantOutput"/> and
        /// <see cref="ConstantOutputValue"/>>
        /// </summary>
        public bool SupportsConstValueOutput { get; set; }

        #endregion

    }
}
