/*
 * Holds one typed EE31 value as a data-type code plus raw bytes, and converts between the two
 * through a fixed table of converters. Each typed property passes its own name to GetValue or
 * SetValue, which pick the converter registered under that name. Setting stores the converter's
 * code and bytes. Getting refuses to decode when the stored code differs from the converter's.
 */
namespace QuaviTra.NetStd.Communication.Protocol
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Runtime.CompilerServices;

  public class EE31Value
  {
    #region "Variables"

    private byte[] _valueData = Array.Empty<byte>();
    /// <summary>
    /// Lookup table keyed by the name of the calling property; the number is the type code stored
    /// in DataType. The numeric conversions use BitConverter and so follow the machine's byte
    /// order.
    /// </summary>
    private static readonly IReadOnlyCollection<EE31DataTypeConverter> ValueConverters = new[]
    {
      new EE31DataTypeConverter(
        1,
        nameof(Float),
        d => BitConverter.GetBytes((float)d),
        v => BitConverter.ToSingle(v, 0)),
      new EE31DataTypeConverter(
        3,
        nameof(UInt32),
        d => BitConverter.GetBytes((uint)d),
        v => BitConverter.ToUInt32(v, 0)),
      new EE31DataTypeConverter(
        5,
        nameof(UInt16),
        d => BitConverter.GetBytes((ushort)d),
        v => BitConverter.ToUInt16(v, 0)),
      new EE31DataTypeConverter(
        7,
        nameof(Byte),
        d => new[] { (byte)d },
        v => v.First()),
      new EE31DataTypeConverter(
        10,
        nameof(Double),
        d => BitConverter.GetBytes((double)d),
        v => BitConverter.ToDouble(v, 0)),
    };

    #endregion "Variables"

    #region "Constructor"

    /// <summary>
    /// A default instance has DataType 0 and no bytes, so every typed getter throws
    /// ArgumentException until a setter runs.
    /// </summary>
    public EE31Value()
    { }

    /// <summary>
    /// The type code is taken as given, and the bytes are copied into a new array.
    /// </summary>
    public EE31Value(byte dataType, IEnumerable<byte> data)
    {
      DataType = dataType;
      _valueData = data.ToArray();
    }

    #endregion "Constructor"

    #region "Properties"

    /// <summary>
    /// Returns a new instance on each access, holding type code 7 and the single byte 0x00.
    /// </summary>
    public static EE31Value Byte0
    {
      get { return new EE31Value { Byte = 0x00 }; }
    }

    public static EE31Value Byte1
    {
      get { return new EE31Value { Byte = 0x01 }; }
    }

    public uint UInt32
    {
      get { return GetValue<uint>(); }
      set { SetValue(value); }
    }

    public ushort UInt16
    {
      get { return GetValue<ushort>(); }
      set { SetValue(value); }
    }

    public byte Byte
    {
      get { return GetValue<byte>(); }
      set { SetValue(value); }
    }

    public double Double
    {
      get { return GetValue<double>(); }
      set { SetValue(value); }
    }


    public float Float
    {
      get { return GetValue<float>(); }
      set { SetValue(value); }
    }

    public int Size
    {
      get { return ValueData.Count; }
    }

    public byte DataType { get; private set; }

    /// <summary>
    /// Exposes the internal array itself; being an array, it rejects Add and Remove with
    /// NotSupportedException.
    /// </summary>
    public ICollection<byte> ValueData
    {
      get { return _valueData; }
    }

    #endregion "Properties"

    #region "Functions"

    /// <summary>
    /// Example: after Float = 1.5f the stored type is 1, so reading UInt32 selects the code-3
    /// converter and throws ArgumentException.
    /// </summary>
    private T GetValue<T>([CallerMemberName] string propertyName = null)
    {
      var converter = ValueConverters.Single(x => x.PropertyName == propertyName);

      if (converter.DataType != DataType)
      {
        throw new ArgumentException(
          $"Requested data type ({converter.DataType}) does not match value data type ({DataType})");
      }

      return (T)converter.ConvToValue(_valueData);
    }

    /// <summary>
    /// Replaces both type and bytes, so one instance can switch type, for example from Byte to
    /// Double.
    /// </summary>
    private void SetValue<T>(T value, [CallerMemberName] string propertyName = null)
    {
      var converter = ValueConverters.Single(x => x.PropertyName == propertyName);
      DataType = converter.DataType;
      _valueData = converter.ConvFromValue(value);
    }

    #endregion "Functions"
  }
}
