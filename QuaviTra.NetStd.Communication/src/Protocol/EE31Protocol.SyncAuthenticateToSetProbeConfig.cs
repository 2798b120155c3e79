/*
 * Exposes the EE31 device commands as blocking calls on the protocol class, each turning a
 * parameter object into a typed result. Most methods hand a params type and a result type to the
 * class's generic Execute helper. A few create their own command object and wait on its
 * ExecuteAsync task. Commands with no dedicated params class are built inline from EECmdParamBase
 * with a literal code and an optional byte payload. Each call creates its own params or command
 * object; the only caller object changed is the one TunneledEE31Data writes a bus address into.
 */
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

using Microsoft.Extensions.Logging;

namespace QuaviTra.NetStd.Communication.Protocol;

internal partial class EE31Protocol : IEE31Protocol, IEECommProtocol
{
    /// <summary>
    /// Uses a freshly created AuthCmd instead of Execute. Reading .Result blocks the calling thread
    /// until the task completes, and a failure inside the task reaches the caller wrapped in an
    /// AggregateException.
    /// </summary>
    public AuthCmdResult Authenticate(AuthCmdParams cmdParams)
    {
        var cmd = new AuthCmd();
        return cmd.ExecuteAsync(this, cmdParams).Result;
    }

    /// <summary>
    /// Takes no input; a default ClearLogCmdParams is created on every call, so each invocation
    /// sends the same request.
    /// </summary>
    public ClearLogCmdResult ClearLog()
    {
        return Execute<ClearLogCmdParams, ClearLogCmdResult>(new ClearLogCmdParams());
    }

