using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
  #region Output configuration
  /// <summary>
  /// Reply layout shared by the output configurations (EE31 command 45), as written by the
  /// SetOutputConfigCmdParams_* builders: status, mode, relay config, measurand, four floats,
  /// (window mode: two more floats), then optional variant and error indication.
  /// </summary>
  public abstract class OutputConfigWithMVBase<TErrorIndicator> : OutputConfigBase<TErrorIndicator> where TErrorIndicator : struct
  {
    /// <summary>
    /// The min. range measurement value
    /// </summary>
    public float MVRangeMin { get; protected set; }
    /// <summary>
    /// The max. range measurement value
    /// </summary>
    public float MVRangeMax { get; protected set; }

    protected internal OutputConfigWithMVBase(OutputMode mode, byte[] data) : base(mode, data)
    {
    }

    /// <summary>
    /// Reads the measurand and its range and returns the index of the first of the two mode
    /// specific floats, or -1 when the reply is too short.
    /// </summary>
    protected int InterpretMV(bool reverseByteOrder, IEECmdConverters? cmdConv)
    {
      if(Data.Length < 20)
        return -1;
      MVIndex = (byte?)cmdConv?.MVIndexToMVCode(Data[3], false) ?? Data[3];
      MVRangeMin = ByteConverter.ToFloat(Data, 4, reverseByteOrder);
      MVRangeMax = ByteConverter.ToFloat(Data, 8, reverseByteOrder);
      return 12;
    }

    /// <summary>
    /// Reads the optional variant and error indication flag at dataIdx. Returns true when an
    /// enabled error indication is followed by its value, which the caller reads at dataIdx.
    /// </summary>
    protected bool InterpretVariantAndErrorFlag(ref int dataIdx)
    {
      Variant = OptionalVariant(Data, ref dataIdx);
      if(dataIdx + 1 > Data.Length)
        return false;
      ErrorIndicationEnabled = Data[dataIdx++] != 0;
      return ErrorIndicationEnabled.Value;
    }
  }

  /// <summary>
  /// OutputConfig_Analog (current or voltage output)
  /// </summary>
  public class OutputConfig_Analog : OutputConfigWithMVBase<float>
  {
    /// <summary>
    /// The min. of the physical output range
    /// </summary>
    public float PhysRangeMin { get; private set; }
    /// <summary>
    /// The max. of the physical output range
    /// </summary>
    public float PhysRangeMax { get; private set; }

    public OutputConfig_Analog(OutputMode mode, byte[] data) : base(mode, data)
    {
    }

    internal override bool InterpretResult(bool reverseByteOrder, IEECmdConverters? cmdConv, IEECommandParameter? cmdParams)
    {
      int idx = InterpretMV(reverseByteOrder, cmdConv);
      if(idx < 0)
        return false;
      PhysRangeMin = ByteConverter.ToFloat(Data, idx, reverseByteOrder);
      PhysRangeMax = ByteConverter.ToFloat(Data, idx + 4, reverseByteOrder);
      idx += 8;
      // The error value of an analog output is the float it outputs on error.
      if(InterpretVariantAndErrorFlag(ref idx) && idx + 4 <= Data.Length)
        ErrorIndicationValue = ByteConverter.ToFloat(Data, idx, reverseByteOrder);
      return true;
    }
  }

  /// <summary>
  /// OutputConfig_Relay (switch point, window or error indication relay)
  /// </summary>
  public class OutputConfig_Relay : OutputConfigWithMVBase<bool>
  {
    /// <summary>
    /// Low nibble: 0x01 normally closed, 0x02 normally open; high nibble: 0x10 closed, 0x20 open
    /// </summary>
    public byte RelayConfig { get; private set; }
    /// <summary>
    /// True when the reply names neither normally closed nor normally open (no relay)
    /// </summary>
    public bool NotAvailable { get; private set; }
    public float SwitchPoint1 { get; private set; }
    public float Hysteresis1 { get; private set; }
    public float SwitchPoint2 { get; private set; }
    public float Hysteresis2 { get; private set; }

    public OutputConfig_Relay(OutputMode mode, byte[] data) : base(mode, data)
    {
    }

    internal override bool InterpretResult(bool reverseByteOrder, IEECmdConverters? cmdConv, IEECommandParameter? cmdParams)
    {
      if(Data.Length < 3)
        return false;
      RelayConfig = Data[2];
      NotAvailable = (RelayConfig & 0x0F) == 0;

      int idx = 3;
      // The error indication relay has no measurand, range or switch points.
      if(OutputMode != OutputMode.Relay_ErrorIndication)
      {
        idx = InterpretMV(reverseByteOrder, cmdConv);
        if(idx < 0)
          return false;
        SwitchPoint1 = ByteConverter.ToFloat(Data, idx, reverseByteOrder);
        Hysteresis1 = ByteConverter.ToFloat(Data, idx + 4, reverseByteOrder);
        idx += 8;
        if(OutputMode == OutputMode.Relay_Window)
        {
          if(Data.Length < idx + 8)
            return false;
          SwitchPoint2 = ByteConverter.ToFloat(Data, idx, reverseByteOrder);
          Hysteresis2 = ByteConverter.ToFloat(Data, idx + 4, reverseByteOrder);
          idx += 8;
        }
        if(InterpretVariantAndErrorFlag(ref idx) && idx + 1 <= Data.Length)
          ErrorIndicationValue = Data[idx] != 0;
      }
      else if(idx + 1 <= Data.Length)
      {
        ErrorIndicationEnabled = Data[idx++] != 0;
        if(ErrorIndicationEnabled.Value && idx + 1 <= Data.Length)
          ErrorIndicationValue = Data[idx] != 0;
      }
      return true;
    }
  }

  /// <summary>
  /// OutputConfig_Pulse
  /// </summary>
  public class OutputConfig_Pulse : OutputConfigWithMVBase<bool>
  {
    public OutputConfig_Pulse(OutputMode mode, byte[] data) : base(mode, data)
    {
    }

    internal override bool InterpretResult(bool reverseByteOrder, IEECmdConverters? cmdConv, IEECommandParameter? cmdParams)
    {
      int idx = InterpretMV(reverseByteOrder, cmdConv);
      if(idx < 0)
        return false;
      // Pulse width and pulse weight (two floats) follow the range.
      idx += 8;
      if(InterpretVariantAndErrorFlag(ref idx) && idx + 1 <= Data.Length)
        ErrorIndicationValue = Data[idx] != 0;
      return true;
    }
  }
  #endregion
}
