using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaviTra.NetStd.Devices.Features
{
	/// <inheritdoc cref="EqualityComparer"/>
	public class ProbeConfigurationEqualityComparer : EqualityComparer<IProbeConfiguration>
	{
		/// <summary>
		/// Singleton instance
		/// </summary>
		public static ProbeConfigurationEqualityComparer Instance
		{
			get
			{
				return new ProbeConfigurationEqualityComparer();
			}
		}

		/// <inheritdoc cref="EqualityComparer"/>
		public override bool Equals(IProbeConfiguration x, IProbeConfiguration y)
		{
			// Two nulls are equal; exactly one null is unequal.
			if (x == null && y == null) { return true; }
			if (x == null || y == null) { return false; }

            // DisplayName is not compared, so probes that differ only in display name are equal. A
            // null data point list on either side is treated as empty.
            if (x.BusAddr == y.BusAddr &&
                (x.DataPointList ?? []).SequenceEqual(y.DataPointList ?? [], DataPointEqualityComparer.Instance) &&
                x.FirmwareRev == y.FirmwareRev &&
                x.IsReadOnly == y.IsReadOnly &&
                x.ModelText == y.ModelText &&
                x.NrOfRetriesOverride == y.NrOfRetriesOverride &&
                x.SerialNumber == y.SerialNumber &&
                x.TimeoutMsOverride == y.TimeoutMsOverride)
            {
                return true;
            }

			return false;
		}

		/// <inheritdoc cref="EqualityComparer"/>
		public override int GetHashCode(IProbeConfiguration obj)
		{
			// Uses the list comparer for the data points so equal lists in the same order hash
			// alike, matching the ordered comparison in Equals.
			HashCode code = new HashCode();

			code.Add(obj.BusAddr);
			code.Add(obj.DataPointList, DataPointListEqualityComparer.Instance);
			code.Add(obj.FirmwareRev);
			code.Add(obj.IsReadOnly);
			code.Add(obj.ModelText);
			code.Add(obj.NrOfRetriesOverride);
			code.Add(obj.SerialNumber);
			code.Add(obj.TimeoutMsOverride);

			return code.ToHashCode();
		}
	}
}
