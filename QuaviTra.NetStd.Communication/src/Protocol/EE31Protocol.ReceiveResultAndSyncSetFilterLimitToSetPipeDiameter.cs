/*
 * Maps EE31 command replies to result codes and exposes typed device commands that all run through
 * a generic executor. ReceiveResult.FromResponse turns a reply into a code, command byte and data
 * triple. It also records failed commands in a caller-supplied dictionary keyed by command byte.
 * The public members build a parameter object and hand it to Execute or ExecuteAsync. The
 * synchronous wrappers block on the task result, while SetDigitalOutAsync and
 * GetEnabledMeasValuesAsync assemble their payload bytes inline.
 */
namespace QuaviTra.NetStd.Communication.Protocol
{
  using QuaviTra.DataTypeConverter;
  using QuaviTra.Measurement;
  using QuaviTra.NetStd.Communication.Logging;
  using QuaviTra.NetStd.Communication.Protocol.Commands;
  using QuaviTra.NetStd.Communication.TransmissionLayer;
  using Microsoft.Extensions.Logging;
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;

  internal partial class EE31Protocol : IEE31Protocol, IEECommProtocol
  {
    #region "ReceiveResult"

    /// <summary>
    /// Outcome of one command exchange: a result code, the command byte it belongs to and the raw
    /// response bytes.
    /// </summary>
    internal class ReceiveResult
    {
      #region "Properties"

      /// <summary>
      /// Each access builds a new instance, so a caller may set Cmd or Data on it without affecting
      /// anyone else who reads Failed.
      /// </summary>
      public static ReceiveResult Failed
      {
        get
        {
          return new ReceiveResult
          {
            Code = EECmdResultCode.Failed
          };
        }
      }

      /// <summary>
      /// Like Failed, a fresh instance per access; FromResponse itself never produces Timeout.
      /// </summary>
      public static ReceiveResult Timeout
      {
        get
        {
          return new ReceiveResult
          {
            Code = EECmdResultCode.Timeout
          };
        }
      }

      public EECmdResultCode Code { get; set; }
      public byte Cmd { get; set; }
      public byte[] Data { get; set; }

      #endregion "Properties"

      #region "Functions"

      /// <summary>
      /// Branches are tested in order: ACK first, then a NAK whose first response byte matches one
      /// of the listed codes, then any other NAK with data, then everything else. UnknownCmd and
      /// the generic failures are also stored in failedCmds under cmd, replacing an earlier entry
      /// for the same byte. Busy, InvalidParameter and NoSubModule are returned without being
      /// stored.
      /// </summary>
      public static ReceiveResult FromResponse(EE31CmdResponseData cmdData, byte cmd, Dictionary<byte, ReceiveResult> failedCmds)
      {
        // A missing reply gives a fresh Failed result with Cmd 0 and no Data, and nothing is added
        // to failedCmds.
        if (cmdData == null)
        {
          return ReceiveResult.Failed;
        }

        EECmdResultCode code;
        if (cmdData.Result == EE31Result.ACK)
        {
          code = EECmdResultCode.Success;
        }
        else if (cmdData.Result == EE31Result.NAK && cmdData.Response.Length > 0 && cmdData.Response[0] == 0xF9)
        {
          // Example: a NAK whose Response starts with 0xF9 ends here as Busy and is not recorded
          // in failedCmds.
          code = EECmdResultCode.Busy;
        }
        else if (cmdData.Result == EE31Result.NAK && cmdData.Response.Length > 0 && cmdData.Response[0] == 0xFC)
        {
          code = EECmdResultCode.InvalidParameter;
        }
        else if (cmdData.Result == EE31Result.NAK && cmdData.Response.Length > 0 && cmdData.Response[0] == 0xEB)
        {
          code = EECmdResultCode.NoSubModule;
        }
        else if (cmdData.Result == EE31Result.NAK && cmdData.Response.Length > 0 && cmdData.Response[0] == 0xFE)
        {
          code = EECmdResultCode.UnknownCmd;
          failedCmds[cmd] = new ReceiveResult
          {
            Code = code,
            Data = cmdData.Response,
            Cmd = cmd
          };
          Logger.LogWarning("Unknown command: 0x{cmd:X2}", cmd);
        }
        else if (cmdData.Result == EE31Result.NAK && cmdData.Response.Length > 0)
        {
          // Reached for a NAK with a non-empty response whose first byte matches none of the codes
          // above; that byte is logged as the error code.
          code = EECmdResultCode.Failed;
          failedCmds[cmd] = new ReceiveResult
          {
            Code = code,
            Data = cmdData.Response,
            Cmd = cmd
          };
          Logger.LogWarning("Command 0x{cmd:X2} returned NAK with error code: 0x{code:X2}", cmd, cmdData.Response[0]);
        }
        else
        {
          // Covers a NAK with an empty response and any result other than ACK or NAK.
          code = EECmdResultCode.Failed;
          failedCmds[cmd] = new ReceiveResult
          {
            Code = code,
            Data = cmdData.Response,
            Cmd = cmd
          };
          Logger.LogWarning("Command 0x{cmd:X2} failed with result 0x{result:X2}", cmd, cmdData.Result);
        }

        // The returned object is separate from the one put into failedCmds, though both refer to
        // the same Response array.
        return new ReceiveResult
        {
          Code = code,
          Data = cmdData.Response,
          Cmd = cmd
        };
      }

