/*
 * Holds one probe's identity, bus address, retry and timeout overrides, and its list of data
 * points. AppendDataPoint and RemoveDataPoint never change the list in place; each assigns a new
 * collection, so a reference to the old list keeps its old content. Clone uses a private copy
 * constructor that deep-clones the data points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices
{
    internal class ProbeConfiguration : IProbeConfiguration
    {
        /// <summary>
        /// Defaults are an empty array and empty strings, not null.
        /// </summary>
        public IReadOnlyCollection<IDataPointConfiguration> DataPointList { get; set; } = Array.Empty<IDataPointConfiguration>();
        public string FirmwareRev { get; set; } = "";
        public string ModelText { get; set; } = "";
        public string SerialNumber { get; set; } = "";

        public ProbeConfiguration()
        {
        }

        /// <summary>
        /// A null source leaves all defaults in place.
        /// </summary>
        private ProbeConfiguration(ProbeConfiguration other)
        {
            if (other is not null)
            {
                this.BusAddr = other.BusAddr;
                this.DataPointList = other.DataPointList.DeepClone();
                this.FirmwareRev = other.FirmwareRev;
                this.IsReadOnly = other.IsReadOnly;
                this.ModelText = other.ModelText;
                this.NrOfRetriesOverride = other.NrOfRetriesOverride;
                this.SerialNumber = other.SerialNumber;
                this.TimeoutMsOverride = other.TimeoutMsOverride;
            }
        }

        #region IProbeConfiguration

        public IDataPointConfiguration AppendDataPoint()
        {
            // The new point takes the current BusAddr as ProbeId. Changing BusAddr later does not
            // update points already added.
            var dp = new DataPointConfiguration() { ProbeId = this.BusAddr };
            // Builds a new array one element longer than the old list.
            this.DataPointList = this.DataPointList.Append(dp).ToArray();
            return (dp);
        }

        public void RemoveDataPoint(IDataPointConfiguration dataPoint)
        {
            // Works on a copy and removes only the first item that equals dataPoint. If none
            // matches, DataPointList keeps its old instance. After a removal, the list is a List
            // rather than an array.
            var tempList = DataPointList.ToList();
            if (tempList.Remove(dataPoint))
            {
                this.DataPointList = tempList;
            }
        }

        #endregion
        #region ICloneable

        public virtual object Clone()
        {
            return new ProbeConfiguration(this);
        }

        #endregion
        #region object override

        public override bool Equals(object obj)
        {
            // Data point lists compare in order, and a null list on the compared object is treated
            // as empty.
            return obj is ProbeConfiguration configuration &&
                   BusAddr == configuration.BusAddr &&
                   (DataPointList?.SequenceEqual(configuration.DataPointList ?? Array.Empty<IDataPointConfiguration>())).GetValueOrDefault() &&
                   FirmwareRev == configuration.FirmwareRev &&
                   IsReadOnly == configuration.IsReadOnly &&
                   ModelText == configuration.ModelText &&
                   NrOfRetriesOverride == configuration.NrOfRetriesOverride &&
                   SerialNumber == configuration.SerialNumber &&
                   TimeoutMsOverride == configuration.TimeoutMsOverride;
        }

        public override int GetHashCode()
        {
            int hashCode = -2087613069;
            hashCode = hashCode * -1521134295 + BusAddr.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<IReadOnlyCollection<IDataPointConfiguration>>.Default.GetHashCode(DataPointList);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(FirmwareRev);
            hashCode = hashCode * -1521134295 + IsReadOnly.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ModelText);
            hashCode = hashCode * -1521134295 + NrOfRetriesOverride.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(SerialNumber);
            hashCode = hashCode * -1521134295 + TimeoutMsOverride.GetHashCode();
            return hashCode;
        }

        #endregion

        public byte BusAddr { get; set; }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Null overrides compare equal only to null.
        /// </summary>
        public int? NrOfRetriesOverride { get; set; }

        public int? TimeoutMsOverride { get; set; }

    }
}