    /// <summary>
    /// The reply is read into EECmdResultBase, so callers see only what that base type carries,
    /// exposed through the IEECommandResult interface.
    /// </summary>
    public IEECommandResult CounterReset(CounterResetCmdParams cmdParams)
    {
        return Execute<CounterResetCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    /// Follows the same direct-command pattern as Authenticate. DiscoveryAck below does the same
    /// but returns only the interface type.
    /// </summary>
    public DiscoveryCmdResult Discovery(DiscoveryCmdParams cmdParams)
    {
        var cmd = new DiscoveryCmd();
        return cmd.ExecuteAsync(this, cmdParams).Result;
    }

    public IEECommandResult DiscoveryAck(DiscoveryAckCmdParams cmdParams)
    {
        var cmd = new DiscoveryAckCmd();
        return cmd.ExecuteAsync(this, cmdParams).Result;
    }

    public EndFWUpdateCmdResult EndFWUpdate()
    {
        return Execute<EndFWUpdateCmdParams, EndFWUpdateCmdResult>(new EndFWUpdateCmdParams());
    }

    /// <summary>
    /// ExecBootloader, SendFWProgressInfo and FactoryReset share CounterReset's base-result
    /// pattern; only the params type differs between them.
    /// </summary>
    public IEECommandResult ExecBootloader(ExecBootloaderCmdParams cmdParams)
    {
        return Execute<ExecBootloaderCmdParams, EECmdResultBase>(cmdParams);
    }

    public IEECommandResult SendFWProgressInfo(SendFWProgressInfoCmdParams cmdParams)
    {
        return Execute<SendFWProgressInfoCmdParams, EECmdResultBase>(cmdParams);
    }

    public IEECommandResult FactoryReset(FactoryResetCmdParams cmdParams)
    {
        return Execute<FactoryResetCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    /// The getters with no argument build a default params object per call, as ClearLog does, so
    /// callers cannot vary the request.
    /// </summary>
    public GetAirPressureCmdResult GetAirPressure()
    {
        return Execute<GetAirPressureCmdParams, GetAirPressureCmdResult>(new GetAirPressureCmdParams());
    }

    public GetCalibrationDateCmdResult GetCalibrationDate(GetCalibrationDateCmdParams cmdParams)
    {
        return Execute<GetCalibrationDateCmdParams, GetCalibrationDateCmdResult>(cmdParams);
    }

    public GetCalibrationOffsetGainCmdResult GetCalibrationOffsetGain(GetCalibrationOffsetGainCmdParams cmdParams)
    {
        return Execute<GetCalibrationOffsetGainCmdParams, GetCalibrationOffsetGainCmdResult>(cmdParams);
    }

    public GetConstantValueCmdResult GetConstantValue(GetConstantValueCmdParams cmdParams)
    {
        return Execute<GetConstantValueCmdParams, GetConstantValueCmdResult>(cmdParams);
    }

    /// <summary>
    /// The params type and the result type are paired by the generic arguments. Passing a params
    /// object of a different command would not compile here, since each wrapper fixes both types.
    /// </summary>
    public GetDataCmdResult GetData(GetDataCmdParams cmdParams)
    {
        return Execute<GetDataCmdParams, GetDataCmdResult>(cmdParams);
    }

    public GetArcParameterCmdResult GetArcConfig(GetArcParameterCmdParams cmdParams)
    {
        return Execute<GetArcParameterCmdParams, GetArcParameterCmdResult>(cmdParams);
    }

    public GetDataPointConfigCmdResult GetDataPointConfig(GetDataPointConfigCmdParams cmdParams)
    {
        return this.Execute<GetDataPointConfigCmdParams, GetDataPointConfigCmdResult>(cmdParams);
    }

    public GetDateFormatCmdResult GetDateFormat()
    {
        return this.Execute<GetDateFormatCmdParams, GetDateFormatCmdResult>(new GetDateFormatCmdParams());
    }

    /// <summary>
    /// Built inline instead of through a params class. A null portNr gives a null payload;
    /// otherwise the payload is one byte holding the port, so portNr 3 sends the single byte 3. The
    /// remaining constructor arguments are passed through unchanged.
    /// </summary>
    public GetDefaultBusProtCmdResult GetDefaultBusProtocol(byte? portNr = null)
    {
        return this.Execute<EECmdParamBase, GetDefaultBusProtCmdResult>(new EECmdParamBase(0xe6, 1, Constants.BlockingTimes.BlockingTime750ms, (portNr != null) ? [ (byte)portNr ] : null));
    }

    public GetErrorCmdResult GetDeviceErrorList(GetErrorCmdParams cmdParams)
    {
        return this.Execute<GetErrorCmdParams, GetErrorCmdResult >(cmdParams);
    }

    public GetDisplayDetailsCmdResult GetDisplayDetails()
    {
        return this.Execute<GetDisplayDetailsCmdParams, GetDisplayDetailsCmdResult>(new GetDisplayDetailsCmdParams());
    }

    public GetDisplayModeCmdResult GetDisplayMode()
    {
        return this.Execute<GetDisplayModeCmdParams, GetDisplayModeCmdResult >(new GetDisplayModeCmdParams());
    }

    public GetDisplayConfigCmdResult GetDisplayWindowConfig()
    {
        return this.Execute<GetDisplayConfigCmdParams, GetDisplayConfigCmdResult>(new GetDisplayConfigCmdParams());
    }

    public GetDisplaySlotConfigCmdResult GetDisplayWindowSlotConfig(GetDisplaySlotConfigCmdParams cmdParams)
    {
        return this.Execute<GetDisplaySlotConfigCmdParams, GetDisplaySlotConfigCmdResult>(cmdParams);
    }

    /// <summary>
    /// Uses the same inline pattern with the two-argument EECmdParamBase constructor. A non-null
    /// variant is sent as its enum value cast to a single byte; null sends no payload.
    /// </summary>
    public GetEnabledMeasValuesCmdResult GetEnabledMeasValues(MVVariant? variant)
    {
        return this.Execute<EECmdParamBase, GetEnabledMeasValuesCmdResult>(new EECmdParamBase(0x33, (variant != null) ? [(byte)variant] : null));
    }

    public GetEthernetAdapterConfCmdResult GetEthernetAdapterConf(GetEthernetAdapterConfCmdParams cmdParams)
    {
        return this.Execute<GetEthernetAdapterConfCmdParams, GetEthernetAdapterConfCmdResult>(cmdParams);
    }

    public GetEthernetIPv4ConfCmdResult GetEthernetIPv4Conf(GetEthernetIPv4ConfCmdParams cmdParams)
    {
        return this.Execute<GetEthernetIPv4ConfCmdParams, GetEthernetIPv4ConfCmdResult>(cmdParams);
    }

    public GetEthernetStateCmdResult GetEthernetState(GetEthernetStateCmdParams cmdParams)
    {
        return this.Execute<GetEthernetStateCmdParams, GetEthernetStateCmdResult>(cmdParams);
    }

    public GetFirmwareRevCmdResult GetFWVersion(GetFirmwareRevCmdParams cmdParams)
    {
        return this.Execute<GetFirmwareRevCmdParams, GetFirmwareRevCmdResult >(cmdParams);
    }

    public GetHardwareConfCmdResult GetHardwareConf()
    {
        return this.Execute<GetHardwareConfCmdParams, GetHardwareConfCmdResult >(new GetHardwareConfCmdParams());
    }

    public GetSensorOffsetGainCmdResult GetSensorOffsetGain(GetSensorOffsetGainCmdParams cmdParams)
    {
        return this.Execute<GetSensorOffsetGainCmdParams, GetSensorOffsetGainCmdResult>(cmdParams);
    }

    public GetHumiditySensorPropertiesCmdResult GetHumiditySensorProperties()
    {
        return this.Execute<GetHumiditySensorPropertiesCmdParams, GetHumiditySensorPropertiesCmdResult>(new GetHumiditySensorPropertiesCmdParams());
    }

    public GetHWCodeCmdResult GetHWCode()
    {
        return this.Execute<GetHWCodeCmdParams, GetHWCodeCmdResult>(new GetHWCodeCmdParams());
    }

    public GetLogConfigCmdResult GetLogConfig()
    {
        return this.Execute<GetLogConfigCmdParams, GetLogConfigCmdResult>(new GetLogConfigCmdParams());
    }

    public GetLogStatsCmdResult GetLogStats()
    {
        return this.Execute<GetLogStatsCmdParams, GetLogStatsCmdResult>(new GetLogStatsCmdParams());
    }

    /// <summary>
    /// Forwards caller-supplied params directly, so any field validation has to happen in the
    /// params type or in Execute.
    /// </summary>
    public GetMeasValueVariantCmdResult GetMeasurementValueVariant(GetMeasValueVariantCmdParams cmdParams)
    {
        return this.Execute<GetMeasValueVariantCmdParams, GetMeasValueVariantCmdResult>(cmdParams);
    }

    public GetModeConfCmdResult GetModeConf(GetModeConfCmdParams cmdParams)
    {
        return this.Execute<GetModeConfCmdParams, GetModeConfCmdResult>(cmdParams);
    }

    public GetOut1Out2MVAndRangeCmdResult GetOut1Out2MVAndRange(GetOut1Out2MVAndRangeCmdParams cmdParams)
    {
        return this.Execute<GetOut1Out2MVAndRangeCmdParams, GetOut1Out2MVAndRangeCmdResult>(cmdParams);
    }

    public GetOut1Out2RangeCmdResult GetOut1Out2Range()
    {
        return this.Execute<GetOut1Out2RangeCmdParams, GetOut1Out2RangeCmdResult>(new GetOut1Out2RangeCmdParams());
    }

    public GetOutputConfigCmdResult GetOutputConfig(GetOutputConfigCmdParams cmdParams)
    {
        return this.Execute<GetOutputConfigCmdParams, GetOutputConfigCmdResult>(cmdParams);
    }

    public GetOutputRangeCmdResult GetOutputRange(GetOutputRangeCmdParams cmdParams)
    {
        return this.Execute<GetOutputRangeCmdParams, GetOutputRangeCmdResult>(cmdParams);
    }

    /// <summary>
    /// The decimal 227 is 0xE3 in hex, next to the 0xE2 sent by SetCommunicationParams. The payload
    /// rule matches GetDefaultBusProtocol: one port byte when portNr is given, null when it is not.
    /// </summary>
    public GetCommunicationParamsCmdResult GetCommunicationParams(byte? portNr = null)
    {
        return this.Execute<EECmdParamBase, GetCommunicationParamsCmdResult>(new EECmdParamBase(227, 2, portNr != null ? [(byte)portNr] : null));
    }

    public GetProbeConfigCmdResult GetProbeConfig(GetProbeConfigCmdParams cmdParams)
    {
        return this.Execute<GetProbeConfigCmdParams, GetProbeConfigCmdResult>(cmdParams);
    }

    public GetRTCCmdResult GetRTC()
    {
        return this.Execute<GetRTCCmdParams, GetRTCCmdResult>(new GetRTCCmdParams());
    }

    /// <summary>
    /// Goes through its own GetSerialCmd and blocks on it, like Authenticate and Discovery.
    /// </summary>
    public GetSerialCmdResult GetSerial(GetSerialCmdParams cmdParams)
    {
        var cmd = new GetSerialCmd();
        return cmd.ExecuteAsync(this, cmdParams).Result;
    }

    public GetStatusBarVisCmdResult GetStatusBarVis()
    {
        return this.Execute<GetStatusBarVisCmdParams, GetStatusBarVisCmdResult>(new GetStatusBarVisCmdParams());
    }

    public GetSupportedParamsCmdResult GetSupportedParams(GetSupportedParamsCmdParams cmdParams)
    {
        return this.Execute<GetSupportedParamsCmdParams, GetSupportedParamsCmdResult>(cmdParams);
    }

    public GetTemperatureSensorPropertiesCmdResult GetTemperatureSensorProperties(GetTemperatureSensorPropertiesCmdParams cmdParams)
    {
        return this.Execute<GetTemperatureSensorPropertiesCmdParams, GetTemperatureSensorPropertiesCmdResult>(cmdParams);
    }

    public GetSensorResistanceOffsetCmdResult GetSensorResistanceOffset()
    {
        return this.Execute<GetSensorResistanceOffsetCmdParams, GetSensorResistanceOffsetCmdResult>(new GetSensorResistanceOffsetCmdParams());
    }

    public GetTimeFormatCmdResult GetTimeFormat()
    {
        return this.Execute<GetTimeFormatCmdParams, GetTimeFormatCmdResult>(new GetTimeFormatCmdParams());
    }

    /// <summary>
    /// Forwards a caller-built TunnelCmdParams as is. TunneledEE31Data below builds the inner frame
    /// itself.
    /// </summary>
    public TunnelCmdResult TunneledData(TunnelCmdParams cmdParams)
    {
        var cmd = new TunnelCmd();
        return cmd.ExecuteAsync(this, cmdParams).Result;

    }

    /// <summary>
    /// Sends an EE31 command to a device behind submodule subModuleNr. The inner frame is produced
    /// from cmdParams and carried by a TunnelCmd, and the tunnel reply is then decoded into
    /// TEE31CmdResult. That type must derive from EECmdResultBase and have a parameterless
    /// constructor.
    /// </summary>
    public TEE31CmdResult TunneledEE31Data<TEE31CmdResult>(byte subModuleNr, byte busAddr, IEECommandParameter cmdParams) where TEE31CmdResult : EECmdResultBase, new()
    {
        // Must come before GetCmdFrame so the frame is built after the address is set. The
        // caller's params object keeps the new CmdBusAddr after the call returns.
        cmdParams.CmdBusAddr = busAddr;
        var cmd = new TunnelCmd();
        // Blocks on the tunnel command like the other direct command calls. The inner frame bytes
        // become the tunnel payload.
        var cmdResult =  cmd.ExecuteAsync(this, new TunnelCmdParams(subModuleNr, cmdParams.GetCmdFrame(), 500)).Result;

        // The decoder receives the original inner params and this protocol instance together with
        // the tunnel result.
        return cmdResult.GetEE31Payload<TEE31CmdResult>(cmdParams, this);
    }

    public GetUnitCmdResult GetUnit()
    {
        return this.Execute<GetUnitCmdParams, GetUnitCmdResult>(new GetUnitCmdParams());
    }

    public GetUserTextCmdResult GetUserText()
    {
        return this.Execute<GetUserTextCmdParams, GetUserTextCmdResult>(new GetUserTextCmdParams());
    }

    public GetWirelessMACCmdResult GetWirelessMACAddr()
    {
        return this.Execute<GetWirelessMACCmdParams, GetWirelessMACCmdResult>(new GetWirelessMACCmdParams());
    }

    public GetWirelessMaxIdleTimeCmdResult GetWirelessMaxIdleTime()
    {
        return Execute<GetWirelessMaxIdleTimeCmdParams, GetWirelessMaxIdleTimeCmdResult>(new GetWirelessMaxIdleTimeCmdParams());
    }

    public IEECommandResult QuitDeviceError(QuitErrorCmdParams cmdParams)
    {
        return this.Execute<QuitErrorCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    /// Built inline with only a code and no payload; the reply is read into the base result.
    /// </summary>
    public IEECommandResult LastCommandDone()
    {
        return this.Execute<EECmdParamBase, EECmdResultBase>(new EECmdParamBase(0x74));
    }

    /// <summary>
    /// Goes through Execute with caller params. ReadLogData below uses a dedicated ReadLogDataCmd
    /// instead, and both return ReadLogDataCmdResult.
    /// </summary>
    public ReadLogDataCmdResult ReadLogDataInit(ReadLogDataCmdParams cmdParams)
    {
        return this.Execute<ReadLogDataCmdParams, ReadLogDataCmdResult>(cmdParams);
    }

    /// <summary>
    /// A new ReadLogDataCmd is created on each call, with ContinueReading copied from the argument
    /// (default true). The request is a fixed inline EECmdParamBase with no payload, so that flag
    /// is the only thing that varies between calls.
    /// </summary>
    public ReadLogDataCmdResult ReadLogData(bool continueReading = true)
    {
        var cmd = new ReadLogDataCmd() { ContinueReading = continueReading };
        return cmd.ExecuteAsync(this, new EECmdParamBase(0x25)).Result;
    }

    public IEECommandResult SetAirPressure(SetAirPressureCmdParams cmdParams)
    {
        return this.Execute<SetAirPressureCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    /// Setters return only the base result, so a caller checks success through IEECommandResult
    /// rather than a command-specific type.
    /// </summary>
    public IEECommandResult SetBusAddress(SetBusAddressCmdParams cmdParams)
    {
        return this.Execute<SetBusAddressCmdParams, EECmdResultBase>(cmdParams);
    }

    public IEECommandResult SetCalibrationDate(SetCalibrationDateCmdParams cmdParams)
    {
        return this.Execute<SetCalibrationDateCmdParams, EECmdResultBase>(cmdParams);
    }

    public IEECommandResult SetCalibrationOffsetGain(SetCalibrationOffsetGainCmdParams cmdParams)
    {
        return this.Execute<SetCalibrationOffsetGainCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    /// Accepts the base params type, so any object derived from SetConstantValueCmdParamsBase can
    /// be passed. SetOutputConfig does the same with its own base type.
    /// </summary>
    public IEECommandResult SetConstantValue(SetConstantValueCmdParamsBase cmdParams)
    {
        return this.Execute<SetConstantValueCmdParamsBase, EECmdResultBase>(cmdParams);
    }

    public IEECommandResult SetArcConfig(SetArcParameterCmdParams cmdParams)
    {
        return this.Execute<SetArcParameterCmdParams, EECmdResultBase>(cmdParams);
    }

    public IEECommandResult SetDataPointConfig(SetDataPointConfigCmdParams cmdParams)
    {
        return this.Execute<SetDataPointConfigCmdParams, EECmdResultBase>(cmdParams);
    }

    public IEECommandResult SetDateFormat(SetDateFormatCmdParams cmdParams)
    {
        return this.Execute<SetDateFormatCmdParams, EECmdResultBase>(cmdParams);

    }

    /// <summary>
    /// Unlike most setters, returns a typed SetDisplayDetailsCmdResult instead of the base
    /// interface; SetLogConfig does the same.
    /// </summary>
    public SetDisplayDetailsCmdResult SetDisplayDetails(SetDisplayDetailsCmdParams cmdParams)
    {
        return Execute<SetDisplayDetailsCmdParams, SetDisplayDetailsCmdResult>(cmdParams);
    }

    /// <summary>
    /// The expression-bodied setters below follow the same base-result Execute pattern as the
    /// block-bodied ones.
    /// </summary>
    public IEECommandResult SetDisplayMode(SetDisplayModeCmdParams cmdParams)
        => this.Execute<SetDisplayModeCmdParams, EECmdResultBase>(cmdParams);

    public IEECommandResult SetDisplayWindowConfig(SetDisplayConfigCmdParams cmdParams)
        => Execute<SetDisplayConfigCmdParams, EECmdResultBase>(cmdParams);

    public IEECommandResult SetDisplayWindowSlotConfig(SetDisplaySlotConfigCmdParams cmdParams)
        => Execute<SetDisplaySlotConfigCmdParams, EECmdResultBase>(cmdParams);

    public IEECommandResult SetEthernetAdapterConf(SetEthernetAdapterConfCmdParams cmdParams)
        => this.Execute<SetEthernetAdapterConfCmdParams, EECmdResultBase>(cmdParams);

    public IEECommandResult SetEthernetIPv4Conf(SetEthernetIPv4ConfCmdParams cmdParams)
        => this.Execute<SetEthernetIPv4ConfCmdParams, EECmdResultBase>(cmdParams);

    public IEECommandResult SetEthernetState(SetEthernetStateCmdParams cmdParams)
        => this.Execute<SetEthernetStateCmdParams, EECmdResultBase>(cmdParams);

    public IEECommandResult SetSensorOffsetGain(SetSensorOffsetGainCmdParams cmdParams)
        => this.Execute<SetSensorOffsetGainCmdParams, EECmdResultBase>(cmdParams);

    public IEECommandResult SetHumiditySensorProperties(SetHumiditySensorPropertiesCmdParams cmdParams)
    {
        return this.Execute<SetHumiditySensorPropertiesCmdParams, EECmdResultBase>(cmdParams);
    }

    public SetLogConfigCmdResult SetLogConfig(SetLogConfigCmdParams cmdParams)
        => this.Execute<SetLogConfigCmdParams, SetLogConfigCmdResult>(cmdParams);

    public IEECommandResult SetModeConf(SetModeConfCmdParams cmdParams)
        => this.Execute<SetModeConfCmdParams, EECmdResultBase>(cmdParams);

    /// <summary>
    /// SetOut1Out2MVAndRange and SetOut1Out2Range are separate commands with their own params
    /// types; neither calls the other.
    /// </summary>
    public IEECommandResult SetOut1Out2MVAndRange(SetOut1Out2MVAndRangeCmdParams cmdParams)
    {
        return this.Execute<SetOut1Out2MVAndRangeCmdParams, EECmdResultBase>(cmdParams);
    }

    public IEECommandResult SetOut1Out2Range(SetOut1Out2RangeCmdParams cmdParams)
    {
        return this.Execute<SetOut1Out2RangeCmdParams, EECmdResultBase>(cmdParams);
    }

    public IEECommandResult SetOutputConfig(SetOutputConfigCmdParamsBase cmdParams)
    {
        return this.Execute<SetOutputConfigCmdParamsBase, EECmdResultBase>(cmdParams);
    }

    public IEECommandResult SetOutputRange(SetOutputRangeCmdParams cmdParams)
    {
        return this.Execute<SetOutputRangeCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    /// Packs the four serial-line settings into the first payload byte by OR-ing their enum values.
    /// This relies on each enum's values using bits the others leave clear, or the settings would
    /// merge.
    /// </summary>
    public SetCommunicationParamsCmdResult SetCommunicationParams(ComParamBits_Baudrate baudRate, ComParamBits_Data dataBits, ComParamBits_Parity parity, ComParamBits_Stop stopBits, byte? portNr = null, ComParamMode? mode = null)
    {
        var bytes = new List<byte>() { (byte)((byte)baudRate | (byte)dataBits | (byte)parity | (byte)stopBits) };
        // Payload length depends on the optional arguments. Port and mode give three bytes
        // (settings, port, mode), and port alone gives two (settings, port). With no port, any
        // mode is ignored and only the settings byte is sent.
        if (portNr.HasValue && mode.HasValue)
        {
            bytes.Add(portNr.Value);
            bytes.Add((byte)mode.Value);
        }
        else if (portNr.HasValue)
        {
            bytes.Add(portNr.Value);
        }

        // Uses the same three-argument constructor shape as GetCommunicationParams, but with code
        // 0xE2 and a non-null array in every case.
        return this.Execute<EECmdParamBase, SetCommunicationParamsCmdResult>(new EECmdParamBase(0xe2, 2, bytes.ToArray()));
    }

    /// <summary>
    /// Closes the set with the same base-result Execute pattern as the other setters.
    /// </summary>
    public IEECommandResult SetProbeConfig(SetProbeConfigCmdParams cmdParams)
    {
        return this.Execute<SetProbeConfigCmdParams, EECmdResultBase>(cmdParams);
    }
}