      #endregion "Functions"
    }

    #endregion "ReceiveResult"

    #region "Variables"

    /// <summary>
    /// Static, so it is shared by every instance of this partial class and also used by the nested
    /// ReceiveResult.
    /// </summary>
    private static readonly ILogger Logger = LogManager.GetLogger("EE31Protocol");

    #endregion "Variables"

    #region "IEE31Protocol"

    public IEECommandResult SetFilterLimit(SetFilterLimitCmdParams cmdParams)
    {
      return Execute<SetFilterLimitCmdParams, EECmdResultBase>(cmdParams);
    }

    public GetKFactorCmdResult GetKFactor()
    {
      return Execute<GetKFactorCmdParams, GetKFactorCmdResult>(new GetKFactorCmdParams());
    }

    public IEECommandResult SetKFactor(SetKFactorCmdParams cmdParams)
    {
      return Execute<SetKFactorCmdParams, EECmdResultBase>(cmdParams);
    }

    public GetMediumDensityCmdResult GetMediumDensity()
    {
      return Execute<GetMediumDensityCmdParams, GetMediumDensityCmdResult>(new GetMediumDensityCmdParams());
    }

    public IEECommandResult SetMediumDensity(SetMediumDensityCmdParams cmdParams)
    {
      return Execute<SetMediumDensityCmdParams, EECmdResultBase>(cmdParams);
    }

    public GetCustomModbusMapCmdResult GetCustomModbusMap(int index)
    {
      // Convert.ToByte throws OverflowException for an index outside 0 to 255 before any command
      // is sent.
      return Execute<GetCustomModbusMapCmdParams, GetCustomModbusMapCmdResult>(new GetCustomModbusMapCmdParams(Convert.ToByte(index)));
    }

    public IEECommandResult SetCustomModbusMap(SetCustomModbusMapCmdParams cmdParams)
    {
      return Execute<SetCustomModbusMapCmdParams, EECmdResultBase>(cmdParams);
    }

    public GetRangeBarStateCmdResult GetRangeBarState()
    {
      return Execute<GetRangeBarStateCmdParams, GetRangeBarStateCmdResult>(new GetRangeBarStateCmdParams());
    }

    public IEECommandResult SetRangeBarState(SetRangeBarStateCmdParams cmdParams)
    {
      return Execute<SetRangeBarStateCmdParams, EECmdResultBase>(cmdParams);
    }

