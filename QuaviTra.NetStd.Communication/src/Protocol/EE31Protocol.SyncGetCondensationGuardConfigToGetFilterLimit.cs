using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;

using QuaviTra.NetStd.Communication.Protocol.Commands;

using Microsoft.Extensions.Logging;

namespace QuaviTra.NetStd.Communication.Protocol
{
    /// <summary>
    /// Implements EE31 client side protocol commands and exchanges data with server using
    /// the <see cref="IEECommunication"/> protocol.
    /// </summary>
    internal partial class EE31Protocol : IEE31Protocol, IEECommProtocol
    {
        /// <summary>
        /// Gets device's config about condensation guard
        /// </summary>
        /// <returns>result object</returns>
        public GetCondensationGuardParameterCmdResult GetCondensationGuardConfig()
        {
            return Execute<GetCondensationGuardParameterCmdParams, GetCondensationGuardParameterCmdResult>(
                new GetCondensationGuardParameterCmdParams());
        }

        /// <summary>
        /// sets device's config about condensation guard
        /// </summary>
        /// <param name="cmdParams">parameters of command to store</param>
        /// <returns>result object</returns>
        public IEECommandResult SetCondensationGuardConfig(SetCondensationGuardParameterCmdParams cmdParams)
        {
            return Execute<SetCondensationGuardParameterCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// gets set point for condensation guard
        /// </summary>
        /// <returns>result object</returns>
        public GetCondensationGuardSetPointCmdResult GetCondensationGuardSetPoint()
        {
            return Execute<GetCondensationGuardSetPointCmdParams, GetCondensationGuardSetPointCmdResult>(
                new GetCondensationGuardSetPointCmdParams());
        }

        /// <summary>
        /// sets set point for condensation guard
        /// </summary>
        /// <param name="setPointRH">
        /// set point value in relative humidity
        /// </param>
        /// <returns>result object</returns>
        public IEECommandResult SetCondensationGuardSetPoint(float setPointRH)
        {
            return Execute<SetCondensationGuardSetPointCmdParams, EECmdResultBase>(
                new SetCondensationGuardSetPointCmdParams(setPointRH));
        }

        /// <summary>
        /// Stores rtc data to device
        /// </summary>
        /// <param name="cmdParams">
        /// parameters of command to store
        /// </param>
        /// <returns>result object</returns>
        public IEECommandResult SetRTC(SetRTCCmdParams cmdParams)
        {
            return Execute<SetRTCCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// Stores serial data to device
        /// </summary>
        /// <param name="cmdParams">
        /// parameters of command to store
        /// </param>
        /// <returns>result object</returns>
        public SetSerialCmdResult SetSerial(SetSerialCmdParams cmdParams)
        {
            return Execute<SetSerialCmdParams, SetSerialCmdResult>(cmdParams);
        }

        /// <summary>
        /// Switches statusbar visibility of device
        /// </summary>
        /// <param name="cmdParams">
        /// parameters to execute
        /// </param>
        /// <returns>result object</returns>
        public IEECommandResult SetStatusBarVis(SetStatusBarVisCmdParams cmdParams)
        {
            return Execute<SetStatusBarVisCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// Stores temperature sensor properties into device
        /// </summary>
        /// <param name="cmdParams">
        /// this parameters holds the values related to temperature sensor of probe
        /// </param>
        /// <returns>result object</returns>
        public IEECommandResult SetTemperatureSensorProperties(
            SetTemperatureSensorPropertiesCmdParams cmdParams)
        {
            return Execute<SetTemperatureSensorPropertiesCmdParams, EECmdResultBase>(
                cmdParams);
        }

        /// <summary>
        /// Stores temperature offset resistance into device
        /// </summary>
        /// <param name="cmdParams">
        /// parameters of command to store
        /// </param>
        /// <returns>result object</returns>
        public IEECommandResult SetSensorResistanceOffset(
            SetSensorResistanceOffsetCmdParams cmdParams)
        {
            return Execute<SetSensorResistanceOffsetCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// sets given time format to device
        /// </summary>
        /// <param name="cmdParams">
        /// format to set
        /// </param>
        /// <returns>result object</returns>
        public IEECommandResult SetTimeFormat(SetTimeFormatCmdParams cmdParams)
        {
            return Execute<SetTimeFormatCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// sets given unit to device
        /// </summary>
        /// <param name="cmdParams">
        /// unit to set
        /// </param>
        /// <returns>result object</returns>
        public IEECommandResult SetUnit(SetUnitCmdParams cmdParams)
        {
            return Execute<SetUnitCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// stores user text for device
        /// </summary>
        /// <param name="cmdParams">
        /// parameters of command to store
        /// </param>
        /// <returns>result object</returns>
        public SetUserTextCmdResult SetUserText(SetUserTextCmdParams cmdParams)
        {
            return Execute<SetUserTextCmdParams, SetUserTextCmdResult>(cmdParams);
        }

        /// <summary>
        /// stores mac address data to device
        /// </summary>
        /// <param name="cmdParams">
        /// parameters of command to store
        /// </param>
        /// <returns>result object</returns>
        public IEECommandResult SetWirelessMACAddr(SetWirelessMACCmdParams cmdParams)
        {
            return Execute<SetWirelessMACCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// stores wireless maximum idle time value
        /// </summary>
        /// <param name="cmdParams">parameters of command to store</param>
        /// <returns>result object</returns>
        public IEECommandResult SetWirelessMaxIdleTime(SetWirelessMaxIdleTimeCmdParams cmdParams)
        {
            return Execute<SetWirelessMaxIdleTimeCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// Downloads iap files to device and starts iap services
        /// </summary>
        /// <param name="cmdParams">
        /// parameters of command to store
        /// </param>
        /// <returns>result object</returns>
        public StartFWUpdateCmdResult StartFWUpdate(StartFWUpdateCmdParams cmdParams)
        {
            return Execute<StartFWUpdateCmdParams, StartFWUpdateCmdResult>(cmdParams);
        }

        /// <summary>
        /// Switches into bootloader for iap process
        /// </summary>
        /// <param name="cmdParams">parameters of command to store</param>
        /// <returns>result object</returns>
        public SwitchBootloaderCmdResult SwitchToBootloader(SwitchBootloaderCmdParams cmdParams)
        {
            return Execute<SwitchBootloaderCmdParams, SwitchBootloaderCmdResult>(cmdParams);
        }

        /// <summary>
        /// Uploads firmware block for device
        /// </summary>
        /// <param name="cmdParams">
        /// parameters of command to store
        /// </param>
        /// <returns>result object</returns>
        public IEECommandResult UploadFWBlock(UploadBlockCmdParams cmdParams)
        {
            // This goes through UploadBlockCmd directly rather than the shared Execute helper and
            // blocks on .Result, so the calling thread waits for the block transfer to finish, and
            // a faulted task surfaces as an AggregateException.
            var cmd = new UploadBlockCmd();
            return cmd.ExecuteAsync(this, cmdParams).Result;
        }

        /// <summary>
        /// gets SensorDiscovery
        /// </summary>
        /// <returns>result object</returns>
        public GetSensorDiscoveryCmdResult GetSensorDiscovery()
        {
            return Execute<GetSensorDiscoveryCmdParams, GetSensorDiscoveryCmdResult>(
                new GetSensorDiscoveryCmdParams());
        }

        /// <summary>
        /// sets SensorDiscovery
        /// </summary>
        /// <param name="cmdParams">format to set</param>
        /// <returns>result object</returns>
        public IEECommandResult SetSensorDiscovery(SetSensorDiscoveryCmdParams cmdParams)
        {
            return Execute<SetSensorDiscoveryCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// sets the output voltage of device
        /// </summary>
        /// <param name="cmdParams">parameters of command to set</param>
        /// <returns>result object</returns>
        public IEECommandResult SetOutputVoltage(SetOutputVoltageCmdParams cmdParams)
        {
            return Execute<SetOutputVoltageCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// sets the output current of device
        /// </summary>
        /// <param name="cmdParams">parameters of command to set</param>
        /// <returns>result object</returns>
        public IEECommandResult SetOutputCurrent(SetOutputCurrentCmdParams cmdParams)
        {
            return Execute<SetOutputCurrentCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// sets the output voltage offset gain
        /// </summary>
        /// <param name="cmdParams">parameters of command to set</param>
        /// <returns>result object</returns>
        public IEECommandResult SetOutputVoltageOffsetGain(SetOutputVoltageOffsetGainCmdParams cmdParams)
        {
            return Execute<SetOutputVoltageOffsetGainCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// sets the output current offset gain
        /// </summary>
        /// <param name="cmdParams">parameters of command to set</param>
        /// <returns>result object</returns>
        public IEECommandResult SetOutputCurrentOffsetGain(SetOutputCurrentOffsetGainCmdParams cmdParams)
        {
            return Execute<SetOutputCurrentOffsetGainCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// sets the temperature offset gain
        /// </summary>
        /// <param name="cmdParams">parameters of command to set</param>
        /// <returns>result object</returns>
        public IEECommandResult SetTemperatureOffsetGain(SetTemperatureOffsetGainCmdParams cmdParams)
        {
            return Execute<SetTemperatureOffsetGainCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// sets the humidity offset gain
        /// </summary>
        /// <param name="cmdParams">parameters of command to set</param>
        /// <returns>result object</returns>
        public IEECommandResult SetHumidityOffsetGain(SetHumidityOffsetGainCmdParams cmdParams)
        {
            return Execute<SetHumidityOffsetGainCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// Execute read data from the selected multi point calibration table
        /// </summary>
        public MultiPointCalibrationReadCmdResult MultiPointCalibrationRead(
            int tableNr, int measurand, int valueNr)
        {
            // The synchronous calibration wrappers block on the async variant's .Result, so
            // calling them from a context that the async code needs to resume on can deadlock.
            return MultiPointCalibrationReadAsync(tableNr, measurand, valueNr).Result;
        }

        /// <summary>
        /// Execute read data from the selected multi point calibration table size
        /// </summary>
        public MultiPointCalibrationReadSizeCmdResult MultiPointCalibrationReadSize(
            int tableNr, int measurand)
        {
            return MultiPointCalibrationReadSizeAsync(tableNr, measurand).Result;
        }

        /// <summary>
        /// Execute delete of selected multi point calibration table
        /// </summary>
        public IEECommandResult MultiPointCalibrationDelete(int mode, int tableNr, int measurand)
        {
            return MultiPointCalibrationDeleteAsync(mode, tableNr, measurand).Result;
        }

        /// <summary>
        /// Execute write selected correction data
        /// </summary>
        public IEECommandResult MultiPointCalibrationWriteCorrection(
            int tableNr, int measurand, int valueNr, float baseValue, float correctionValue)
        {
            return
                MultiPointCalibrationWriteCorrectionAsync(
                    tableNr,
                    measurand,
                    valueNr,
                    baseValue,
                    correctionValue).Result;
        }

        /// <summary>
        /// Writes selected reference data
        /// </summary>
        public IEECommandResult MultiPointCalibrationWriteReference(
            int tableNr, int measurand, int valueNr, float referenceValue)
        {
            return
                MultiPointCalibrationWriteReferenceAsync(
                    tableNr,
                    measurand,
                    valueNr,
                    referenceValue).Result;
        }

        /// <summary>
        /// Set factory limits
        /// </summary>
        /// <param name="cmdParams">The command parameters.</param>
        /// <returns>the command result object</returns>
        public IEECommandResult SetFactoryLimits(SetFactoryLimitsCmdParams cmdParams)
        {
            return Execute<SetFactoryLimitsCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// Get factory limits
        /// </summary>
        /// <param name="cmdParams">The command parameters.</param>
        /// <returns>the command result object</returns>
        public GetFactoryLimitsCmdResult GetFactoryLimits(GetFactoryLimitsCmdParams cmdParams)
        {
            return Execute<GetFactoryLimitsCmdParams, GetFactoryLimitsCmdResult>(cmdParams);
        }

        /// <summary>
        /// Command to set a modbus register map value
        /// </summary>
        /// <param name="cmdParams">Command parameters</param>
        /// <returns>Result object</returns>
        public IEECommandResult SetModbusMapValue(SetModbusMapValueCmdParams cmdParams)
        {
            return Execute<SetModbusMapValueCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// Gets device's measurement value for specified values
        /// </summary>
        /// <param name="cmdParams">
        /// measurement value's specifying values
        /// </param>
        /// <returns>command result object</returns>
        public GetMeasValueCmdResult GetMeasurementValue(GetMeasValueCmdParams cmdParams)
        {
            // Like UploadFWBlock, this calls GetMeasValueCmd directly and blocks on .Result
            // instead of using Execute; exceptions therefore arrive wrapped in an
            // AggregateException.
            var cmd = new GetMeasValueCmd();
            return cmd.ExecuteAsync(this, cmdParams).Result;
        }

        /// <summary>
        /// SetModelCode as command
        /// </summary>
        public IEECommandResult SetModelCode(SetModelCodeCmdParams cmdParams)
        {
            return Execute<SetModelCodeCmdParams, EECmdResultBase>(cmdParams);
        }

        /// <summary>
        /// GetModelCode for device
        /// </summary>
        public GetModelCodeCmdResult GetModelCode()
        {
            return Execute<GetModelCodeCmdParams, GetModelCodeCmdResult>(
                new GetModelCodeCmdParams());
        }

        /// <summary>
        /// GetModelText for device
        /// </summary>
        public GetModelTextCmdResult GetModelText()
        {
            return Execute<GetModelTextCmdParams, GetModelTextCmdResult>(
                new GetModelTextCmdParams());
        }

        /// <summary>
        /// SetModelText for device
        /// </summary>
        public SetModelTextCmdResult SetModelText(SetModelTextCmdParams cmdParams)
        {
            return Execute<SetModelTextCmdParams, SetModelTextCmdResult>(cmdParams);
        }

        /// <summary>
        /// Resets device
        /// </summary>
        public ResetCmdResult Reset(ResetCmdMode? resetMode = null)
        {
            // A null reset mode is passed straight into ResetCmdParams, which decides how a reset
            // with no mode is encoded.
            ResetCmdParams param = new ResetCmdParams(resetMode);
            return Execute<ResetCmdParams, ResetCmdResult>(param);
        }

        /// <summary>
        /// set default protocol parameters
        /// </summary>
        /// <param name="protocolID">new default protocol, uart, can , wireless</param>
        /// <param name="portNr">0=ivent port, 0x1f=RS485 port, reserved</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetDefaultBusProtocol(
            BusProtocolType protocolID, byte? portNr = null)
        {
            // The payload length depends on portNr: a null port sends only the protocol byte, a
            // given port appends it as a second byte, so { (byte)protocolID } versus {
            // (byte)protocolID, (byte)portNr }. The 0xE5 command with sub-byte 0x01 is passed a
            // wait value of 750 here, unlike the other commands built in this file.
            return Execute<EECmdParamBase, EECmdResultBase>(
                new EECmdParamBase(0xE5, 0x01, Constants.BlockingTimes.BlockingTime750ms, (portNr == null) ?
                new byte[]{ (byte)protocolID } :
                new byte[]{ (byte)protocolID, (byte)portNr }));
        }

        /// <summary>
        /// Gets CANopen Baudrate from device.
        /// </summary>
        /// <returns>command result object</returns>
        public GetCANopenBaudrateCmdResult GetCANopenBaudrate()
        {
            return Execute<GetCANopenBaudrateCmdParams,
                GetCANopenBaudrateCmdResult>(new GetCANopenBaudrateCmdParams());
        }

        /// <summary>
        /// Set CANopen Baudrate into device.
        /// </summary>
        /// <param name="baud">The new baud</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetCANopenBaudrate(int baud)
        {
            return Execute<SetCANopenBaudrateCmdParams, EECmdResultBase>(
                new SetCANopenBaudrateCmdParams(baud));
        }

        /// <summary>
        /// Trigger Hardware auto calibration
        /// </summary>
        public IEECommandResult TriggerAutoCal(int autoCalIdx)
        {
            // Convert.ToByte throws for an index outside 0..255, so autoCalIdx must fit in one
            // byte. The payload is only that single index byte.
            return Execute<EECmdParamBase, EECmdResultBase>(
                new EECmdParamBase(0x89, new byte[] { Convert.ToByte(autoCalIdx) }));
        }

        /// <summary>
        /// Gets time configuration from given index.
        /// </summary>
        /// <param name="index">Index which want to get</param>
        /// <returns>command result object</returns>
        public GetTimeConfCmdResult GetTimeConf(int index)
        {
            return Execute<GetTimeConfCmdParams, GetTimeConfCmdResult>(
                new GetTimeConfCmdParams(index));
        }

        /// <summary>
        /// Sets time configuration for a given index.
        /// </summary>
        /// <param name="index">Index to set</param>
        /// <param name="value">New configuration value</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetTimeConf(int index, EE31Value value)
        {
            return Execute<SetTimeConfCmdParams, EECmdResultBase>(
                new SetTimeConfCmdParams(index, value));
        }

        /// <summary>
        /// Set A and B parameter of device used by transmission application.
        /// </summary>
        /// <param name="paramA">The paramA of sensor</param>
        /// <param name="paramB">The paramB of sensor</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetParamAB(float paramA, float paramB)
        {
            // This is built as the base parameter type, so Execute treats it as plain
            // EECmdParamBase and not as its concrete type.
            return Execute<EECmdParamBase, EECmdResultBase>(
                new SetParamABCmdParams(paramA, paramB));
        }

        /// <summary>
        /// Gets the device parameters A and B which are used by transmission application.
        /// </summary>
        /// <returns>command result object</returns>
        public GetParamABCmdResult GetParamAB()
        {
            return Execute<GetParamABCmdParams, GetParamABCmdResult>(
                new GetParamABCmdParams());
        }

        /// <summary>
        /// Set transmission oil description.
        /// </summary>
        /// <param name="oilDescription">The oil description</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetOilDescription(string oilDescription)
        {
            // This is executed through the base parameter type as well; any limit on the text
            // length is handled inside SetOilDescriptionCmdParams. The device maximum can be read
            // back with GetOilDescriptionLength.
            return Execute<EECmdParamBase, EECmdResultBase>(
                new SetOilDescriptionCmdParams(oilDescription));
        }

        /// <summary>
        /// Gets the oil description maximum length.
        /// </summary>
        /// <returns>command result object</returns>
        public GetOilDescriptionLenCmdResult GetOilDescriptionLength()
        {
            return
                Execute
                    <GetOilDescriptionMaxLengthCmdParams, GetOilDescriptionLenCmdResult>(
                        new GetOilDescriptionMaxLengthCmdParams());
        }

        /// <summary>
        /// Gets the oil description.
        /// </summary>
        /// <returns>command result object</returns>
        public GetOilDescriptionCmdResult GetOilDescription()
        {
            return Execute<GetOilDescriptionCmdParams, GetOilDescriptionCmdResult>(
                new GetOilDescriptionCmdParams());
        }

        /// <summary>
        /// Sets the switch off value.
        /// </summary>
        /// <param name="output">output to configure</param>
        /// <param name="measurandIndex">Index for measurand</param>
        /// <param name="switchOffValue">value for switch off</param>
        /// <param name="hysteresis">the hysteresis</param>
        /// <param name="variant">if set, variant is used in command</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetSwitchOffValue(
            int measurandIndex, float switchOffValue, float hysteresis, int output = 0,
            MVVariant? variant = null)
        {
            // Payload layout: output byte, measurand byte, then the switch-off value and the
            // hysteresis appended by ByteConverter in that order, then the variant byte only when
            // one is given. The device reads fields by position, so this order must stay as it is.
            var cmdParamValue = new List<byte>();
            // Convert.ToByte throws OverflowException for values outside 0..255, so an output or
            // measurand index out of byte range fails here before anything is sent.
            cmdParamValue.Add(Convert.ToByte(output));
            cmdParamValue.Add(Convert.ToByte(measurandIndex));
            ByteConverter.AppendToList(switchOffValue, cmdParamValue);
            ByteConverter.AppendToList(hysteresis, cmdParamValue);

            // With no variant the frame ends after the hysteresis, so the same command 0xCA
            // carries two different payload lengths depending on whether a variant is passed.
            if (variant != null)
            {
                cmdParamValue.Add((byte)variant);
            }

            return Execute<EECmdParamBase, EECmdResultBase>(
                new EECmdParamBase(
                    0xCA,
                    cmdParamValue.ToArray()));
        }

        /// <summary>
        /// Gets the switch off value.
        /// </summary>
        /// <param name="output">output as optional value</param>
        /// <param name="measurandIndex">Index for measurand</param>
        /// <returns>command result object</returns>
        public GetSwitchOffValueResult GetSwitchOffValue(int measurandIndex, int output = 0)
        {
            // The order is output first, then measurand index, the same leading pair as in
            // SetSwitchOffValue; note that the method's own parameter order is the reverse of
            // this.
            var cmdParamValue = new byte[]
            {
                Convert.ToByte(output),
                Convert.ToByte(measurandIndex),
            };

            return Execute<EECmdParamBase, GetSwitchOffValueResult>(
                new EECmdParamBase(0xCB, cmdParamValue));
        }

        /// <summary>
        /// Gets the reference temperature and pressure.
        /// </summary>
        /// <returns>command result object</returns>
        public GetRefTempAndPressureCmdResult GetRefTempAndPressure()
        {
            return Execute<GetRefTempAndPressureCmdParams, GetRefTempAndPressureCmdResult>(
                new GetRefTempAndPressureCmdParams());
        }

        /// <summary>
        /// Sets the reference temperature and pressure.
        /// </summary>
        /// <param name="refTempC">reference temperature in degree Celsius</param>
        /// <param name="refPresMbar">reference pressure in mbar absolute</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetRefTempAndPressure(float refTempC, float refPresMbar)
        {
            return
                Execute<SetRefTempAndPressureCmdParams, EECmdResultBase>(
                    new SetRefTempAndPressureCmdParams(
                        refTempC,
                        refPresMbar));
        }

        /// <summary>
        /// Gets the process pressure.
        /// </summary>
        /// <returns>command result object</returns>
        public GetProcessPressureCmdResult GetProcessPressure()
        {
            return
                Execute<GetProcessPressureCmdParams,
                    GetProcessPressureCmdResult>(new GetProcessPressureCmdParams());
        }

        /// <summary>
        /// Sets the process pressure
        /// </summary>
        /// <param name="presMbar">process pressure in mbar</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetProcessPressure(float presMbar)
        {
            return Execute<SetProcessPressureCmdParams, EECmdResultBase>(
                new SetProcessPressureCmdParams(presMbar));
        }

        /// <summary>
        /// Gets the pipe diameter.
        /// </summary>
        /// <param name="factoryData"> if set the factory data will be
        /// retrieved, otherwise the customer values</param>
        /// <returns>command result object</returns>
        public GetPipeDiameterCmdResult GetPipeDiameter(bool factoryData = false)
        {
            // factoryData selects whether factory or customer values are read; false, the default,
            // reads the customer values.
            return Execute<GetPipeDiameterCmdParams, GetPipeDiameterCmdResult>(
                new GetPipeDiameterCmdParams(factoryData));
        }

        /// <summary>
        /// Gets the status indication values (ON or OFF)
        /// </summary>
        /// <returns>command result object</returns>
        public GetStatusIndicationCmdResult GetStatusIndication()
        {
            return Execute<GetStatusIndicationCmdParams, GetStatusIndicationCmdResult>(
                new GetStatusIndicationCmdParams());
        }

        /// <summary>
        /// Sets the status indication values (ON or OFF).
        /// </summary>
        /// <param name="setOn">if set ON, if not set OFF</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetStatusIndication(bool setOn)
        {
            return Execute<SetStatusIndicationCmdParams, EECmdResultBase>(
                new SetStatusIndicationCmdParams(setOn));
        }

        /// <summary>
        /// Gets the state of laminar flow element with range
        /// </summary>
        /// <param name="measurandIndex">similar to Vortex</param>
        /// <returns>command result object</returns>
        public GetLaminarFlowStateRangeCmdResult GetLaminarFlowStateRange(
            int measurandIndex)
        {
            return Execute<GetLaminarFlowStateRangeCmdParams,
                        GetLaminarFlowStateRangeCmdResult>(
                            new GetLaminarFlowStateRangeCmdParams(measurandIndex));
        }

        /// <summary>
        /// Sets the state of laminar flow.
        /// </summary>
        /// <param name="measurandIndex">similar to Vortex</param>
        /// <param name="minValue">minimum value of flow rate to be reached</param>
        /// <param name="maxValue">maximum value to be allowed</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetLaminarFlowStateRange(
            int measurandIndex, float minValue, float maxValue)
        {
            return Execute<SetLaminarFlowStateRangeCmdParams, EECmdResultBase>(
                new SetLaminarFlowStateRangeCmdParams(measurandIndex, minValue, maxValue));
        }

        /// <summary>
        /// Low level method for sending EE31 commands.
        /// </summary>
        /// <param name="command">the command to send</param>
        /// <param name="data">the additional command data</param>
        /// <returns>the command result object</returns>
        public IEECommandResult SendCommand(byte command, byte[] data)
        {
            // Raw passthrough: the command byte and data go out unchanged, and the reply is parsed
            // only as the base result type.
            var cmdParams = new EECmdParamBase(command, data);
            return Execute<EECmdParamBase, EECmdResultBase>(cmdParams);
        }

        public TResult SendCommand<TResult>(EECmdParamBase<TResult> command)
            where TResult : EECmdResultBase, new()
        {
            // The result type comes from the typed parameter object, so the caller gets the parsed
            // reply without naming the params type.
            return Execute<EECmdParamBase, TResult>(command);
        }

        /// <summary>
        /// Gets the BACnet device ID of device.
        /// </summary>
        /// <returns>command result object</returns>
        public GetBACnetDeviceIDCmdResult GetBACnetDeviceID()
        {
            return Execute<GetBACnetDeviceIDCmdParams, GetBACnetDeviceIDCmdResult>(
                new GetBACnetDeviceIDCmdParams());
        }

        /// <summary>
        /// Sets the BACnet device ID.
        /// </summary>
        /// <param name="deviceID">BACnet device identifier</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetBACnetDeviceID(uint deviceID)
        {
            return Execute<SetBACnetDeviceIDCmdParams, EECmdResultBase>(
                new SetBACnetDeviceIDCmdParams(deviceID));
        }

        /// <summary>
        /// Gets the Area in square meters of pipe.
        /// </summary>
        /// <returns>command result object</returns>
        public GetAreaCrossSectionCmdResult GetAreaCrossSection()
        {
            return Execute<GetAreaCrossSectionCmdParams, GetAreaCrossSectionCmdResult>(
                new GetAreaCrossSectionCmdParams());
        }

        /// <summary>
        /// Sets the area in square meters.
        /// </summary>
        /// <param name="cmdParams">The command parameters.</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetAreaCrossSection(SetAreaCrossSectionCmdParams cmdParams)
        {
            return Execute<SetAreaCrossSectionCmdParams, EECmdResultBase>(
                cmdParams);
        }

        /// <summary>
        /// Gets the automatic zero interval.
        /// </summary>
        /// <returns>command result object</returns>
        public GetAutoZeroIntervalCmdResult GetAutoZeroInterval()
        {
            return Execute<GetAutoZeroIntervalCmdParams, GetAutoZeroIntervalCmdResult>(
                new GetAutoZeroIntervalCmdParams());
        }

        /// <summary>
        /// Sets the automatic zero interval.
        /// </summary>
        /// <param name="cmdParams">The command parameters.</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetAutoZeroInterval(SetAutoZeroIntervalCmdParams cmdParams)
        {
            return Execute<SetAutoZeroIntervalCmdParams, EECmdResultBase>(
                cmdParams);
        }

        /// <summary>
        /// Gets the automatic zero mode.
        /// </summary>
        /// <returns>command result object</returns>
        public GetAutoZeroModeCmdResult GetAutoZeroMode()
        {
            return Execute<GetAutoZeroModeCmdParams, GetAutoZeroModeCmdResult>(
                new GetAutoZeroModeCmdParams());
        }

        /// <summary>
        /// Sets the automatic zero mode.
        /// </summary>
        /// <param name="cmdParams">The command parameters.</param>
        /// <returns>command result object</returns>
        public IEECommandResult SetAutoZeroMode(SetAutoZeroModeCmdParams cmdParams)
        {
            return Execute<SetAutoZeroModeCmdParams, EECmdResultBase>(
                cmdParams);
        }

        /// <summary>
        /// Gets the filter limit
        /// </summary>
        /// <returns>command result object</returns>
        public GetFilterLimitCmdResult GetFilterLimit()
        {
            return Execute<GetFilterLimitCmdParams, GetFilterLimitCmdResult>(
                new GetFilterLimitCmdParams());
        }
    }
}
