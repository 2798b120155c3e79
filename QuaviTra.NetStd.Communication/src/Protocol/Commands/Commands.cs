/*
 * Builds the byte payloads for device commands that set or read output ranges, measurands, output
 * modes and output current or voltage, plus one reply parser. Each constructor passes a command
 * number to its base class and fills CmdData, writing each float as a 4-byte block through
 * ByteConverter.CopyToArray. Some classes override ConvertData, which rewrites measurand bytes in
 * place from MVCode values to device indices when a converter is supplied. The byte positions that
 * ConvertData rewrites must therefore match where the constructors place the measurand.
 * GetOutputMeasurandAndRangeCmdResult does the reverse for a received reply, turning the index
 * back into a code and reading the two range floats.
 */
using System;

using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
  #region Commands

  #region Set_Commands

  #region set Out1/Out2 MV and Range
  /// <summary>
  /// Out1Out2MVAndRangeCmdParams
  /// </summary>
  public class SetOut1Out2MVAndRangeCmdParams : EECmdParamBase<EECmdResultBase>
  {
    /// <summary>
    /// Bytes 0 and 1 hold the out1 and out2 MV codes set by the constructor, and both are replaced
    /// by device MV indices. With a null converter the codes are left as they are.
    /// </summary>
    internal override void ConvertData(IEECmdConverters protConverters)
    {
      if(null != protConverters)
      {
        CmdData[0] = protConverters.MVCodeToEE31MVIndex((MVCode)CmdData[0], false);
        CmdData[1] = protConverters.MVCodeToEE31MVIndex((MVCode)CmdData[1], false);
      }
    }
    /// <summary>
    /// Creates new instance of 
    /// Out1Out2MVAndRangeCmdParams
    /// </summary>
    public SetOut1Out2MVAndRangeCmdParams(byte out1MVCode, float out1MVRangeMin, float out1MVRangeMax, byte out2MVCode, float out2MVRangeMin, float out2MVRangeMax)
      : base(86, null)
    {
      // The 18 bytes are two code bytes followed by four 4-byte floats at offsets 2, 6, 10 and 14
      // (out1 min, out1 max, out2 min, out2 max).
      CmdData = new byte[18];
      CmdData[0] = out1MVCode;
      CmdData[1] = out2MVCode;
      ByteConverter.CopyToArray(out1MVRangeMin, CmdData, 2);
      ByteConverter.CopyToArray(out1MVRangeMax, CmdData, 6);
      ByteConverter.CopyToArray(out2MVRangeMin, CmdData, 10);
      ByteConverter.CopyToArray(out2MVRangeMax, CmdData, 14);
    }
  }
  #endregion

  #region set Out1/Out2 Range

  /// <summary>
  /// Out1Out2RangeCmdParams
  /// </summary>
  public class SetOut1Out2RangeCmdParams : EECmdParamBase<EECmdResultBase>
  {
    /// <summary>
    /// Creates new instance of 
    /// Out1Out2RangeCmdParams
    /// </summary>
    public SetOut1Out2RangeCmdParams(bool out1Voltage, float out1RangeMin, float out1RangeMax, bool out2Voltage, float out2RangeMin, float out2RangeMax)
      : base(84, null)
    {
      // Same 18-byte layout as command 86, but bytes 0 and 1 are flags (1 = voltage, 0 =
      // otherwise). There is no ConvertData override, so nothing is translated.
      CmdData = new byte[18];
      CmdData[0] = (byte)(out1Voltage ? 1 : 0);
      CmdData[1] = (byte)(out2Voltage ? 1 : 0);
      ByteConverter.CopyToArray(out1RangeMin, CmdData, 2);
      ByteConverter.CopyToArray(out1RangeMax, CmdData, 6);
      ByteConverter.CopyToArray(out2RangeMin, CmdData, 10);
      ByteConverter.CopyToArray(out2RangeMax, CmdData, 14);
    }
  }
  #endregion
  #endregion

  #region Get Commands

  #region get Out1/Out2 Range
  /// <summary>
  /// Out1Out2RangeCmdParams
  /// </summary>
  public class GetOut1Out2RangeCmdParams : EECmdParamBase
  {
    /// <summary>
    /// Creates new instance of 
    /// Out1Out2RangeCmdParams
    /// </summary>
    public GetOut1Out2RangeCmdParams()
      : base(85, null)
    {
    }
  }
  #endregion
  #endregion

  #region Emulation specific Commands

  #region set 'Hybrid Out1/Out2' Range
  /// <summary>
  /// SetOutputRangeCmdParams
  /// </summary>
  public class SetOutputRangeCmdParams : EmulationSetCmdParamMatchBase<EECmdResultBase>
  {
    /// <summary>
    /// Creates new instance of 
    /// SetOutputRangeCmdParams
    /// </summary>
    public SetOutputRangeCmdParams(byte outputNr, bool setVoltage, float rangeMin, float rangeMax)
      : base(160, null)
    {
      // Output numbers start at 1, so 0 is rejected before any payload is built.
      if(outputNr < 1)
        throw new ArgumentOutOfRangeException("outputNr", "Value must be >0");

      // Layout: output number, voltage flag (1 or 0), range min at offset 2, range max at offset
      // 6.
      CmdData = new byte[10];
      CmdData[0] = outputNr;
      CmdData[1] = (byte)(setVoltage ? 1 : 0);
      ByteConverter.CopyToArray(rangeMin, CmdData, 2);
      ByteConverter.CopyToArray(rangeMax, CmdData, 6);
    }
  }
  #endregion

  #region get 'Hybrid Out1/Out2' Range

  /// <summary>
  /// GetOutputRangeCmdParams
  /// </summary>
  public class GetOutputRangeCmdParams : EmulationGetCmdParamMatchBase<GetOutputRangeCmdResult>
  {
    /// <summary>
    /// Creates new instance of 
    /// GetOutputRangeCmdParams
    /// </summary>
    /// <param name="outputNr">Output number</param>
    /// <param name="optionalHybrid_U_I_Signal">
    /// Optional parameter: U/I-Signal.<br/>
    /// 0x0=Current; 0x01=Voltage; 0xFF=Don't care
    /// </param>
    public GetOutputRangeCmdParams(byte outputNr, byte? optionalHybrid_U_I_Signal = null)
      : base(161, null)
    {
      if(outputNr < 1)
        throw new ArgumentOutOfRangeException("outputNr", "Value must be >0");

      // A null value passes this check. Any other value must be exactly 0x00, 0x01 or 0xFF.
      if(optionalHybrid_U_I_Signal != null && optionalHybrid_U_I_Signal != 0x0 && optionalHybrid_U_I_Signal != 0x1 && optionalHybrid_U_I_Signal != 0xFF)
        throw new ArgumentOutOfRangeException(paramName: "optionalHybrid_U_I_Signal", message: "Only values 0x0 (current), 0x1 (voltage) and 0xFF (don't care) allowed");

      // The signal byte is appended only when given. For example (2, 0xFF) gives {2, 0xFF}, while
      // (2) alone gives {2}.
      CmdData = new byte[optionalHybrid_U_I_Signal != null ? 2 : 1];
      CmdData[0] = outputNr;
      if(optionalHybrid_U_I_Signal != null)
      {
        CmdData[1] = optionalHybrid_U_I_Signal.Value;
      }
    }
  }
  #endregion
  #endregion

  #region Commands_30

  #region set 'Measurand and Range' of output

  /// <summary>
  /// GetOutputMeasurandAndRangeCmdResult
  /// </summary>
  public class GetOutputMeasurandAndRangeCmdResult : EECmdResultBase
  {
    /// <summary>
    /// The min. length of the received data
    /// </summary>
    internal override int? CheckMinDataLength
    {
      // 9 bytes are one measurand byte plus two 4-byte floats.
      get { return 9; }
    }
    /// <summary>
    /// Measurand code
    /// </summary>
    public byte Measurand { get; private set; }
    /// <summary>
    /// The min. range measurement value
    /// </summary>
    public float RangeMin { get; private set; }
    /// <summary>
    /// The max. range measurement value
    /// </summary>
    public float RangeMax { get; private set; }

    internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters? cmdConv, IEECommandParameter? cmdParams)
    {
      // When cmdConv is null, the ?. chain yields null and the raw byte Data[0] is kept. Otherwise
      // the device index is mapped back to an MV code.
      Measurand = (byte?)cmdConv?.MVIndexToMVCode(Data[0], false) ?? Data[0];
      // RangeMin comes from bytes 1–4 and RangeMax from bytes 5–8, each decoded with the byte
      // order the caller requests.
      RangeMin = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
      RangeMax = ByteConverter.ToFloat(Data, 5, reverseByteOrder);
    }
  }

  /// <summary>
  /// GetOutputMeasurandAndRangeCmdParams
  /// </summary>
  public class GetOutputMeasurandAndRangeCmdParams : EmulationGetCmdParamMatchBase<GetOutputMeasurandAndRangeCmdResult>
  {
    /// <summary>
    /// Creates new instance of 
    /// GetOutputMeasurandAndRangeCmdParams
    /// </summary>
    public GetOutputMeasurandAndRangeCmdParams(byte outputNr)
      : base(163, new byte[] { outputNr })
    {
      // The base already received a one-byte payload at this point, but throwing here still
      // prevents an instance with output 0 from being returned.
      if(outputNr < 1)
        throw new ArgumentOutOfRangeException("outputNr", "Value must be >0");
    }
  }

  /// <summary>
  /// SetOutputMeasurandAndRangeCmdParams
  /// </summary>
  public class SetOutputMeasurandAndRangeCmdParams : EmulationSetCmdParamMatchBase<EECmdResultBase>
  {
    internal override void ConvertData(IEECmdConverters protConverters)
    {
      // Only byte 1 (the measurand) is translated; the output number in byte 0 is never touched. A
      // null converter leaves the byte unchanged.
      CmdData[1] = null != protConverters ? protConverters.MVCodeToEE31MVIndex((MVCode)CmdData[1], false) : CmdData[1];
    }

    /// <summary>
    /// Creates new instance of 
    /// SetOutputMeasurandAndRangeCmdParams
    /// </summary>
    public SetOutputMeasurandAndRangeCmdParams(byte outputNr, byte measurand, float rangeMin, float rangeMax)
      : base(162, null)
    {
      if(outputNr < 1)
        throw new ArgumentOutOfRangeException("outputNr", "Value must be >0");

      // Same 10-byte layout as command 160, except byte 1 carries the measurand instead of a
      // voltage flag.
      CmdData = new byte[10];
      CmdData[0] = outputNr;
      CmdData[1] = measurand;
      ByteConverter.CopyToArray(rangeMin, CmdData, 2);
      ByteConverter.CopyToArray(rangeMax, CmdData, 6);
    }
  }
  #endregion
  #endregion

  #region Output configuration
  /// <summary>
  /// SetOutputConfigCmdParamsBase
  /// </summary>
  public class SetOutputConfigCmdParamsBase : EmulationSetCmdParamMatchBase<EECmdResultBase>
  {
    /// <summary>
    /// Byte 1 is the mode byte written by the subclasses: 0x00/0x01 analog, 0x10/0x11 relay, 0x20
    /// pulse. Only these modes have a measurand at byte 3. For mode 0x12 byte 3 is the error flag,
    /// and the 0xFF payload is only 2 bytes long, so translating either would corrupt the flag or
    /// index past the end.
    /// </summary>
    internal override void ConvertData(IEECmdConverters protConverters)
    {
      if(null != protConverters)
      {
        if(0x00 == CmdData[1] || 0x01 == CmdData[1] || 0x10 == CmdData[1] || 0x11 == CmdData[1] || 0x20 == CmdData[1])
          CmdData[3] = protConverters.MVCodeToEE31MVIndex((MVCode)CmdData[3], false);
      }
    }
    /// <summary>
    /// Uses command 44 with no payload. Each subclass constructor must assign CmdData itself.
    /// </summary>
    protected internal SetOutputConfigCmdParamsBase()
      : base(44, null)
    {

    }
  }
  /// <summary>
  /// SetOutputConfigCmdParams_Analog
  /// </summary>
  public class SetOutputConfigCmdParams_Analog : SetOutputConfigCmdParamsBase
  {
    /// <summary>
    /// Creates new instance of 
    /// SetOutputConfigCmdParams_Analog
    /// </summary>
    public SetOutputConfigCmdParams_Analog(byte outputNr, byte analogMode, byte mvCodeOrIndex, float mvRangeMin, float mvRangeMax, float analogRangeMin, float analogRangeMax, MVVariant? mvVariant = null, bool? errorIndicationEnabled = null, float errorIndication = 0)
      : base()
    {
      // The analog mode value also serves as the mode byte checked by ConvertData.
      if(analogMode != 0x00 && analogMode != 0x01)
        throw new ArgumentOutOfRangeException("analogMode", "Only 0x0 (current mode) or 0x1 (voltage mode) is allowed");

      // The base 20 bytes are 4 header bytes plus four floats. One variant byte is added when a
      // variant or an error flag is given. An enabled error adds 5 more bytes (flag plus float)
      // and a disabled one adds 1. So a variant only gives 21, error disabled gives 22, and error
      // enabled gives 26.
      int length = 20;
      if(mvVariant != null || errorIndicationEnabled != null)
      {
        length += 1;
        if(errorIndicationEnabled != null)
          length += ((bool)errorIndicationEnabled ? 5 : 1);
      }

      CmdData = new byte[length];
      CmdData[0] = outputNr;
      CmdData[1] = analogMode;
      // Byte 2 is always 0 for analog. The relay and pulse builders use this position for the
      // inversion byte.
      CmdData[2] = 0x00;
      CmdData[3] = mvCodeOrIndex;
      ByteConverter.CopyToArray(mvRangeMin, CmdData, 4);
      ByteConverter.CopyToArray(mvRangeMax, CmdData, 8);
      ByteConverter.CopyToArray(analogRangeMin, CmdData, 12);
      ByteConverter.CopyToArray(analogRangeMax, CmdData, 16);
      if(mvVariant != null || errorIndicationEnabled != null)
      {
        // The variant byte is written as 0 when only the error flag was given, which keeps the
        // error flag at its fixed index 21.
        CmdData[20] = (byte)(mvVariant != null ? (int)mvVariant : 0);
        if(errorIndicationEnabled != null)
        {
          CmdData[21] = 0x00;
          if((bool)errorIndicationEnabled)
          {
            CmdData[21] = 0x01;
            // The error indication value fills bytes 22–25, matching the 5 extra bytes counted for
            // the enabled case.
            ByteConverter.CopyToArray(errorIndication, CmdData, 22);
          }
        }
      }
    }
  }
  /// <summary>
  /// SetOutputConfigCmdParams_Relay
  /// </summary>
  public class SetOutputConfigCmdParams_Relay : SetOutputConfigCmdParamsBase
  {
    /// <summary>
    /// Creates new instance of 
    /// SetOutputConfigCmdParams_Relay
    /// </summary>
    public SetOutputConfigCmdParams_Relay(byte outputNr, bool normallyInverted, byte mvCodeOrIndex, float mvRangeMin, float mvRangeMax, float switchPoint1, float hysteresis1, float? switchPoint2, float? hysteresis2, MVVariant? mvVariant = null, bool? errorIndicationEnabled = null, bool activeIfError = false)
      : base()
    {
      // Window mode needs both the second switch point and its hysteresis. Supplying only one of
      // them is rejected.
      if((null != switchPoint2 && null == hysteresis2) || (null == switchPoint2 && null != hysteresis2))
        throw new ArgumentOutOfRangeException("switchPoint2, hysteresis2", "Both values needed in case of window mode");

      bool singleMode = switchPoint2 == null;

      // Window mode adds two floats (8 bytes). The optional tail adds 1 variant byte, then 2 bytes
      // (flag plus activeIfError) when the error is enabled or 1 when it is disabled. For example,
      // window mode with the error enabled gives 28 + 1 + 2 = 31.
      int length = singleMode ? 20 : 28;
      if(mvVariant != null || errorIndicationEnabled != null)
      {
        length += 1;
        if(errorIndicationEnabled != null)
          length += ((bool)errorIndicationEnabled ? 2 : 1);
      }

      CmdData = new byte[length];
      // A running offset is used because the optional window floats shift the position of
      // everything after them.
      int idx = 0;
      CmdData[idx++] = outputNr;
      // 0x10 is single switch-point mode and 0x11 is window mode; 0x02 marks normally inverted and
      // 0x01 normal.
      CmdData[idx++] = singleMode ? (byte)0x10 : (byte)0x11;
      CmdData[idx++] = normallyInverted ? (byte)0x02 : (byte)0x01;
      CmdData[idx++] = mvCodeOrIndex;
      ByteConverter.CopyToArray(mvRangeMin, CmdData, idx);
      idx += 4;
      ByteConverter.CopyToArray(mvRangeMax, CmdData, idx);
      idx += 4;
      ByteConverter.CopyToArray(switchPoint1, CmdData, idx);
      idx += 4;
      ByteConverter.CopyToArray(hysteresis1, CmdData, idx);
      idx += 4;
      if(!singleMode)
      {
        ByteConverter.CopyToArray((float)switchPoint2, CmdData, idx);
        idx += 4;
        ByteConverter.CopyToArray((float)hysteresis2, CmdData, idx);
        idx += 4;
      }
      if(mvVariant != null || errorIndicationEnabled != null)
      {
        CmdData[idx++] = (byte)(mvVariant != null ? (int)mvVariant : 0);
        if(errorIndicationEnabled != null)
        {
          // The 0 is written without advancing idx. In the enabled branch the same position is
          // overwritten with 1, and idx then moves on to the activeIfError byte.
          CmdData[idx] = 0x00;
          if((bool)errorIndicationEnabled)
          {
            CmdData[idx++] = 0x01;
            CmdData[idx++] = (byte)(activeIfError ? 0x01 : 0x00);
          }
        }
      }
    }
    /// <summary>
    /// Creates new instance of 
    /// SetOutputConfigCmdParams_Relay
    /// </summary>
    public SetOutputConfigCmdParams_Relay(byte outputNr, bool normallyInverted, bool errorIndicationEnabled, bool activeIfError = false)
      : base()
    {
      // This mode-only relay variant (mode 0x12) carries no measurand or ranges. Byte 3 is the
      // error flag, and a fifth byte with activeIfError is present only when the error is enabled.
      int length = errorIndicationEnabled ? 5 : 4;
      CmdData = new byte[length];
      CmdData[0] = outputNr;
      CmdData[1] = 0x12;
      CmdData[2] = normallyInverted ? (byte)0x02 : (byte)0x01;
      CmdData[3] = 0x00;
      if(errorIndicationEnabled)
      {
        CmdData[3] = 0x01;
        CmdData[4] = (byte)(activeIfError ? 0x01 : 0x00);
      }
    }
  }
  /// <summary>
  /// SetOutputConfigCmdParams_Pulse
  /// </summary>
  public class SetOutputConfigCmdParams_Pulse : SetOutputConfigCmdParamsBase
  {
    /// <summary>
    /// Creates new instance of 
    /// SetOutputConfigCmdParams_Pulse
    /// </summary>
    public SetOutputConfigCmdParams_Pulse(byte outputNr, bool normallyInverted, byte mvCodeOrIndex, float mvRangeMin, float mvRangeMax, float pulseWidth, float pulseWeight, MVVariant? mvVariant = null, bool? errorIndicationEnabled = null, bool activeIfError = false)
      : base()
    {
      // The length rule matches the single-mode relay: 20 bytes, plus 1 variant byte, plus 2 bytes
      // or 1 for the error tail.
      int length = 20;
      if(mvVariant != null || errorIndicationEnabled != null)
      {
        length += 1;
        if(errorIndicationEnabled != null)
          length += ((bool)errorIndicationEnabled ? 2 : 1);
      }

      CmdData = new byte[length];
      CmdData[0] = outputNr;
      // Mode 0x20 is pulse. Pulse width and weight take the float slots that the relay uses for
      // switch point and hysteresis.
      CmdData[1] = 0x20;
      CmdData[2] = normallyInverted ? (byte)0x02 : (byte)0x01;
      CmdData[3] = mvCodeOrIndex;
      ByteConverter.CopyToArray(mvRangeMin, CmdData, 4);
      ByteConverter.CopyToArray(mvRangeMax, CmdData, 8);
      ByteConverter.CopyToArray(pulseWidth, CmdData, 12);
      ByteConverter.CopyToArray(pulseWeight, CmdData, 16);
      if(mvVariant != null || errorIndicationEnabled != null)
      {
        CmdData[20] = (byte)(mvVariant != null ? (int)mvVariant : 0);
        if(errorIndicationEnabled != null)
        {
          CmdData[21] = 0x00;
          if((bool)errorIndicationEnabled)
          {
            CmdData[21] = 0x01;
            CmdData[22] = (byte)(activeIfError ? 0x01 : 0x00);
          }
        }
      }
    }
  }
  /// <summary>
  /// SetOutputConfigCmdParams_Inactive
  /// </summary>
  public class SetOutputConfigCmdParams_Inactive : SetOutputConfigCmdParamsBase
  {
    /// <summary>
    /// Creates new instance of 
    /// SetOutputConfigCmdParams_Inactive
    /// </summary>
    public SetOutputConfigCmdParams_Inactive(byte outputNr)
    {
      // Only the output number and the 0xFF mode byte are sent. ConvertData skips translation for
      // this mode, so the missing byte 3 is never read.
      CmdData = new byte[] { outputNr, 0xff };
    }
  }
  #endregion

  #region set 'Current' (Adjustment) of output

  /// <summary>
  /// SetOutputCurrentCmdParams
  /// </summary>
  public class SetOutputCurrentCmdParams : EECmdParamBase
  {
    /// <summary>
    /// Creates new instance of 
    /// set output current command
    /// </summary>
    public SetOutputCurrentCmdParams(bool adjusted, byte outputNr, float current_mA)
      : base((byte)(adjusted ? 78 : 66), new byte[] { outputNr })
    {
      if(outputNr < 1)
        throw new ArgumentOutOfRangeException("outputNr", "Value must be >0");

      // This replaces the one-byte payload passed to the base with output number plus a 4-byte
      // current value.
      CmdData = new byte[5];
      CmdData[0] = outputNr;
      ByteConverter.CopyToArray(current_mA, CmdData, 1);
    }
  }
  #endregion

  #region set output I-Gain/I-Offset (Adjustment)
  /// <summary>
  /// SetOutputCurrentOffsetGainCmdParams
  /// </summary>
  public class SetOutputCurrentOffsetGainCmdParams : EECmdParamBase
  {
    /// <summary>
    /// Creates new instance of 
    /// set output offset and gain command
    /// </summary>
    public SetOutputCurrentOffsetGainCmdParams(byte outputNr, float offset, float gain)
      : base(68, new byte[] { outputNr })
    {
      // Unlike the constructors above, 0 is rejected only after the base has received its payload.
      if(outputNr < 1)
        throw new ArgumentOutOfRangeException("outputNr", "Value must be >0");

      // The offset float goes at bytes 1–4 and the gain float at bytes 5–8.
      CmdData = new byte[9];
      CmdData[0] = outputNr;
      ByteConverter.CopyToArray(offset, CmdData, 1);
      ByteConverter.CopyToArray(gain, CmdData, 5);
    }
  }
  #endregion

  #region set 'Voltage' of output

  /// <summary>
  /// SetOutputVoltageCmdParams
  /// </summary>
  public class SetOutputVoltageCmdParams : EECmdParamBase
  {
    /// <summary>
    /// Creates new instance of 
    /// set output voltage command
    /// </summary>
    public SetOutputVoltageCmdParams(bool adjusted, byte outputNr, float voltageV)
      : base((byte)(adjusted ? 77 : 65), new byte[] { outputNr })
    {
      if(outputNr < 1)
        throw new ArgumentOutOfRangeException("outputNr", "Value must be >0");

      // The 5-byte payload is the output number followed by a 4-byte voltage, replacing the
      // one-byte payload passed to the base.
      CmdData = new byte[5];
      CmdData[0] = outputNr;
      ByteConverter.CopyToArray(voltageV, CmdData, 1);
    }
  }
  #endregion

  #endregion


}
