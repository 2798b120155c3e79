/*
 * Holds the settings shared by all output ports, generic over the type of the error indication
 * value and the mode type. Subclasses call the protected copy constructor from their own and then
 * copy their extra fields. That constructor clones the data point list deeply and clones the
 * selected data point on its own. Equals and GetHashCode cover every shared property, and
 * subclasses fold base.Equals and base.GetHashCode into theirs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices
{
    internal class OutputConfigurationBase<TErrorIndicator, TMode> : IOutputConfigurationBase<TErrorIndicator, TMode>
    {
        /// <summary>
        /// Starts as an empty array rather than null, so a new instance can be enumerated at once.
        /// </summary>
        public IReadOnlyCollection<IDataPointConfiguration> AvailableDataPoints { get; set; } = Array.Empty<IDataPointConfiguration>();

        public CheckOutputMeasurementRangeMode CheckMeasurementRangeMode { get; set; } = CheckOutputMeasurementRangeMode.Check;

        /// <summary>
        /// Only PortId is set; the other properties keep their defaults, with
        /// CheckMeasurementRangeMode at Check.
        /// </summary>
        protected OutputConfigurationBase(byte id)
        {
            this.PortId = id;
        }

        protected OutputConfigurationBase(OutputConfigurationBase<TErrorIndicator, TMode> other)
        {
            // A null source leaves a default instance with PortId 0.
            if (null != other)
            {
                this.AvailableDataPoints = other.AvailableDataPoints.DeepClone();
                this.CheckMeasurementRangeMode = other.CheckMeasurementRangeMode;
                this.Description = other.Description;
                this.IsReadOnly = other.IsReadOnly;
                this.ErrorIndication = other.ErrorIndication;
                this.ErrorIndicationValue = other.ErrorIndicationValue;
                this.MeasurementRangeMin = other.MeasurementRangeMin;
                this.MeasurementRangeMax = other.MeasurementRangeMax;
                this.Mode = other.Mode;
                this.PortId = other.PortId;
                // The selected point is cloned separately from the list, and a null selection
                // stays null through the null-conditional call.
                this.SelectedDataPoint = (IDataPointConfiguration)other.SelectedDataPoint?.Clone();
                this.ShareMode = other.ShareMode;
                this.SupportsChangeMode = other.SupportsChangeMode;
                this.SupportsErrorIndication = other.SupportsErrorIndication;
            }
        }

        public bool IsReadOnly { get; set; }
        public byte PortId { get; set; }
        public string Description { get; set; }
        public float MeasurementRangeMin { get; set; }
        public float MeasurementRangeMax { get; set; }
        public TMode Mode { get; set; }
        public IDataPointConfiguration SelectedDataPoint { get; set; }
        public bool SupportsChangeMode { get; set; }

        public bool ErrorIndication { get; set; }
        public TErrorIndicator ErrorIndicationValue { get; set; }

        public bool ShareMode { get; set; }

        public bool SupportsErrorIndication { get; set; }

        #region object override

        public override bool Equals(object obj)
        {
            // Data point lists compare element by element in order with SequenceEqual, so the same
            // points in another order count as different. A null list on the compared object
            // counts as empty. The type test also accepts subclass instances, which is why
            // subclasses add their own type test.
            return obj is OutputConfigurationBase<TErrorIndicator, TMode> @base &&
                   ErrorIndication == @base.ErrorIndication &&
                   EqualityComparer<TMode>.Default.Equals(Mode, @base.Mode) &&
                   (AvailableDataPoints?.SequenceEqual(@base.AvailableDataPoints ?? System.Array.Empty< IDataPointConfiguration>())).GetValueOrDefault() &&
                   CheckMeasurementRangeMode == @base.CheckMeasurementRangeMode &&
                   PortId == @base.PortId &&
                   Description == @base.Description &&
                   IsReadOnly == @base.IsReadOnly &&
                   MeasurementRangeMin == @base.MeasurementRangeMin &&
                   MeasurementRangeMax == @base.MeasurementRangeMax &&
                   EqualityComparer<IDataPointConfiguration>.Default.Equals(SelectedDataPoint, @base.SelectedDataPoint) &&
                   SupportsChangeMode == @base.SupportsChangeMode &&
                   EqualityComparer<TErrorIndicator>.Default.Equals(ErrorIndicationValue, @base.ErrorIndicationValue) &&
                   SupportsErrorIndication == @base.SupportsErrorIndication &&
                   ShareMode == @base.ShareMode;
        }

        /// <summary>
        /// AvailableDataPoints is hashed by content and in order, matching Equals; a null list
        /// hashes like an empty one.
        /// </summary>
        public override int GetHashCode()
        {
            // Overflow wraps around in the default unchecked context; only the mixed bits matter.
            int hashCode = 1841705283;
            hashCode = hashCode * -1521134295 + ErrorIndication.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<TMode>.Default.GetHashCode(Mode);
            hashCode = hashCode * -1521134295 + GetDataPointsHashCode(AvailableDataPoints);
            hashCode = hashCode * -1521134295 + CheckMeasurementRangeMode.GetHashCode();
            hashCode = hashCode * -1521134295 + PortId.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Description);
            hashCode = hashCode * -1521134295 + IsReadOnly.GetHashCode();
            hashCode = hashCode * -1521134295 + MeasurementRangeMin.GetHashCode();
            hashCode = hashCode * -1521134295 + MeasurementRangeMax.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<IDataPointConfiguration>.Default.GetHashCode(SelectedDataPoint);
            hashCode = hashCode * -1521134295 + SupportsChangeMode.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<TErrorIndicator>.Default.GetHashCode(ErrorIndicationValue);
            hashCode = hashCode * -1521134295 + SupportsErrorIndication.GetHashCode();
            hashCode = hashCode * -1521134295 + ShareMode.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Folds item hashes in order with the same multiplier, so order matters just as in
        /// SequenceEqual. Example: a null or empty list gives 0; points A then B give hash(A) *
        /// -1521134295 + hash(B), which in general differs from B then A.
        /// </summary>
        private static int GetDataPointsHashCode(IEnumerable<IDataPointConfiguration> dataPoints)
        {
            int hashCode = 0;
            if (null != dataPoints)
            {
                foreach (var dataPoint in dataPoints)
                {
                    hashCode = hashCode * -1521134295 + EqualityComparer<IDataPointConfiguration>.Default.GetHashCode(dataPoint);
                }
            }
            return hashCode;
        }

        #endregion
    }
}