    public GetRangeBarLimitsCmdResult GetRangeBarLimits(int index)
    {
      return Execute<GetRangeBarLimitsCmdParams, GetRangeBarLimitsCmdResult>(new GetRangeBarLimitsCmdParams(index));
    }

    public IEECommandResult SetRangeBarLimits(SetRangeBarLimitsCmdParams cmdParams)
    {
      return Execute<SetRangeBarLimitsCmdParams, EECmdResultBase>(cmdParams);
    }

    public async Task<GetEnabledMeasValuesCmdResult> GetEnabledMeasValuesAsync(MVVariant? variant)
    {
      // Without a variant, command 0x33 goes out with a null payload; with one, the payload is the
      // single variant byte.
      return await ExecuteAsync<EECmdParamBase, GetEnabledMeasValuesCmdResult>(
        new EECmdParamBase(0x33, (variant == null) ? null : new[] { (byte)variant.Value }));
    }

    public GetJumperCmdResult GetJumper()
    {
      return Execute<GetJumperCmdParams, GetJumperCmdResult>(new GetJumperCmdParams());
    }

    /// <summary>
    ///   Set device output (binary)
    /// </summary>
    /// <returns>EECmdResultBase</returns>
    public async Task<IEECommandResult> SetDigitalOutAsync(int output, int measurandIndex, float switchOffValue, float hysteresis, MVVariant? variant)
    {
      // Payload order is output byte, measurand index byte, switch-off value, hysteresis and
      // optionally the variant byte, with the two floats encoded by ByteConverter. Output and
      // measurand index must lie in 0 to 255, or Convert.ToByte throws OverflowException.
      var payloadData = new List<byte> { Convert.ToByte(output), Convert.ToByte(measurandIndex) };
      ByteConverter.AppendToList(switchOffValue, payloadData);
      ByteConverter.AppendToList(hysteresis, payloadData);
      if (variant != null)
      {
        payloadData.Add((byte)variant.Value);
      }
      return await ExecuteAsync<EECmdParamBase, EECmdResultBase>(
        new EECmdParamBase(
          0xCA,
          payloadData.ToArray()));
    }

    public EECmdResultBase ReadParameters(int[] indexes)
    {
      // Blocks the calling thread until the asynchronous read finishes, so a failure surfaces as
      // an AggregateException from Result. The synchronous wrappers below work the same way.
      return ReadParametersAsync(indexes).Result;
    }

    public EECmdResultBase BulkReadParameters()
    {
      return BulkReadParametersAsync().Result;
    }

    public EECmdResultBase WriteParameter(int index, byte[] data)
    {
      return WriteParameterAsync(index, data).Result;
    }

    public GetMemoryDumpCmdResult GetMemoryDump(uint memoryOffset, int nrOfBytes)
    {
      return GetMemoryDumpAsync(memoryOffset, nrOfBytes).Result;
    }

    /// <summary>
    /// The diameter is taken in millimetres and passed unchanged to SetPipeDiameterCmdParams.
    /// </summary>
    public IEECommandResult SetPipeDiameter(float pipeDiameterMm)
    {
      return this.Execute<SetPipeDiameterCmdParams, EECmdResultBase>(
        new SetPipeDiameterCmdParams(pipeDiameterMm));
    }

    #endregion "IEE31Protocol"

    #region "Functions"

    /// <summary>
    /// Runs one command synchronously: a new EECmdBase per call executes cmdParams against this
    /// protocol while the caller waits on its task.
    /// </summary>
    private TResultClass Execute<TParamClass, TResultClass>(TParamClass cmdParams)
      where TParamClass : EECmdParamBase
      where TResultClass : EECmdResultBase, new()
    {
      var cmd = new EECmdBase<TParamClass, TResultClass>();
      return cmd.ExecuteAsync(this, cmdParams).Result;
    }

    #endregion "Functions"
  }
}
