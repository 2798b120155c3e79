/*
 * Two data point configurations are equal when fourteen of their members all match, and the hash
 * is built from exactly those members, so equal configurations share a hash code. Two nulls count
 * as equal, and a null against a non-null as unequal. The list and probe comparers reuse this
 * comparer element by element.
 */
using QuaviTra.NetStd.Communication.Protocol.Commands;
using System;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices.Features
{
	internal class DataPointEqualityComparer : EqualityComparer<IDataPointConfiguration>
	{
		/// <summary>
		/// Each read builds a new comparer; it holds no state, so every instance gives the same
		/// results.
		/// </summary>
		public static DataPointEqualityComparer Instance
		{
			get
			{
				return new DataPointEqualityComparer();
			}
		}

		public override bool Equals(IDataPointConfiguration x, IDataPointConfiguration y)
		{
			if (x == null && y == null) { return true; }
			if (x == null || y == null) { return false; }

            // MeasurandLimit is not compared, so limits filled in later by ProbeFactory leave
            // equality unchanged; a member added here must also be added to GetHashCode.
            if (
                x.DataType == y.DataType &&
                x.FuncCode == y.FuncCode &&
                x.Id == y.Id &&
                x.IsReadOnly == y.IsReadOnly &&
                x.LimitHysteresis == y.LimitHysteresis &&
                x.Measurand == y.Measurand &&
                x.MainMeasurand == y.MainMeasurand &&
                x.ProbeId == y.ProbeId &&
                x.RegisterNumber == y.RegisterNumber &&
                x.RequestIntervalMs == y.RequestIntervalMs &&
                x.ScaleFactor == y.ScaleFactor &&
                x.SourceType == y.SourceType &&
                x.WarningMax == y.WarningMax &&
                x.WarningMin == y.WarningMin)
            {
                return true;
            }

			return false;
		}

		public override int GetHashCode(IDataPointConfiguration obj)
		{
			HashCode code = new HashCode();
			code.Add(obj.DataType);
			code.Add(obj.FuncCode);
			code.Add(obj.Id);
			code.Add(obj.IsReadOnly);
			code.Add(obj.LimitHysteresis);
			code.Add(obj.Measurand);
			code.Add(obj.MainMeasurand);
			code.Add(obj.ProbeId);
			code.Add(obj.RegisterNumber);
			code.Add(obj.RequestIntervalMs);
			code.Add(obj.ScaleFactor);
			code.Add(obj.SourceType);
			code.Add(obj.WarningMax);
			code.Add(obj.WarningMin);
			return code.ToHashCode();
		}
	}
}
