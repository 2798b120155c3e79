/*
 * Holds the raw reply bytes for one output's configuration, together with its mode. Subclasses
 * fill the parsed fields through InterpretResult, and Inactive is fixed in the constructor from
 * the mode.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
  #region Output configuration
  /// <summary>
  /// OutputConfigBase
  /// </summary>
  public abstract class OutputConfigBase<TErrorIndicator> where TErrorIndicator : struct
  {
    /// <summary>
    /// Returns null when dataIdx is already at or past the end of the data. Otherwise it reads the
    /// byte as a variant and advances the shared index by one.
    /// </summary>
    protected static MVVariant? OptionalVariant(byte[] data, ref int dataIdx)
    {
      if(dataIdx + 1 <= data.Length)
        return (MVVariant)data[dataIdx++];
      return null;
    }
    internal byte[] Data { get; }
    public TErrorIndicator? ErrorIndicationValue
    {
      get;
      protected set;
    }
    public bool? ErrorIndicationEnabled
    {
      get;
      protected set;
    }
    public bool Inactive { get; private set; }
    internal abstract bool InterpretResult(bool reverseByteOrder, IEECmdConverters? cmdConv, IEECommandParameter? cmdParams);
    public byte MVIndex { get; protected set; }
    public MVVariant? Variant { get; protected set; }
    public OutputMode OutputMode { get; private set; }

    protected internal OutputConfigBase(OutputMode mode, byte[] data)
    {
      Data = data;
      OutputMode = mode;
      Inactive = OutputMode == OutputMode.Inactive;
    }
  }
  #endregion
}
