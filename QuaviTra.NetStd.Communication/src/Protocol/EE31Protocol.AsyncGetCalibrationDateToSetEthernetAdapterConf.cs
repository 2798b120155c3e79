/*
 * Part of the EE31Protocol partial class, exposing one awaitable method per device command. Most
 * methods either take the caller's parameter object or create a fresh default one, then await the
 * class's generic ExecuteAsync, whose type arguments fix the parameter and result types. A few
 * commands (GetData, GetSerial, Tunnel, ReadLogData) instead create a dedicated command object and
 * hand it this protocol instance, so that object runs the exchange. Two getters build an
 * EECmdParamBase inline from fixed numbers and an optional port byte. TunneledEE31DataAsync wraps
 * another command's frame inside a tunnel command and converts the reply back into the requested
 * result type.
 */
using System;
using System.Threading.Tasks;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.Protocol
{
    internal partial class EE31Protocol : IEE31Protocol, IEECommProtocol
    {
        /// <summary>
        /// Pass-through methods like this one forward the caller's parameter object unchanged. The
        /// second type argument decides which result type the awaited task yields, so a mismatch
        /// with the command surfaces only at run time inside ExecuteAsync.
        /// </summary>
        public async Task<GetCalibrationDateCmdResult> GetCalibrationDateAsync(
            GetCalibrationDateCmdParams cmdParams) =>
            await ExecuteAsync<GetCalibrationDateCmdParams, GetCalibrationDateCmdResult>(cmdParams);

        public async Task<GetCalibrationOffsetGainCmdResult> GetCalibrationOffsetGainAsync(
            GetCalibrationOffsetGainCmdParams cmdParams) =>
            await ExecuteAsync<GetCalibrationOffsetGainCmdParams, GetCalibrationOffsetGainCmdResult>(cmdParams);

        public async Task<GetConstantValueCmdResult> GetConstantValueAsync(GetConstantValueCmdParams cmdParams) =>
            await ExecuteAsync<GetConstantValueCmdParams, GetConstantValueCmdResult>(cmdParams);

        /// <summary>
        /// GetData bypasses the generic ExecuteAsync and uses GetDataCmd, passing this protocol so
        /// the command can talk through it. A new command object is created per call, so no command
        /// state is carried from one call to the next.
        /// </summary>
        public async Task<GetDataCmdResult> GetDataAsync(GetDataCmdParams cmdParams)
        {
            var cmd = new GetDataCmd();

            return await cmd.ExecuteAsync(this, cmdParams);
        }

        public async Task<GetDataPointConfigCmdResult> GetDataPointConfigAsync(GetDataPointConfigCmdParams cmdParams) =>
            await ExecuteAsync<GetDataPointConfigCmdParams, GetDataPointConfigCmdResult>(cmdParams);

        /// <summary>
        /// Parameterless getters such as this one create a new default params object on every call;
        /// callers cannot influence the request.
        /// </summary>
        public async Task<GetDateFormatCmdResult> GetDateFormatAsync() =>
            await ExecuteAsync<GetDateFormatCmdParams, GetDateFormatCmdResult>(new GetDateFormatCmdParams());

        /// <summary>
        /// Parameters are built inline: 230 and 1 are passed as the first two constructor arguments
        /// as they stand, with a 750 ms blocking time. The optional port becomes a one-byte array,
        /// e.g. portNr 3 gives new[] { 3 }. When portNr is null, null is passed instead of an empty
        /// array.
        /// </summary>
        public async Task<GetDefaultBusProtCmdResult> GetDefaultBusProtocolAsync(byte? portNr = null) =>
            await ExecuteAsync<EECmdParamBase, GetDefaultBusProtCmdResult>(new EECmdParamBase(230, 1, Constants.BlockingTimes.BlockingTime750ms, portNr.HasValue ? new[] { portNr.Value } : null));

        public async Task<GetErrorCmdResult> GetDeviceErrorListAsync(GetErrorCmdParams cmdParams) =>
            await ExecuteAsync<GetErrorCmdParams, GetErrorCmdResult>(cmdParams);

        public async Task<GetDisplayDetailsCmdResult> GetDisplayDetailsAsync() =>
            await ExecuteAsync<GetDisplayDetailsCmdParams, GetDisplayDetailsCmdResult>(new GetDisplayDetailsCmdParams());

        public async Task<GetDisplayModeCmdResult> GetDisplayModeAsync() =>
            await ExecuteAsync<GetDisplayModeCmdParams, GetDisplayModeCmdResult>(new GetDisplayModeCmdParams());

        public async Task<GetDisplayConfigCmdResult> GetDisplayWindowConfigAsync() =>
            await ExecuteAsync<GetDisplayConfigCmdParams, GetDisplayConfigCmdResult>(new GetDisplayConfigCmdParams());

        public async Task<GetDisplaySlotConfigCmdResult> GetDisplayWindowSlotConfigAsync(
            GetDisplaySlotConfigCmdParams cmdParams) =>
            await ExecuteAsync<GetDisplaySlotConfigCmdParams, GetDisplaySlotConfigCmdResult>(cmdParams);

        public async Task<GetEthernetAdapterConfCmdResult> GetEthernetAdapterConfAsync(
            GetEthernetAdapterConfCmdParams cmdParams) =>
            await ExecuteAsync<GetEthernetAdapterConfCmdParams, GetEthernetAdapterConfCmdResult>(cmdParams);

        public async Task<GetEthernetIPv4ConfCmdResult> GetEthernetIPv4ConfAsync(GetEthernetIPv4ConfCmdParams cmdParams) =>
            await ExecuteAsync<GetEthernetIPv4ConfCmdParams, GetEthernetIPv4ConfCmdResult>(cmdParams);

        public async Task<GetEthernetStateCmdResult> GetEthernetStateAsync(GetEthernetStateCmdParams cmdParams) =>
            await ExecuteAsync<GetEthernetStateCmdParams, GetEthernetStateCmdResult>(cmdParams);

        public async Task<GetFirmwareRevCmdResult> GetFWVersionAsync(GetFirmwareRevCmdParams cmdParams) =>
            await ExecuteAsync<GetFirmwareRevCmdParams, GetFirmwareRevCmdResult>(cmdParams);

        public async Task<GetHardwareConfCmdResult> GetHardwareConfAsync() =>
            await ExecuteAsync<GetHardwareConfCmdParams, GetHardwareConfCmdResult>(new GetHardwareConfCmdParams());

        public async Task<GetSensorOffsetGainCmdResult> GetSensorOffsetGainAsync(GetSensorOffsetGainCmdParams cmdParams) =>
            await ExecuteAsync<GetSensorOffsetGainCmdParams, GetSensorOffsetGainCmdResult>(cmdParams);

        public async Task<GetHumiditySensorPropertiesCmdResult> GetHumiditySensorPropertiesAsync() =>
            await ExecuteAsync<GetHumiditySensorPropertiesCmdParams, GetHumiditySensorPropertiesCmdResult>(new GetHumiditySensorPropertiesCmdParams());

        public async Task<GetHWCodeCmdResult> GetHWCodeAsync() =>
            await ExecuteAsync<GetHWCodeCmdParams, GetHWCodeCmdResult>(new GetHWCodeCmdParams());

        public async Task<GetLogConfigCmdResult> GetLogConfigAsync() =>
            await ExecuteAsync<GetLogConfigCmdParams, GetLogConfigCmdResult>(new GetLogConfigCmdParams());

        public async Task<GetLogStatsCmdResult> GetLogStatsAsync() =>
            await ExecuteAsync<GetLogStatsCmdParams, GetLogStatsCmdResult>(new GetLogStatsCmdParams());

        public async Task<GetMeasValueVariantCmdResult> GetMeasurementValueVariantAsync(GetMeasValueVariantCmdParams cmdParams) =>
            await ExecuteAsync<GetMeasValueVariantCmdParams, GetMeasValueVariantCmdResult>(cmdParams);

        public async Task<GetModeConfCmdResult> GetModeConfAsync(GetModeConfCmdParams cmdParams) =>
            await ExecuteAsync<GetModeConfCmdParams, GetModeConfCmdResult>(cmdParams);

        public async Task<GetOut1Out2MVAndRangeCmdResult> GetOut1Out2MVAndRangeAsync(GetOut1Out2MVAndRangeCmdParams cmdParams) =>
            await ExecuteAsync<GetOut1Out2MVAndRangeCmdParams, GetOut1Out2MVAndRangeCmdResult>(cmdParams);

        public async Task<GetOut1Out2RangeCmdResult> GetOut1Out2RangeAsync() =>
            await ExecuteAsync<GetOut1Out2RangeCmdParams, GetOut1Out2RangeCmdResult>(new GetOut1Out2RangeCmdParams());

        public async Task<GetOutputConfigCmdResult> GetOutputConfigAsync(GetOutputConfigCmdParams cmdParams) =>
            await ExecuteAsync<GetOutputConfigCmdParams, GetOutputConfigCmdResult>(cmdParams);

        public async Task<GetOutputRangeCmdResult> GetOutputRangeAsync(GetOutputRangeCmdParams cmdParams) =>
            await ExecuteAsync<GetOutputRangeCmdParams, GetOutputRangeCmdResult>(cmdParams);

        /// <summary>
        /// Same inline pattern as GetDefaultBusProtocolAsync but with 227 and 2 and no
        /// blocking-time argument, so a different EECmdParamBase constructor overload is used. A
        /// null portNr again passes null rather than an array.
        /// </summary>
        public async Task<GetCommunicationParamsCmdResult> GetCommunicationParamsAsync(byte? portNr = null) =>
            await ExecuteAsync<EECmdParamBase, GetCommunicationParamsCmdResult>(new EECmdParamBase(227, 2, portNr.HasValue ? new[] { portNr.Value } : null));


        public async Task<GetProbeConfigCmdResult> GetProbeConfigAsync(GetProbeConfigCmdParams cmdParams) =>
            await ExecuteAsync<GetProbeConfigCmdParams, GetProbeConfigCmdResult>(cmdParams);

        public async Task<GetRTCCmdResult> GetRTCAsync() =>
            await ExecuteAsync<GetRTCCmdParams, GetRTCCmdResult>(new GetRTCCmdParams());

        /// <summary>
        /// Like GetDataAsync, this uses a dedicated command object created per call instead of the
        /// generic ExecuteAsync path.
        /// </summary>
        public async Task<GetSerialCmdResult> GetSerialAsync(GetSerialCmdParams cmdParams)
        {
            var cmd = new GetSerialCmd();

            return await cmd.ExecuteAsync(this, cmdParams);
        }

        public async Task<GetStatusBarVisCmdResult> GetStatusBarVisAsync() =>
            await ExecuteAsync<GetStatusBarVisCmdParams, GetStatusBarVisCmdResult>(new GetStatusBarVisCmdParams());

        public async Task<GetSupportedParamsCmdResult> GetSupportedParamsAsync(GetSupportedParamsCmdParams cmdParams) =>
            await ExecuteAsync<GetSupportedParamsCmdParams, GetSupportedParamsCmdResult>(cmdParams);

        public async Task<GetTemperatureSensorPropertiesCmdResult> GetTemperatureSensorPropertiesAsync(GetTemperatureSensorPropertiesCmdParams cmdParams) =>
            await ExecuteAsync<GetTemperatureSensorPropertiesCmdParams, GetTemperatureSensorPropertiesCmdResult>(cmdParams);

        public async Task<GetSensorResistanceOffsetCmdResult> GetSensorResistanceOffsetAsync() =>
            await ExecuteAsync<GetSensorResistanceOffsetCmdParams, GetSensorResistanceOffsetCmdResult>(new GetSensorResistanceOffsetCmdParams());

        public async Task<GetTimeFormatCmdResult> GetTimeFormatAsync() =>
            await ExecuteAsync<GetTimeFormatCmdParams, GetTimeFormatCmdResult>(new GetTimeFormatCmdParams());

        /// <summary>
        /// Sends caller-built TunnelCmdParams as they are and returns the raw tunnel result;
        /// TunneledEE31DataAsync below builds those params itself and unpacks the reply.
        /// </summary>
        public async Task<TunnelCmdResult> TunneledDataAsync(TunnelCmdParams cmdParams)
        {
            var cmd = new TunnelCmd();

            return await cmd.ExecuteAsync(this, cmdParams);
        }

        /// <summary>
        /// The constraint limits the requested result to EECmdResultBase-derived types with a
        /// parameterless constructor.
        /// </summary>
        public async Task<TEE31CmdResult> TunneledEE31DataAsync<TEE31CmdResult>(byte subModuleNr, byte busAddr,
            IEECommandParameter cmdParams)
            where TEE31CmdResult : EECmdResultBase, new()
        {
            // The bus address is written into the caller's own params object, so that object keeps
            // busAddr after this method returns. This assignment must come before GetCmdFrame,
            // because the frame is taken from the params as they stand at that moment.
            cmdParams.CmdBusAddr = busAddr;
            var cmd = new TunnelCmd();

            // The inner command's frame becomes the payload of a new TunnelCmdParams for the given
            // sub-module; the remaining constructor arguments 500, 0 and 0 are fixed here and
            // cannot be set by the caller.
            var result = await cmd.ExecuteAsync(this, new TunnelCmdParams(subModuleNr, cmdParams.GetCmdFrame(), 500, 0, 0));

            // The tunnel reply is turned into the requested type using the same params that
            // produced the frame, together with this protocol instance.
            return result.GetEE31Payload<TEE31CmdResult>(cmdParams, this);
        }

        public async Task<GetUnitCmdResult> GetUnitAsync() =>
            await ExecuteAsync<GetUnitCmdParams, GetUnitCmdResult>(new GetUnitCmdParams());

        public async Task<GetUserTextCmdResult> GetUserTextAsync() =>
            await ExecuteAsync<GetUserTextCmdParams, GetUserTextCmdResult>(new GetUserTextCmdParams());


        public async Task<GetWirelessMACCmdResult> GetWirelessMACAddrAsync() =>
            await ExecuteAsync<GetWirelessMACCmdParams, GetWirelessMACCmdResult>(new GetWirelessMACCmdParams());

        public async Task<GetWirelessMaxIdleTimeCmdResult> GetWirelessMaxIdleTimeAsync() =>
            await ExecuteAsync<GetWirelessMaxIdleTimeCmdParams, GetWirelessMaxIdleTimeCmdResult>(new GetWirelessMaxIdleTimeCmdParams());


        /// <summary>
        /// The result type is EECmdResultBase, exposed only as IEECommandResult, so callers get the
        /// base result and no command-specific fields. The setters below follow the same pattern.
        /// </summary>
        public async Task<IEECommandResult> QuitDeviceErrorAsync(QuitErrorCmdParams cmdParams) =>
            await ExecuteAsync<QuitErrorCmdParams, EECmdResultBase>(cmdParams);

        /// <summary>
        /// The generic argument is EECmdParamBase while the instance is LastCommandDoneCmdParams,
        /// so that instance is passed through as its base type.
        /// </summary>
        public async Task<IEECommandResult> LastCommandDoneAsync() =>
            await ExecuteAsync<EECmdParamBase, EECmdResultBase>(new LastCommandDoneCmdParams());


        /// <summary>
        /// Runs through the generic path with the caller's parameters and yields the same
        /// ReadLogDataCmdResult type as ReadLogDataAsync, which performs its reads through a
        /// separate command object.
        /// </summary>
        public async Task<ReadLogDataCmdResult> ReadLogDataInitAsync(ReadLogDataCmdParams cmdParams) =>
            await ExecuteAsync<ReadLogDataCmdParams, ReadLogDataCmdResult>(cmdParams);

        /// <summary>
        /// A new ReadLogDataCmd is created per call with ContinueReading taken from the argument,
        /// which defaults to true. The params are built inline with the single argument 37, so the
        /// caller supplies no further request data.
        /// </summary>
        public async Task<ReadLogDataCmdResult> ReadLogDataAsync(bool continueReading = true) =>
            await new ReadLogDataCmd { ContinueReading = continueReading }.ExecuteAsync(this,
                new EECmdParamBase(37));

        public async Task<IEECommandResult> SetAirPressureAsync(SetAirPressureCmdParams cmdParams) =>
            await ExecuteAsync<SetAirPressureCmdParams, EECmdResultBase>(cmdParams);

        public async Task<IEECommandResult> SetBusAddressAsync(SetBusAddressCmdParams cmdParams) =>
            await ExecuteAsync<SetBusAddressCmdParams, EECmdResultBase>(cmdParams);

        public async Task<IEECommandResult> SetCalibrationDateAsync(SetCalibrationDateCmdParams cmdParams) =>
            await ExecuteAsync<SetCalibrationDateCmdParams, EECmdResultBase>(cmdParams);

        public async Task<IEECommandResult> SetCalibrationOffsetGainAsync(SetCalibrationOffsetGainCmdParams cmdParams) =>
            await ExecuteAsync<SetCalibrationOffsetGainCmdParams, EECmdResultBase>(cmdParams);

        /// <summary>
        /// Takes the base params type, so any SetConstantValueCmdParamsBase subclass can be sent
        /// through the same call.
        /// </summary>
        public async Task<IEECommandResult> SetConstantValueAsync(SetConstantValueCmdParamsBase cmdParams) =>
            await ExecuteAsync<SetConstantValueCmdParamsBase, EECmdResultBase>(cmdParams);

        /// <summary>
        /// A getter placed among the setters, paired with SetArcConfigAsync below; it sends a new
        /// default params object on every call.
        /// </summary>
        public async Task<GetArcParameterCmdResult> GetArcConfigAsync() =>
            await ExecuteAsync<GetArcParameterCmdParams, GetArcParameterCmdResult>(new GetArcParameterCmdParams());

        public async Task<IEECommandResult> SetArcConfigAsync(SetArcParameterCmdParams cmdParams) =>
            await ExecuteAsync<SetArcParameterCmdParams, EECmdResultBase>(cmdParams);

        public async Task<IEECommandResult> SetDataPointConfigAsync(SetDataPointConfigCmdParams cmdParams) =>
            await ExecuteAsync<SetDataPointConfigCmdParams, EECmdResultBase>(cmdParams);

        public async Task<IEECommandResult> SetDateFormatAsync(SetDateFormatCmdParams cmdParams) =>
            await ExecuteAsync<SetDateFormatCmdParams, EECmdResultBase>(cmdParams);

        /// <summary>
        /// The one setter here that returns a command-specific result type instead of the base
        /// result.
        /// </summary>
        public async Task<SetDisplayDetailsCmdResult> SetDisplayDetailsAsync(SetDisplayDetailsCmdParams cmdParams) =>
            await ExecuteAsync<SetDisplayDetailsCmdParams, SetDisplayDetailsCmdResult>(cmdParams);

        public async Task<IEECommandResult> SetDisplayModeAsync(SetDisplayModeCmdParams cmdParams) =>
            await ExecuteAsync<SetDisplayModeCmdParams, EECmdResultBase>(cmdParams);

        public async Task<IEECommandResult> SetDisplayWindowConfigAsync(SetDisplayConfigCmdParams cmdParams) =>
            await ExecuteAsync<SetDisplayConfigCmdParams, EECmdResultBase>(cmdParams);

        public async Task<IEECommandResult> SetDisplayWindowSlotConfigAsync(SetDisplaySlotConfigCmdParams cmdParams) =>
            await ExecuteAsync<SetDisplaySlotConfigCmdParams, EECmdResultBase>(cmdParams);

        /// <summary>
        /// Forwards the caller's Ethernet adapter settings unchanged and returns only the base
        /// result.
        /// </summary>
        public async Task<IEECommandResult> SetEthernetAdapterConfAsync(SetEthernetAdapterConfCmdParams cmdParams) =>
            await ExecuteAsync<SetEthernetAdapterConfCmdParams, EECmdResultBase>(cmdParams);
    }
}
