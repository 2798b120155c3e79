/*
 * Exposes the EE31 device commands as async methods. Every public method ends in the private
 * ExecuteAsync helper, which wraps a parameter object in a new EECmdBase and runs it against this
 * protocol instance. Getters return typed result classes. Most setters return the plain
 * EECmdResultBase through IEECommandResult. A few methods build raw payloads themselves: the
 * switch-off reader with command 0xCB, and the parameter-access methods that send command 0x1D
 * with a leading subcommand byte. BulkReadParametersAsync chains several 0x1D requests and joins
 * their data into one result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol;

internal partial class EE31Protocol : IEE31Protocol, IEECommProtocol
{
    public async Task<IEECommandResult> SetTimeConfAsync(int index, EE31Value value)
    {
        return await ExecuteAsync<SetTimeConfCmdParams, EECmdResultBase>(new SetTimeConfCmdParams(index, value));
    }

    public async Task<IEECommandResult> SetParamABAsync(float paramA, float paramB)
    {
        // The generic argument is the base EECmdParamBase, so the derived SetParamABCmdParams
        // instance is passed as that base type; the same pattern recurs in the other setters
        // declared with EECmdParamBase.
        return await ExecuteAsync<EECmdParamBase, EECmdResultBase>(new SetParamABCmdParams(paramA, paramB));
    }

    public async Task<GetParamABCmdResult> GetParamABAsync()
    {
        return await ExecuteAsync<GetParamABCmdParams, GetParamABCmdResult>(new GetParamABCmdParams());
    }

    public async Task<IEECommandResult> SetOilDescriptionAsync(string oilDescription)
    {
        return await ExecuteAsync<EECmdParamBase, EECmdResultBase>(new SetOilDescriptionCmdParams(oilDescription));
    }

    public async Task<GetOilDescriptionLenCmdResult> GetOilDescriptionLengthAsync()
    {
        return await ExecuteAsync<GetOilDescriptionMaxLengthCmdParams, GetOilDescriptionLenCmdResult>(
            new GetOilDescriptionMaxLengthCmdParams());
    }

    public async Task<GetOilDescriptionCmdResult> GetOilDescriptionAsync()
    {
        return await ExecuteAsync<GetOilDescriptionCmdParams, GetOilDescriptionCmdResult>(new GetOilDescriptionCmdParams());
    }

    /// <summary>
    /// output defaults to 0 and variant to null; both are forwarded unchanged to
    /// SetSwitchOffValueCmdParams.
    /// </summary>
    public async Task<IEECommandResult> SetSwitchOffValueAsync(int measurandIndex, float switchOffValue, float hysteresis,
        int output = 0, MVVariant? variant = null)
    {
        return await ExecuteAsync<EECmdParamBase, EECmdResultBase>(new SetSwitchOffValueCmdParams(
            measurandIndex, switchOffValue, hysteresis, output, variant));
    }

    public async Task<GetSwitchOffValueResult> GetSwitchOffValueAsync(int measurandIndex, int output = 0)
    {
        // Two-byte payload, output first and measurand index second. Convert.ToByte throws
        // OverflowException for values outside 0–255 (for example measurandIndex 300), so nothing
        // is sent in that case.
        var bytesOut = new byte[2] { Convert.ToByte(output), Convert.ToByte(measurandIndex) };
        // No dedicated parameter class is used here, so command code 0xCB and the payload go
        // straight into an EECmdParamBase.
        return await ExecuteAsync<EECmdParamBase, GetSwitchOffValueResult>(new EECmdParamBase(
            0xCB, bytesOut));
    }

    public async Task<GetRefTempAndPressureCmdResult> GetRefTempAndPressureAsync()
    {
        return await ExecuteAsync<GetRefTempAndPressureCmdParams, GetRefTempAndPressureCmdResult>(
            new GetRefTempAndPressureCmdParams());
    }

    public async Task<IEECommandResult> SetRefTempAndPressureAsync(float refTempC, float refPresMbar)
    {
        return await ExecuteAsync<SetRefTempAndPressureCmdParams, EECmdResultBase>(
            new SetRefTempAndPressureCmdParams(refTempC, refPresMbar));
    }

    public async Task<GetProcessPressureCmdResult> GetProcessPressureAsync()
    {
        return await ExecuteAsync<GetProcessPressureCmdParams, GetProcessPressureCmdResult>(
            new GetProcessPressureCmdParams());
    }

    public async Task<IEECommandResult> SetProcessPressureAsync(float presMbar)
    {
        return await ExecuteAsync<SetProcessPressureCmdParams, EECmdResultBase>(
            new SetProcessPressureCmdParams(presMbar));
    }

    public async Task<GetPipeDiameterCmdResult> GetPipeDiameterAsync(bool factoryData = false)
    {
        // factoryData defaults to false and is only forwarded to GetPipeDiameterCmdParams.
        return await ExecuteAsync< GetPipeDiameterCmdParams, GetPipeDiameterCmdResult>(
            new GetPipeDiameterCmdParams(factoryData));
    }

    public async Task<GetStatusIndicationCmdResult> GetStatusIndicationAsync()
    {
        return await ExecuteAsync<GetStatusIndicationCmdParams, GetStatusIndicationCmdResult>(
            new GetStatusIndicationCmdParams());
    }

    public async Task<IEECommandResult> SetStatusIndicationAsync( bool setOn)
    {
        return await ExecuteAsync<SetStatusIndicationCmdParams, EECmdResultBase>(
            new SetStatusIndicationCmdParams(setOn));
    }

    public async Task<GetLaminarFlowStateRangeCmdResult> GetLaminarFlowStateRangeAsync(int measurandIndex)
    {
        return await ExecuteAsync<GetLaminarFlowStateRangeCmdParams, GetLaminarFlowStateRangeCmdResult>(
            new GetLaminarFlowStateRangeCmdParams(measurandIndex));
    }

    public async Task<IEECommandResult> SetLaminarFlowStateRangeAsync(int measurandIndex,
        float minValue, float maxValue)
    {
        return await ExecuteAsync<SetLaminarFlowStateRangeCmdParams, EECmdResultBase>(
            new SetLaminarFlowStateRangeCmdParams(measurandIndex, minValue, maxValue));
    }

    /// <summary>
    /// Sends any command byte with any payload and returns only the untyped base result, leaving
    /// decoding of the data to the caller.
    /// </summary>
    public async Task<IEECommandResult> SendCommandAsync(byte command, byte[] data)
    {
        return await ExecuteAsync<EECmdParamBase, EECmdResultBase>(new EECmdParamBase(command, data));
    }

    /// <summary>
    /// The parameter object carries its result type through EECmdParamBase&lt;TResult&gt;, so
    /// callers get a typed result without naming a parameter class. The new() constraint matches
    /// the one ExecuteAsync requires.
    /// </summary>
    public async Task<TResult> SendCommandAsync<TResult>(EECmdParamBase<TResult> command)
        where TResult : EECmdResultBase, new()
    {
        return await ExecuteAsync<EECmdParamBase, TResult>(command);
    }

    public async Task<GetBACnetDeviceIDCmdResult> GetBACnetDeviceIDAsync()
    {
        return await
            ExecuteAsync<GetBACnetDeviceIDCmdParams, GetBACnetDeviceIDCmdResult>(
                new GetBACnetDeviceIDCmdParams());
    }

    public async Task<IEECommandResult> SetBACnetDeviceIDAsync(uint deviceID)
    {
        return await ExecuteAsync<SetBACnetDeviceIDCmdParams, EECmdResultBase>(
            new SetBACnetDeviceIDCmdParams(deviceID));
    }

    public async Task<GetAreaCrossSectionCmdResult> GetAreaCrossSectionAsync()
    {
        return await ExecuteAsync<GetAreaCrossSectionCmdParams, GetAreaCrossSectionCmdResult>(
            new GetAreaCrossSectionCmdParams());
    }

    /// <summary>
    /// Setters that take a ready-made parameter object pass it unchanged, so validation and
    /// encoding depend entirely on how the caller built it.
    /// </summary>
    public async Task<IEECommandResult> SetAreaCrossSectionAsync(SetAreaCrossSectionCmdParams cmdParams)
    {
        return await ExecuteAsync<SetAreaCrossSectionCmdParams, EECmdResultBase>(
            cmdParams);
    }

    public async Task<GetAutoZeroIntervalCmdResult> GetAutoZeroIntervalAsync()
    {
        return await ExecuteAsync<GetAutoZeroIntervalCmdParams, GetAutoZeroIntervalCmdResult>(
            new GetAutoZeroIntervalCmdParams());
    }

    public async Task<IEECommandResult> SetAutoZeroIntervalAsync(SetAutoZeroIntervalCmdParams cmdParams)
    {
        return await ExecuteAsync<SetAutoZeroIntervalCmdParams, EECmdResultBase>(
            cmdParams);
    }

    public async Task<GetAutoZeroModeCmdResult> GetAutoZeroModeAsync()
    {
        return await ExecuteAsync<GetAutoZeroModeCmdParams, GetAutoZeroModeCmdResult>(
            new GetAutoZeroModeCmdParams());
    }

    public async Task<IEECommandResult> SetAutoZeroModeAsync(SetAutoZeroModeCmdParams cmdParams)
    {
        return await ExecuteAsync<SetAutoZeroModeCmdParams, EECmdResultBase>(
            cmdParams);
    }

    public async Task<GetFilterLimitCmdResult> GetFilterLimitAsync()
    {
        return await ExecuteAsync<GetFilterLimitCmdParams, GetFilterLimitCmdResult>(
            new GetFilterLimitCmdParams());
    }

    public async Task<IEECommandResult> SetFilterLimitAsync(SetFilterLimitCmdParams cmdParams)
    {
        return await ExecuteAsync<SetFilterLimitCmdParams, EECmdResultBase>(
            cmdParams);
    }

    public async Task<GetKFactorCmdResult> GetKFactorAsync()
    {
        return await ExecuteAsync<GetKFactorCmdParams, GetKFactorCmdResult>(
            new GetKFactorCmdParams());
    }

    public async Task<IEECommandResult> SetKFactorAsync(SetKFactorCmdParams cmdParams)
    {
        return await ExecuteAsync<SetKFactorCmdParams, EECmdResultBase>(
            cmdParams);
    }

    public async Task<GetMediumDensityCmdResult> GetMediumDensityAsync()
    {
        return await ExecuteAsync<GetMediumDensityCmdParams, GetMediumDensityCmdResult>(
            new GetMediumDensityCmdParams());
    }

    public async Task<IEECommandResult> SetMediumDensityAsync(SetMediumDensityCmdParams cmdParams)
    {
        return await ExecuteAsync<SetMediumDensityCmdParams, EECmdResultBase>(
            cmdParams);
    }

    public async Task<GetCustomModbusMapCmdResult> GetCustomModbusMapAsync(int index)
    {
        // Convert.ToByte throws OverflowException when index is outside 0–255, before any command
        // is built.
        return await ExecuteAsync<GetCustomModbusMapCmdParams, GetCustomModbusMapCmdResult>(
            new GetCustomModbusMapCmdParams(Convert.ToByte(index)));
    }

    public async Task<IEECommandResult> SetCustomModbusMapAsync(SetCustomModbusMapCmdParams cmdParams)
    {
        return await ExecuteAsync<SetCustomModbusMapCmdParams, EECmdResultBase>(
            cmdParams);
    }

    public async Task<GetRangeBarStateCmdResult> GetRangeBarStateAsync()
    {
        return await ExecuteAsync<GetRangeBarStateCmdParams, GetRangeBarStateCmdResult>(
            new GetRangeBarStateCmdParams());
    }

    public async Task<IEECommandResult> SetRangeBarStateAsync(SetRangeBarStateCmdParams cmdParams)
    {
        return await ExecuteAsync<SetRangeBarStateCmdParams, EECmdResultBase>(
            cmdParams);
    }

    public async Task<GetRangeBarLimitsCmdResult> GetRangeBarLimitsAsync(int index)
    {
        return await ExecuteAsync<GetRangeBarLimitsCmdParams, GetRangeBarLimitsCmdResult>(
            new GetRangeBarLimitsCmdParams(index));
    }

    public async Task<IEECommandResult> SetRangeBarLimitsAsync(SetRangeBarLimitsCmdParams cmdParams)
    {
        return await ExecuteAsync<SetRangeBarLimitsCmdParams, EECmdResultBase>(
            cmdParams);
    }

    public async Task<GetJumperCmdResult> GetJumperAsync()
    {
        return await ExecuteAsync<GetJumperCmdParams, GetJumperCmdResult>(
            new GetJumperCmdParams());
    }

    public async Task<EECmdResultBase> ReadParametersAsync(int[] indexes)
    {
        // The payload opens with subcommand byte 0x00 ahead of the encoded indexes. An empty array
        // sends just that one byte; a null array makes the foreach throw.
        var payload = new List<Byte> { 0x00 };

        foreach (var index in indexes)
        {
            // The indexes keep the order of the array. For [5, 7], the encoding of 5 follows 0x00
            // and the encoding of 7 comes next.
            ByteConverter.AppendToList(index, payload);
        }

        return await ExecuteAsync<EECmdParamBase, EECmdResultBase>(
            new EECmdParamBase(0x1D, payload.ToArray()));
    }

    public async Task<EECmdResultBase> BulkReadParametersAsync()
    {
        // Collects the data of every successful response in the order received.
        var payload = new List<Byte>();

        // start
        var result = await ExecuteAsync<EECmdParamBase, EECmdResultBase>(
            new EECmdParamBase(0x1D, new byte[] { 0x02 }));

        // A failed start returns the device result as is, with no continuation request.
        if (result.Code != EECmdResultCode.Success) return result;
        payload.AddRange(result.Data);

        // read until response result data length is zero
        while (result.Code == EECmdResultCode.Success && result.Data.Length != 0)
        {
            // Subcommand 0x03 asks for the next chunk.
            result = await ExecuteAsync<EECmdParamBase, EECmdResultBase>(
                new EECmdParamBase(0x1D, new byte[] { 0x03 }));

            // A failed continuation returns that failure, and the bytes gathered so far are
            // dropped.
            if ( result.Code != EECmdResultCode.Success ) return result;
            payload.AddRange(result.Data);
        }

        // A new success result is built rather than returning the last response, whose data is the
        // empty terminating chunk.
        return new EECmdResultBase()
        {
            Code = EECmdResultCode.Success,
            Data = payload.ToArray()
        };
    }

    public async Task<EECmdResultBase> WriteParameterAsync(int index, byte[] data)
    {
        // Subcommand 0x10 leads the write payload.
        var payload = new List<Byte> { 0x10 };

        // The index is encoded right after the subcommand and before the raw data. The data bytes
        // are appended unchanged, and a null array makes AddRange throw.
        ByteConverter.AppendToList(index, payload);
        payload.AddRange(data);

        return await ExecuteAsync<EECmdParamBase, EECmdResultBase>(
            new EECmdParamBase(0x1D, payload.ToArray()));
    }

    /// <summary>
    /// memoryOffset and nrOfBytes are forwarded to GetMemoryDumpCmdParams without any range check
    /// here.
    /// </summary>
    public async Task<GetMemoryDumpCmdResult> GetMemoryDumpAsync(uint memoryOffset, int nrOfBytes)
    {
        return await ExecuteAsync<GetMemoryDumpCmdParams, GetMemoryDumpCmdResult>(
            new GetMemoryDumpCmdParams(memoryOffset, nrOfBytes));
    }

    public async Task<IEECommandResult> SetPipeDiameterAsync(float pipeDiameterMm)
    {
        return await ExecuteAsync<SetPipeDiameterCmdParams, EECmdResultBase>(new SetPipeDiameterCmdParams(pipeDiameterMm));
    }

    /// <summary>
    /// Central dispatch for every method above. TParamClass only fixes the generic type of the
    /// command object. TResultClass needs a parameterless constructor, which the EECmdBase type
    /// parameters demand.
    /// </summary>
    private async Task<TResultClass> ExecuteAsync<TParamClass, TResultClass>(TParamClass cmdParams)
        where TParamClass : EECmdParamBase
        where TResultClass : EECmdResultBase, new()
    {
        // A fresh command object is created per call, so no command instance is shared between
        // calls.
        var cmd = new EECmdBase<TParamClass, TResultClass>();
        // This protocol instance is handed to the command together with the parameters, and the
        // awaited result is returned unchanged.
        return await cmd.ExecuteAsync(this, cmdParams);
    }
}
