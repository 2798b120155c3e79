/*
 * Compares two sequences of data point configurations pairwise and in order with the data point
 * comparer, and hashes the element hashes in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaviTra.NetStd.Devices.Features
{
	internal class DataPointListEqualityComparer : EqualityComparer<IEnumerable<IDataPointConfiguration>>
	{
		public static DataPointListEqualityComparer Instance
		{
			get
			{
				return new DataPointListEqualityComparer();
			}
		}

		public override bool Equals(IEnumerable<IDataPointConfiguration> x, IEnumerable<IDataPointConfiguration> y)
		{
			// A null x counts as empty; the same points in a different order are unequal.
			return (x ?? []).SequenceEqual(y, DataPointEqualityComparer.Instance);
		}

		public override int GetHashCode(IEnumerable<IDataPointConfiguration> list)
		{
			HashCode code = new HashCode();

			foreach (IDataPointConfiguration o in list)
			{
				code.Add(DataPointEqualityComparer.Instance.GetHashCode(o));
			}

			return code.ToHashCode();
		}
	}
}
