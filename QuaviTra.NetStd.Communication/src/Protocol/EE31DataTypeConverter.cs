/*
 * Holds a data-type byte and a property name with two delegates, one encoding a value to bytes and
 * one decoding bytes to a value, all fixed at construction.
 */
using System;

namespace QuaviTra.NetStd.Communication.Protocol
{
	class EE31DataTypeConverter
	{
		public EE31DataTypeConverter(
			byte dataType,
			string propertyName,
			Func<object, byte[]> fromValue,
			Func<byte[], object> toValue)
		{
			this.DataType = dataType;
			this.PropertyName = propertyName;

			this.ConvFromValue = fromValue;
			this.ConvToValue = toValue;
		}


		public byte DataType
		{
			get;
		}

		public Func<object, byte[]> ConvFromValue
		{
			get;
		}

		public Func<byte[], object> ConvToValue
		{
			get;
		}


		public string PropertyName
		{
			get;
		}
	}
}
