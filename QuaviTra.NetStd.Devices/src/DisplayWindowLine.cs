using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Helper class to hold all information about the manual assignment
    /// of the measurands for a line.
    /// In case selecting a measurand is possible for a line the list of
    /// available IMeasurandConfiguration will be attached.
    /// </summary>
    internal class DisplayWindowLine : IDisplayWindowLine
    {
        /// <inheritdoc />
        public IReadOnlyCollection<IDataPointConfiguration> AvailableDataPoints { get; set; } =
            Array.Empty<IDataPointConfiguration>();

        /// <inheritdoc />
        public byte Precision { get; set; } = 2;

        /// <summary>
        /// Temporary construtor to easy support the destrioyed device till all 
        /// functionality is integrated into EEDevice.
        /// </summary>
        public DisplayWindowLine()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public DisplayWindowLine(DisplayWindowLine other)
        {
            if (other != null)
            {
                AvailableDataPoints = other.AvailableDataPoints.DeepClone();
                Enabled = other.Enabled;
                IsReadOnly = other.IsReadOnly;
                Precision = other.Precision;
                SelectedDataPoint = (IDataPointConfiguration) other.SelectedDataPoint?.Clone();
            }
        }

        /// <inheritdoc />
        public bool Enabled { get; set; }

        /// <inheritdoc />
        public bool IsReadOnly { get; set; }

        /// <inheritdoc />
        public IDataPointConfiguration SelectedDataPoint { get; set; }

        /// <inheritdoc />
        public object Clone()
        {
            return new DisplayWindowLine(this);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj is DisplayWindowLine other)
            {
                if ((AvailableDataPoints?.SequenceEqual(other.AvailableDataPoints ??
                                                        Array.Empty<IDataPointConfiguration>()) ?? false) &&
                    Enabled == other.Enabled && IsReadOnly == other.IsReadOnly && Precision == other.Precision &&
                    EqualityComparer<IDataPointConfiguration>.Default.Equals(SelectedDataPoint, other.SelectedDataPoint))
                {
                    return true;
                }
            }

            return false;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var hashCode = 368962406;
            hashCode = hashCode * -1521134295 + (AvailableDataPoints ?? Array.Empty<IDataPointConfiguration>()).Aggregate(17, (h, p) => h * 31 + EqualityComparer<IDataPointConfiguration>.Default.GetHashCode(p));
            hashCode = hashCode * -1521134295 + Enabled.GetHashCode();
            hashCode = hashCode * -1521134295 + IsReadOnly.GetHashCode();
            hashCode = hashCode * -1521134295 + Precision.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<IDataPointConfiguration>.Default.GetHashCode(SelectedDataPoint);
            return hashCode;
        }
    }
}
