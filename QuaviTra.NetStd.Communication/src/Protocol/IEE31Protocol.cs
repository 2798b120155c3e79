using System.Threading.Tasks;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.Protocol
{
    /// <summary>
    /// Interface for EE31 protocol implementation.
    /// Provides both synchronous and asynchronous methods for all EE31 commands.
    /// </summary>
    public interface IEE31Protocol : IEECommProtocol
    {
        #region Async Methods

        /// <summary>
        /// Asynchronously send a command with data
        /// </summary>
        /// <param name="command">The command byte to send</param>
        /// <param name="data">Byte array with parameter data depending on commands</param>
        /// <returns>Command result</returns>
        Task<IEECommandResult> SendCommandAsync(byte command, byte[] data);

        /// <summary>
        /// Asynchronously send a command with parameters
        /// </summary>
        /// <typeparam name="TResult">Type of command result</typeparam>
        /// <param name="command">The command with parameters</param>
        /// <returns>Command result</returns>
        Task<TResult> SendCommandAsync<TResult>(EECmdParamBase<TResult> command)
            where TResult : EECmdResultBase, new();

        /// <summary>
        /// Asynchronously get hardware configuration
        /// </summary>
        Task<GetHardwareConfCmdResult> GetHardwareConfAsync();

        /// <summary>
        /// Asynchronously read parameters (deprecated)
        /// </summary>
        Task<EECmdResultBase> ReadParametersAsync(int[] indexes);

        /// <summary>
        /// Asynchronously bulk read parameters (deprecated)
        /// </summary>
        Task<EECmdResultBase> BulkReadParametersAsync();

        /// <summary>
        /// Asynchronously write parameter (deprecated)
        /// </summary>
        Task<EECmdResultBase> WriteParameterAsync(int index, byte[] data);

        /// <summary>
        /// Asynchronously read memory dump (deprecated)
        /// </summary>
        Task<GetMemoryDumpCmdResult> GetMemoryDumpAsync(uint memoryOffset, int nrOfBytes);

        /// <summary>
        /// Asynchronously get RTC
        /// </summary>
        Task<GetRTCCmdResult> GetRTCAsync();

        /// <summary>
        /// Asynchronously set RTC
        /// </summary>
        Task<IEECommandResult> SetRTCAsync(SetRTCCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get log configuration
        /// </summary>
        Task<GetLogConfigCmdResult> GetLogConfigAsync();

        /// <summary>
        /// Asynchronously set log configuration
        /// </summary>
        Task<SetLogConfigCmdResult> SetLogConfigAsync(SetLogConfigCmdParams cmdParams);

        /// <summary>
        /// Asynchronously clear log
        /// </summary>
        Task<ClearLogCmdResult> ClearLogAsync();

        /// <summary>
        /// Asynchronously get log statistics
        /// </summary>
        Task<GetLogStatsCmdResult> GetLogStatsAsync();
        
        /// <summary>
        /// Asynchronously init read log data
        /// </summary>
        /// <returns></returns>
        Task<ReadLogDataCmdResult> ReadLogDataInitAsync(ReadLogDataCmdParams cmdParams);

        /// <summary>
        /// Asynchronously continue read log data
        /// </summary>
        /// <returns></returns>
        Task<ReadLogDataCmdResult> ReadLogDataAsync(bool continueReading = true);

        /// <summary>
        /// Asynchronously get ethernet adapter configuration
        /// </summary>
        Task<GetEthernetAdapterConfCmdResult> GetEthernetAdapterConfAsync(GetEthernetAdapterConfCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set ethernet adapter configuration
        /// </summary>
        Task<IEECommandResult> SetEthernetAdapterConfAsync(SetEthernetAdapterConfCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get ethernet IPv4 configuration
        /// </summary>
        Task<GetEthernetIPv4ConfCmdResult> GetEthernetIPv4ConfAsync(GetEthernetIPv4ConfCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set ethernet IPv4 configuration
        /// </summary>
        Task<IEECommandResult> SetEthernetIPv4ConfAsync(SetEthernetIPv4ConfCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get ethernet state
        /// </summary>
        Task<GetEthernetStateCmdResult> GetEthernetStateAsync(GetEthernetStateCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set ethernet state
        /// </summary>
        Task<IEECommandResult> SetEthernetStateAsync(SetEthernetStateCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set model code
        /// </summary>
        Task<IEECommandResult> SetModelCodeAsync(SetModelCodeCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get model code
        /// </summary>
        Task<GetModelCodeCmdResult> GetModelCodeAsync();

        /// <summary>
        /// Asynchronously set output configuration
        /// </summary>
        Task<IEECommandResult> SetOutputConfigAsync(SetOutputConfigCmdParamsBase cmdParams);

        /// <summary>
        /// Asynchronously get output configuration
        /// </summary>
        Task<GetOutputConfigCmdResult> GetOutputConfigAsync(GetOutputConfigCmdParams cmdParams);

        /// <summary>
        /// Asynchronously authenticate
        /// </summary>
        Task<AuthCmdResult> AuthenticateAsync(AuthCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get measurement value variant
        /// </summary>
        Task<GetMeasValueVariantCmdResult> GetMeasurementValueVariantAsync(GetMeasValueVariantCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get model text
        /// </summary>
        Task<GetModelTextCmdResult> GetModelTextAsync();

        /// <summary>
        /// Asynchronously get user text
        /// </summary>
        Task<GetUserTextCmdResult> GetUserTextAsync();

        /// <summary>
        /// Asynchronously get enabled measurement values
        /// </summary>
        Task<GetEnabledMeasValuesCmdResult> GetEnabledMeasValuesAsync(MVVariant? variant = null);

        /// <summary>
        /// Asynchronously get measurement value
        /// </summary>
        Task<GetMeasValueCmdResult> GetMeasurementValueAsync(GetMeasValueCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get hardware code
        /// </summary>
        Task<GetHWCodeCmdResult> GetHWCodeAsync();

        /// <summary>
        /// Asynchronously factory reset
        /// </summary>
        Task<IEECommandResult> FactoryResetAsync(FactoryResetCmdParams cmdParams);

        /// <summary>
        /// Asynchronously counter reset
        /// </summary>
        Task<IEECommandResult> CounterResetAsync(CounterResetCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set model text
        /// </summary>
        Task<SetModelTextCmdResult> SetModelTextAsync(SetModelTextCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set user text
        /// </summary>
        Task<SetUserTextCmdResult> SetUserTextAsync(SetUserTextCmdParams cmdParams);

        /// <summary>
        /// Asynchronously discovery ack
        /// </summary>
        Task<IEECommandResult> DiscoveryAckAsync(DiscoveryAckCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set output voltage
        /// </summary>
        Task<IEECommandResult> SetOutputVoltageAsync(SetOutputVoltageCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set output current
        /// </summary>
        Task<IEECommandResult> SetOutputCurrentAsync(SetOutputCurrentCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set output voltage offset and gain
        /// </summary>
        Task<IEECommandResult> SetOutputVoltageOffsetGainAsync(SetOutputVoltageOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set output current offset and gain
        /// </summary>
        Task<IEECommandResult> SetOutputCurrentOffsetGainAsync(SetOutputCurrentOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set temperature offset and gain
        /// </summary>
        Task<IEECommandResult> SetTemperatureOffsetGainAsync(SetTemperatureOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set humidity offset and gain
        /// </summary>
        Task<IEECommandResult> SetHumidityOffsetGainAsync(SetHumidityOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set bus address
        /// </summary>
        Task<IEECommandResult> SetBusAddressAsync(SetBusAddressCmdParams cmdParams);

        /// <summary>
        /// Asynchronously discovery
        /// </summary>
        Task<DiscoveryCmdResult> DiscoveryAsync(DiscoveryCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set unit
        /// </summary>
        Task<IEECommandResult> SetUnitAsync(SetUnitCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set OUT1/OUT2 range
        /// </summary>
        Task<IEECommandResult> SetOut1Out2RangeAsync(SetOut1Out2RangeCmdParams cmdParams);
        /// <summary>
        /// Asynchronously get OUT1/OUT2 range
        /// </summary>
        Task<GetOut1Out2RangeCmdResult> GetOut1Out2RangeAsync();

        /// <summary>
        /// Asynchronously set OUT1/OUT2 MV and range
        /// </summary>
        Task<IEECommandResult> SetOut1Out2MVAndRangeAsync(SetOut1Out2MVAndRangeCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get OUT1/OUT2 MV and range
        /// </summary>
        Task<GetOut1Out2MVAndRangeCmdResult> GetOut1Out2MVAndRangeAsync(GetOut1Out2MVAndRangeCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set humidity sensor properties
        /// </summary>
        Task<IEECommandResult> SetHumiditySensorPropertiesAsync(SetHumiditySensorPropertiesCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get humidity sensor properties
        /// </summary>
        Task<GetHumiditySensorPropertiesCmdResult> GetHumiditySensorPropertiesAsync();

        /// <summary>
        /// Asynchronously set temperature sensor properties
        /// </summary>
        Task<IEECommandResult> SetTemperatureSensorPropertiesAsync(SetTemperatureSensorPropertiesCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get temperature sensor properties
        /// </summary>
        Task<GetTemperatureSensorPropertiesCmdResult> GetTemperatureSensorPropertiesAsync(GetTemperatureSensorPropertiesCmdParams cmdParams);

        /// <summary>
        /// Asynchronously trigger auto calibration
        /// </summary>
        Task<IEECommandResult> TriggerAutoCalAsync(int autoCalIdx);

        /// <summary>
        /// Asynchronously set air pressure
        /// </summary>
        Task<IEECommandResult> SetAirPressureAsync(SetAirPressureCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set calibration offset and gain (generic)
        /// </summary>
        Task<IEECommandResult> SetCalibrationOffsetGainAsync(SetCalibrationOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get air pressure
        /// </summary>
        Task<GetAirPressureCmdResult> GetAirPressureAsync();

        /// <summary>
        /// Asynchronously set serial number
        /// </summary>
        Task<SetSerialCmdResult> SetSerialAsync(SetSerialCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get serial number
        /// </summary>
        Task<GetSerialCmdResult> GetSerialAsync(GetSerialCmdParams cmdParams);

        /// <summary>
        /// Asynchronously reset device
        /// </summary>
        Task<ResetCmdResult> ResetAsync(ResetCmdMode? resetMode = null);

        /// <summary>
        /// Asynchronously get firmware revision
        /// </summary>
        Task<GetFirmwareRevCmdResult> GetFWVersionAsync(GetFirmwareRevCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get data
        /// </summary>
        Task<GetDataCmdResult> GetDataAsync(GetDataCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get unit
        /// </summary>
        Task<GetUnitCmdResult> GetUnitAsync();

        /// <summary>
        /// Asynchronously get device error list
        /// </summary>
        Task<GetErrorCmdResult> GetDeviceErrorListAsync(GetErrorCmdParams cmdParams);

        /// <summary>
        /// Asynchronously quit device error
        /// </summary>
        Task<IEECommandResult> QuitDeviceErrorAsync(QuitErrorCmdParams cmdParams);

        /// <summary>
        /// Asynchronously check last command done
        /// </summary>
        Task<IEECommandResult> LastCommandDoneAsync();

        /// <summary>
        /// Asynchronously set sensor offset and gain
        /// </summary>
        Task<IEECommandResult> SetSensorOffsetGainAsync(SetSensorOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set sensor resistance offset
        /// </summary>
        Task<IEECommandResult> SetSensorResistanceOffsetAsync(SetSensorResistanceOffsetCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get sensor offset and gain
        /// </summary>
        Task<GetSensorOffsetGainCmdResult> GetSensorOffsetGainAsync(GetSensorOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get sensor resistance offset
        /// </summary>
        Task<GetSensorResistanceOffsetCmdResult> GetSensorResistanceOffsetAsync();

        /// <summary>
        /// Asynchronously multi-point calibration read
        /// </summary>
        Task<MultiPointCalibrationReadCmdResult> MultiPointCalibrationReadAsync(int tableNr, int measurand, int valueNr);

        /// <summary>
        /// Asynchronously multi-point calibration read size
        /// </summary>
        Task<MultiPointCalibrationReadSizeCmdResult> MultiPointCalibrationReadSizeAsync(int tableNr, int measurand);

        /// <summary>
        /// Asynchronously multi-point calibration delete
        /// </summary>
        Task<IEECommandResult> MultiPointCalibrationDeleteAsync(int mode, int tableNr, int measurand);

        /// <summary>
        /// Asynchronously multi-point calibration write correction
        /// </summary>
        Task<IEECommandResult> MultiPointCalibrationWriteCorrectionAsync(int tableNr, int measurand, int valueNr, float baseValue, float correctionValue);

        /// <summary>
        /// Asynchronously multi-point calibration write reference
        /// </summary>
        Task<IEECommandResult> MultiPointCalibrationWriteReferenceAsync(int tableNr, int measurand, int valueNr, float referenceValue);

        /// <summary>
        /// Asynchronously set output range and measurement value index
        /// </summary>
        Task<IEECommandResult> SetOutputRangeAsync(SetOutputRangeCmdParams cmdParams);
        /// <summary>
        /// Asynchronously get output range and measurement value index
        /// </summary>
        Task<GetOutputRangeCmdResult> GetOutputRangeAsync(GetOutputRangeCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set parameter A and B
        /// </summary>
        Task<IEECommandResult> SetParamABAsync(float paramA, float paramB);

        /// <summary>
        /// Asynchronously get parameter A and B
        /// </summary>
        Task<GetParamABCmdResult> GetParamABAsync();

        /// <summary>
        /// Asynchronously set oil description
        /// </summary>
        Task<IEECommandResult> SetOilDescriptionAsync(string oilDescription);

        /// <summary>
        /// Asynchronously get oil description length
        /// </summary>
        Task<GetOilDescriptionLenCmdResult> GetOilDescriptionLengthAsync();

        /// <summary>
        /// Asynchronously get oil description
        /// </summary>
        Task<GetOilDescriptionCmdResult> GetOilDescriptionAsync();

        /// <summary>
        /// Asynchronously set display mode
        /// </summary>
        Task<IEECommandResult> SetDisplayModeAsync(SetDisplayModeCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get display mode
        /// </summary>
        Task<GetDisplayModeCmdResult> GetDisplayModeAsync();

        /// <summary>
        /// Asynchronously get jumper state
        /// </summary>
        Task<GetJumperCmdResult> GetJumperAsync();

        /// <summary>
        /// Asynchronously set switch off value
        /// </summary>
        Task<IEECommandResult> SetSwitchOffValueAsync(int measurandIndex, float switchOffValue, float hysteresis, int output = 0, MVVariant? variant = null);

        /// <summary>
        /// Asynchronously get switch off value
        /// </summary>
        Task<GetSwitchOffValueResult> GetSwitchOffValueAsync(int measurandIndex, int output = 0);

        /// <summary>
        /// Asynchronously get calibration offset and gain
        /// </summary>
        Task<GetCalibrationOffsetGainCmdResult> GetCalibrationOffsetGainAsync(GetCalibrationOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set factory limits
        /// </summary>
        Task<IEECommandResult> SetFactoryLimitsAsync(SetFactoryLimitsCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get factory limits
        /// </summary>
        Task<GetFactoryLimitsCmdResult> GetFactoryLimitsAsync(GetFactoryLimitsCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get mode configuration
        /// </summary>
        Task<GetModeConfCmdResult> GetModeConfAsync(GetModeConfCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set mode configuration
        /// </summary>
        Task<IEECommandResult> SetModeConfAsync(SetModeConfCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get time configuration
        /// </summary>
        Task<GetTimeConfCmdResult> GetTimeConfAsync(int index);

        /// <summary>
        /// Asynchronously set time configuration
        /// </summary>
        Task<IEECommandResult> SetTimeConfAsync(int index, EE31Value value);

        /// <summary>
        /// Asynchronously get display details
        /// </summary>
        Task<GetDisplayDetailsCmdResult> GetDisplayDetailsAsync();

        /// <summary>
        /// Asynchronously set display details
        /// </summary>
        Task<SetDisplayDetailsCmdResult> SetDisplayDetailsAsync(SetDisplayDetailsCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set calibration date
        /// </summary>
        Task<IEECommandResult> SetCalibrationDateAsync(SetCalibrationDateCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get calibration date
        /// </summary>
        Task<GetCalibrationDateCmdResult> GetCalibrationDateAsync(GetCalibrationDateCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set communication parameters
        /// </summary>
        Task<SetCommunicationParamsCmdResult> SetCommunicationParamsAsync(ComParamBits_Baudrate baudRate, ComParamBits_Data dataBits,
            ComParamBits_Parity parity, ComParamBits_Stop stopBits, byte? portNr = null, ComParamMode? mode = null);

        /// <summary>
        /// Asynchronously get communication parameters
        /// </summary>
        Task<GetCommunicationParamsCmdResult> GetCommunicationParamsAsync(byte? portNr = null);

        /// <summary>
        /// Asynchronously set default bus protocol
        /// </summary>
        Task<IEECommandResult> SetDefaultBusProtocolAsync(BusProtocolType protocolID, byte? portNr = null);

        /// <summary>
        /// Asynchronously Get default Bus-Protocol
        /// </summary>
        /// <param name="portNr"></param>
        /// <returns></returns>
        Task<GetDefaultBusProtCmdResult> GetDefaultBusProtocolAsync(byte? portNr = null);

        /// <summary>
        /// Asynchronously get constant value
        /// </summary>
        Task<GetConstantValueCmdResult> GetConstantValueAsync(GetConstantValueCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set constant value
        /// </summary>
        Task<IEECommandResult> SetConstantValueAsync(SetConstantValueCmdParamsBase cmdParams);

        /// <summary>
        /// Asynchronously get supported parameters
        /// </summary>
        Task<GetSupportedParamsCmdResult> GetSupportedParamsAsync(GetSupportedParamsCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get arc configuration
        /// </summary>
        Task<GetArcParameterCmdResult> GetArcConfigAsync();

        /// <summary>
        /// Asynchronously set arc configuration
        /// </summary>
        Task<IEECommandResult> SetArcConfigAsync(SetArcParameterCmdParams cmdParams);

        /// <summary>
        /// Asynchronously get data point configuration
        /// </summary>
        Task<GetDataPointConfigCmdResult> GetDataPointConfigAsync(GetDataPointConfigCmdParams cmdParams);

        /// <summary>
        /// Asynchronously set data point configuration
        /// </summary>
        Task<IEECommandResult> SetDataPointConfigAsync(SetDataPointConfigCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the display date format
        /// </summary>
        Task<GetDateFormatCmdResult> GetDateFormatAsync();

        /// <summary>
        /// Asynchronously Set the display date format
        /// </summary>
        Task<IEECommandResult> SetDateFormatAsync(SetDateFormatCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get current display window configuration
        /// </summary>
        Task<GetDisplayConfigCmdResult> GetDisplayWindowConfigAsync();

        /// <summary>
        /// Asynchronously Set current display window configuration
        /// </summary>
        Task<IEECommandResult> SetDisplayWindowConfigAsync(SetDisplayConfigCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get display configuration for measurement slot
        /// </summary>
        Task<GetDisplaySlotConfigCmdResult> GetDisplayWindowSlotConfigAsync(GetDisplaySlotConfigCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Set display configuration for measurement slot
        /// </summary>
        Task<IEECommandResult> SetDisplayWindowSlotConfigAsync(SetDisplaySlotConfigCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get probe configuration
        /// </summary>
        Task<GetProbeConfigCmdResult> GetProbeConfigAsync(GetProbeConfigCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Set probe configuration
        /// </summary>
        Task<IEECommandResult> SetProbeConfigAsync(SetProbeConfigCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the current condensation guard configuration
        /// </summary>
        Task<GetCondensationGuardParameterCmdResult> GetCondensationGuardConfigAsync();

        /// <summary>
        /// Asynchronously Set the condensation guard configuration for sensor profibe 104
        /// </summary>
        Task<IEECommandResult> SetCondensationGuardConfigAsync(SetCondensationGuardParameterCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the condensation guard setpoint for tte22x
        /// </summary>
        Task<GetCondensationGuardSetPointCmdResult> GetCondensationGuardSetPointAsync();

        /// <summary>
        /// Asynchronously Set the condensation guard setpoint for tte22x
        /// </summary>
        Task<IEECommandResult> SetCondensationGuardSetPointAsync(float setPointRH);

        /// <summary>
        /// Asynchronously Get the sensor detection setting for tte22x
        /// </summary>
        Task<GetSensorDiscoveryCmdResult> GetSensorDiscoveryAsync();
        
        /// <summary>
        /// Asynchronously Set the sensor detection setting for tte22x
        /// </summary>
        Task<IEECommandResult> SetSensorDiscoveryAsync(SetSensorDiscoveryCmdParams cmdParams);
        
        /// <summary>
        /// Asynchronously Get the screen visibility for user defined display
        /// </summary>
        Task<GetStatusBarVisCmdResult> GetStatusBarVisAsync();
        
        /// <summary>
        /// Asynchronously Set the screen visibility for user defined display
        /// </summary>
        Task<IEECommandResult> SetStatusBarVisAsync(SetStatusBarVisCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the time format
        /// </summary>
        Task<GetTimeFormatCmdResult> GetTimeFormatAsync();

        /// <summary>
        /// Asynchronously Set the time format
        /// </summary>
        Task<IEECommandResult> SetTimeFormatAsync(SetTimeFormatCmdParams cmdParams);
        
        /// <summary>
        /// Asynchronously Get the MAC address of the wireless module
        /// </summary>
        /// <returns></returns>
        Task<GetWirelessMACCmdResult> GetWirelessMACAddrAsync();
        
        /// <summary>
        /// Asynchronously Set the MAC address of the wireless module
        /// </summary>
        /// <returns></returns>
        Task<IEECommandResult> SetWirelessMACAddrAsync(SetWirelessMACCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the maximum idle time for the wireless module
        /// </summary>
        /// <returns></returns>
        Task<GetWirelessMaxIdleTimeCmdResult> GetWirelessMaxIdleTimeAsync();

        /// <summary>
        /// Asynchronously Set the maximum idle time for the wireless module
        /// </summary>
        /// <returns></returns>
        Task<IEECommandResult> SetWirelessMaxIdleTimeAsync(SetWirelessMaxIdleTimeCmdParams cmdParams);
        
        /// <summary>
        /// Asynchronously Set the Modbus Map value
        /// </summary>
        /// <returns></returns>
        Task<IEECommandResult> SetModbusMapValueAsync(SetModbusMapValueCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the CANOoen Baudrate 
        /// </summary>
        /// <returns></returns>
        Task<GetCANopenBaudrateCmdResult> GetCANopenBaudrateAsync();

        /// <summary>
        /// Asynchronously Set the CANOoen Baudrate 
        /// </summary>
        /// <returns></returns>
        Task<IEECommandResult> SetCANopenBaudrateAsync(int baud);
        
        /// <summary>
        /// Asynchronously Get the reference temperature and pressure
        /// </summary>
        /// <returns></returns>
        Task<GetRefTempAndPressureCmdResult> GetRefTempAndPressureAsync();
        
        /// <summary>
        /// Asynchronously Set the reference temperature and pressure
        /// </summary>
        /// <param name="refTempC">Temperature in Celsius</param>
        /// <param name="refPresMbar">Pressure in mbar</param>
        /// <returns></returns>
        Task<IEECommandResult> SetRefTempAndPressureAsync(float refTempC, float refPresMbar);

        /// <summary>
        /// Asynchronously Get the process pressure from the sensor TTE319
        /// </summary>
        /// <returns></returns>
        Task<GetProcessPressureCmdResult> GetProcessPressureAsync();

        /// <summary>
        /// Asynchronously Set the process pressure to the sensor TTE319
        /// </summary>
        /// <param name="presMbar">Pressure in mbar</param>
        /// <returns></returns>
        Task<IEECommandResult> SetProcessPressureAsync(float presMbar);

        /// <summary>
        /// Asynchronously Get the pipe diameter
        /// </summary>
        /// <param name="factoryData">Read factory data with the calibation</param>
        /// <returns></returns>
        Task<GetPipeDiameterCmdResult> GetPipeDiameterAsync(bool factoryData = false);

        /// <summary>
        /// Asynchronously Get the sensor status indication
        /// </summary>
        /// <returns></returns>
        Task<GetStatusIndicationCmdResult> GetStatusIndicationAsync();

        /// <summary>
        /// Asynchronously Set the sensor status indication
        /// </summary>
        /// <param name="setOn">Set the indication on or off</param>
        /// <returns></returns>
        Task<IEECommandResult> SetStatusIndicationAsync(bool setOn);

        /// <summary>
        /// Asynchronously Get the laminar flow state range
        /// </summary>
        /// <param name="measurandIndex"></param>
        /// <returns></returns>
        Task<GetLaminarFlowStateRangeCmdResult> GetLaminarFlowStateRangeAsync(int measurandIndex);

        /// <summary>
        /// Asynchronously Set the laminar flow state range
        /// </summary>
        /// <param name="measurandIndex"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        Task<IEECommandResult> SetLaminarFlowStateRangeAsync(int measurandIndex, float minValue, float maxValue);

        /// <summary>
        /// Asynchronously Get the BACnet Device ID for the ethernet firmware TDE219EA
        /// </summary>
        /// <returns></returns>
        Task<GetBACnetDeviceIDCmdResult> GetBACnetDeviceIDAsync();

        /// <summary>
        /// Asynchronously Set the BACnet Device ID for the ethernet firmware TDE219EA
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        Task<IEECommandResult> SetBACnetDeviceIDAsync(uint deviceID);

        /// <summary>
        /// Asynchronously Get the area cross section for the sensor TTE210
        /// </summary>
        /// <returns></returns>
        Task<GetAreaCrossSectionCmdResult> GetAreaCrossSectionAsync();

        /// <summary>
        /// Asynchronously Set the area cross section for the sensor TTE210
        /// </summary>
        /// <param name="cmdParams"></param>
        /// <returns></returns>
        Task<IEECommandResult> SetAreaCrossSectionAsync(SetAreaCrossSectionCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the auto zero interval for the sensor TTE210
        /// </summary>
        /// <returns></returns>
        Task<GetAutoZeroIntervalCmdResult> GetAutoZeroIntervalAsync();

        /// <summary>
        /// Asynchronously Set the auto zero interval for the sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Maximum number of minuntes between two zero point calibrations</param>
        /// <returns></returns>
        Task<IEECommandResult> SetAutoZeroIntervalAsync(SetAutoZeroIntervalCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the auto zero Mode for the sensor TTE210
        /// </summary>
        /// <returns></returns>
        Task<GetAutoZeroModeCmdResult> GetAutoZeroModeAsync();

        /// <summary>
        /// Asynchronously Set the auto zero mode for the sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Mode for the zero point calibration</param>
        /// <returns></returns>
        Task<IEECommandResult> SetAutoZeroModeAsync(SetAutoZeroModeCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the filter limit for the sensor TTE210
        /// </summary>
        /// <returns></returns>
        Task<GetFilterLimitCmdResult> GetFilterLimitAsync();

        /// <summary>
        /// Asynchronously Set the filter limit for the sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Settings for the filter limit</param>
        /// <returns></returns>
        Task<IEECommandResult> SetFilterLimitAsync(SetFilterLimitCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the K Factor for the sensor TTE210
        /// </summary>
        /// <returns></returns>
        Task<GetKFactorCmdResult> GetKFactorAsync();

        /// <summary>
        /// Asynchronously Set the K Factor for the sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Settings for the K Factor</param>
        /// <returns></returns>
        Task<IEECommandResult> SetKFactorAsync(SetKFactorCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the medium density for the sensor TTE210
        /// </summary>
        /// <returns></returns>
        Task<GetMediumDensityCmdResult> GetMediumDensityAsync();

        /// <summary>
        /// Asynchronously Set the medium density for the sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Settings for the medium density</param>
        /// <returns></returns>
        Task<IEECommandResult> SetMediumDensityAsync(SetMediumDensityCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the custom modbus map registry for the sensor TTE210
        /// </summary>
        /// <param name="index">Index of custom modbus map</param>
        /// <returns></returns>
        Task<GetCustomModbusMapCmdResult> GetCustomModbusMapAsync(int index);

        /// <summary>
        /// Asynchronously Set the custom modbus map registry for the sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Settings for the mobus map registry</param>
        /// <returns></returns>
        Task<IEECommandResult> SetCustomModbusMapAsync(SetCustomModbusMapCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the range bar state for the sensor TTE210
        /// </summary>
        /// <returns></returns>
        Task<GetRangeBarStateCmdResult> GetRangeBarStateAsync();

        /// <summary>
        /// Asynchronously Set the range bar state for the sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Settings for the range bar state</param>
        /// <returns></returns>
        Task<IEECommandResult> SetRangeBarStateAsync(SetRangeBarStateCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Get the range bar limits for the display
        /// </summary>
        /// <param name="index">Line index of measurand</param>
        /// <returns></returns>
        Task<GetRangeBarLimitsCmdResult> GetRangeBarLimitsAsync(int index);

        /// <summary>
        /// Asynchronously Set the range bar limits for the display
        /// </summary>
        /// <param name="cmdParams">Settings for the range bar limit</param>
        /// <returns></returns>
        Task<IEECommandResult> SetRangeBarLimitsAsync(SetRangeBarLimitsCmdParams cmdParams);

        /// <summary>
        /// The analog bar is the range bar under its older name.
        /// </summary>
        Task<GetRangeBarStateCmdResult> GetAnalogBarStateAsync() => GetRangeBarStateAsync();
        Task<IEECommandResult> SetAnalogBarStateAsync(SetAnalogBarStateCmdParams cmdParams) => SetRangeBarStateAsync(cmdParams);
        Task<GetRangeBarLimitsCmdResult> GetAnalogBarLimitsAsync(int index) => GetRangeBarLimitsAsync(index);
        Task<IEECommandResult> SetAnalogBarLimitsAsync(SetAnalogBarLimitsCmdParams cmdParams) => SetRangeBarLimitsAsync(cmdParams);

        /// <summary>
        /// Asynchronously Switch the device in the bootloader mode
        /// </summary>
        /// <param name="cmdParams">Settings for the bootloader mode</param>
        /// <returns></returns>
        Task<SwitchBootloaderCmdResult> SwitchToBootloaderAsync(SwitchBootloaderCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Start the firmware with the vector table
        /// </summary>
        /// <param name="cmdParams">Async command params for the execution of the
        /// firmware with vector table</param>
        /// <returns></returns>
        Task<IEECommandResult> ExecBootloaderAsync(ExecBootloaderCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Start the fw update
        /// </summary>
        /// <param name="cmdParams">Async command params for the CMD_START_FW_UPDATE</param>
        /// <returns></returns>
        Task<StartFWUpdateCmdResult> StartFWUpdateAsync(StartFWUpdateCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Upload a block of the fw update
        /// </summary>
        /// <param name="cmdParams"></param>
        /// <returns></returns>
        Task<IEECommandResult> UploadFWBlockAsync(UploadBlockCmdParams cmdParams);

        /// <summary>
        /// Asynchronously Send information of the fw update progress
        /// </summary>
        /// <param name="cmdParams"></param>
        /// <returns></returns>
        Task<IEECommandResult> SendFWProgressInfoAsync(SendFWProgressInfoCmdParams cmdParams);

        /// <summary>
        /// Asynchronously End the FW Update
        /// </summary>
        /// <returns></returns>
        Task<EndFWUpdateCmdResult> EndFWUpdateAsync();

        /// <summary>
        /// Asynchronously Send tunneled data
        /// </summary>
        /// <param name="cmdParams"></param>
        /// <returns></returns>
        Task<TunnelCmdResult> TunneledDataAsync(TunnelCmdParams cmdParams);
        
        /// <summary>
        /// Asynchronously wraps an EE31 command in the CMD_TUNN_CMD tunneling protocol.
        /// </summary>
        /// <typeparam name="TEE31CmdResult">The EE31 result type expected from the inner command</typeparam>
        /// <param name="subModuleNr">Submodule number addressed by the wrapper</param>
        /// <param name="busAddr">Bus address addressed by the wrapper</param>
        /// <param name="cmdParams">Inner EE31 command parameters to be tunneled</param>
        /// <returns>Command result of the inner, tunneled EE31 command</returns>
        Task<TEE31CmdResult> TunneledEE31DataAsync<TEE31CmdResult>(byte subModuleNr, byte busAddr, IEECommandParameter cmdParams)

            where TEE31CmdResult : EECmdResultBase, new();

        /// <summary>
        /// Asynchronously Set/Change the pipe diameter
        /// </summary>
        /// <param name="pipeDiameterMm"></param>
        /// <returns></returns>
        Task<IEECommandResult> SetPipeDiameterAsync(float pipeDiameterMm);

        #endregion


        #region Sync Methods

        /// <summary>
        /// Send a command with data
        /// </summary>
        /// <param name="command">The command byte to send</param>
        /// <param name="data">Byte array with parameter data depending on commands</param>
        /// <returns>Command result</returns>
        IEECommandResult SendCommand(byte command, byte[] data);

        /// <summary>
        /// Send a command with parameters
        /// </summary>
        /// <typeparam name="TResult">Type of command result</typeparam>
        /// <param name="command">The command with parameters</param>
        /// <returns>Command result</returns>
        TResult SendCommand<TResult>(EECmdParamBase<TResult> command)
            where TResult : EECmdResultBase, new();

        /// <summary>
        /// Get hardware configuration
        /// </summary>
        GetHardwareConfCmdResult GetHardwareConf();

        /// <summary>
        /// Read parameters (deprecated)
        /// </summary>
        EECmdResultBase ReadParameters(int[] indexes);

        /// <summary>
        /// Bulk read parameters (deprecated)
        /// </summary>
        EECmdResultBase BulkReadParameters();

        /// <summary>
        /// Write parameter (deprecated)
        /// </summary>
        EECmdResultBase WriteParameter(int index, byte[] data);

        /// <summary>
        /// Read memory dump (deprecated)
        /// </summary>
        GetMemoryDumpCmdResult GetMemoryDump(uint memoryOffset, int nrOfBytes);

        /// <summary>
        /// Get RTC
        /// </summary>
        GetRTCCmdResult GetRTC();

        /// <summary>
        /// Set RTC
        /// </summary>
        IEECommandResult SetRTC(SetRTCCmdParams cmdParams);

        /// <summary>
        /// Get log configuration
        /// </summary>
        GetLogConfigCmdResult GetLogConfig();

        /// <summary>
        /// Set log configuration
        /// </summary>
        SetLogConfigCmdResult SetLogConfig(SetLogConfigCmdParams cmdParams);

        /// <summary>
        /// Clear log
        /// </summary>
        ClearLogCmdResult ClearLog();

        /// <summary>
        /// Get log statistics
        /// </summary>
        GetLogStatsCmdResult GetLogStats();
        
        /// <summary>
        /// Init read log data
        /// </summary>
        /// <returns></returns>
        ReadLogDataCmdResult ReadLogDataInit(ReadLogDataCmdParams cmdParams);

        /// <summary>
        /// Continue read log data
        /// </summary>
        /// <returns></returns>
        ReadLogDataCmdResult ReadLogData(bool continueReading = true);

        /// <summary>
        /// Get ethernet adapter configuration
        /// </summary>
        GetEthernetAdapterConfCmdResult GetEthernetAdapterConf(GetEthernetAdapterConfCmdParams cmdParams);

        /// <summary>
        /// Set ethernet adapter configuration
        /// </summary>
        IEECommandResult SetEthernetAdapterConf(SetEthernetAdapterConfCmdParams cmdParams);

        /// <summary>
        /// Get ethernet IPv4 configuration
        /// </summary>
        GetEthernetIPv4ConfCmdResult GetEthernetIPv4Conf(GetEthernetIPv4ConfCmdParams cmdParams);

        /// <summary>
        /// Set ethernet IPv4 configuration
        /// </summary>
        IEECommandResult SetEthernetIPv4Conf(SetEthernetIPv4ConfCmdParams cmdParams);

        /// <summary>
        /// Get ethernet state
        /// </summary>
        GetEthernetStateCmdResult GetEthernetState(GetEthernetStateCmdParams cmdParams);

        /// <summary>
        /// Set ethernet state
        /// </summary>
        IEECommandResult SetEthernetState(SetEthernetStateCmdParams cmdParams);

        /// <summary>
        /// Set model code
        /// </summary>
        IEECommandResult SetModelCode(SetModelCodeCmdParams cmdParams);

        /// <summary>
        /// Get model code
        /// </summary>
        GetModelCodeCmdResult GetModelCode();

        /// <summary>
        /// Set output configuration
        /// </summary>
        IEECommandResult SetOutputConfig(SetOutputConfigCmdParamsBase cmdParams);

        /// <summary>
        /// Get output configuration
        /// </summary>
        GetOutputConfigCmdResult GetOutputConfig(GetOutputConfigCmdParams cmdParams);

        /// <summary>
        /// Authenticate
        /// </summary>
        AuthCmdResult Authenticate(AuthCmdParams cmdParams);

        /// <summary>
        /// Get measurement value variant
        /// </summary>
        GetMeasValueVariantCmdResult GetMeasurementValueVariant(GetMeasValueVariantCmdParams cmdParams);

        /// <summary>
        /// Get model text
        /// </summary>
        GetModelTextCmdResult GetModelText();

        /// <summary>
        /// Get user text
        /// </summary>
        GetUserTextCmdResult GetUserText();

        /// <summary>
        /// Get enabled measurement values
        /// </summary>
        GetEnabledMeasValuesCmdResult GetEnabledMeasValues(MVVariant? variant = null);

        /// <summary>
        /// Get measurement value
        /// </summary>
        GetMeasValueCmdResult GetMeasurementValue(GetMeasValueCmdParams cmdParams);

        /// <summary>
        /// Get hardware code
        /// </summary>
        GetHWCodeCmdResult GetHWCode();

        /// <summary>
        /// Factory reset
        /// </summary>
        IEECommandResult FactoryReset(FactoryResetCmdParams cmdParams);

        /// <summary>
        /// Counter reset
        /// </summary>
        IEECommandResult CounterReset(CounterResetCmdParams cmdParams);

        /// <summary>
        /// Set model text
        /// </summary>
        SetModelTextCmdResult SetModelText(SetModelTextCmdParams cmdParams);

        /// <summary>
        /// Set user text
        /// </summary>
        SetUserTextCmdResult SetUserText(SetUserTextCmdParams cmdParams);

        /// <summary>
        /// Discovery ack
        /// </summary>
        IEECommandResult DiscoveryAck(DiscoveryAckCmdParams cmdParams);

        /// <summary>
        /// Set output voltage
        /// </summary>
        IEECommandResult SetOutputVoltage(SetOutputVoltageCmdParams cmdParams);

        /// <summary>
        /// Set output current
        /// </summary>
        IEECommandResult SetOutputCurrent(SetOutputCurrentCmdParams cmdParams);

        /// <summary>
        /// Set output voltage offset and gain
        /// </summary>
        IEECommandResult SetOutputVoltageOffsetGain(SetOutputVoltageOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Set output current offset and gain
        /// </summary>
        IEECommandResult SetOutputCurrentOffsetGain(SetOutputCurrentOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Set temperature offset and gain
        /// </summary>
        IEECommandResult SetTemperatureOffsetGain(SetTemperatureOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Set humidity offset and gain
        /// </summary>
        IEECommandResult SetHumidityOffsetGain(SetHumidityOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Set bus address
        /// </summary>
        IEECommandResult SetBusAddress(SetBusAddressCmdParams cmdParams);

        /// <summary>
        /// Discovery
        /// </summary>
        DiscoveryCmdResult Discovery(DiscoveryCmdParams cmdParams);

        /// <summary>
        /// Set unit
        /// </summary>
        IEECommandResult SetUnit(SetUnitCmdParams cmdParams);

        /// <summary>
        /// Set OUT1/OUT2 range
        /// </summary>
        IEECommandResult SetOut1Out2Range(SetOut1Out2RangeCmdParams cmdParams);
        /// <summary>
        /// Get OUT1/OUT2 range
        /// </summary>
        GetOut1Out2RangeCmdResult GetOut1Out2Range();

        /// <summary>
        /// Set OUT1/OUT2 MV and range
        /// </summary>
        IEECommandResult SetOut1Out2MVAndRange(SetOut1Out2MVAndRangeCmdParams cmdParams);

        /// <summary>
        /// Get OUT1/OUT2 MV and range
        /// </summary>
        GetOut1Out2MVAndRangeCmdResult GetOut1Out2MVAndRange(GetOut1Out2MVAndRangeCmdParams cmdParams);

        /// <summary>
        /// Set humidity sensor properties
        /// </summary>
        IEECommandResult SetHumiditySensorProperties(SetHumiditySensorPropertiesCmdParams cmdParams);

        /// <summary>
        /// Get humidity sensor properties
        /// </summary>
        GetHumiditySensorPropertiesCmdResult GetHumiditySensorProperties();

        /// <summary>
        /// Set temperature sensor properties
        /// </summary>
        IEECommandResult SetTemperatureSensorProperties(SetTemperatureSensorPropertiesCmdParams cmdParams);

        /// <summary>
        /// Get temperature sensor properties
        /// </summary>
        GetTemperatureSensorPropertiesCmdResult GetTemperatureSensorProperties(GetTemperatureSensorPropertiesCmdParams cmdParams);

        /// <summary>
        /// Trigger auto calibration
        /// </summary>
        IEECommandResult TriggerAutoCal(int autoCalIdx);

        /// <summary>
        /// Set air pressure
        /// </summary>
        IEECommandResult SetAirPressure(SetAirPressureCmdParams cmdParams);

        /// <summary>
        /// Set calibration offset and gain (generic)
        /// </summary>
        IEECommandResult SetCalibrationOffsetGain(SetCalibrationOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Get air pressure
        /// </summary>
        GetAirPressureCmdResult GetAirPressure();

        /// <summary>
        /// Set serial number
        /// </summary>
        SetSerialCmdResult SetSerial(SetSerialCmdParams cmdParams);

        /// <summary>
        /// Get serial number
        /// </summary>
        GetSerialCmdResult GetSerial(GetSerialCmdParams cmdParams);

        /// <summary>
        /// Reset device
        /// </summary>
        ResetCmdResult Reset(ResetCmdMode? resetMode = null);

        /// <summary>
        /// Get firmware revision
        /// </summary>
        GetFirmwareRevCmdResult GetFWVersion(GetFirmwareRevCmdParams cmdParams);

        /// <summary>
        /// Get data
        /// </summary>
        GetDataCmdResult GetData(GetDataCmdParams cmdParams);

        /// <summary>
        /// Get unit
        /// </summary>
        GetUnitCmdResult GetUnit();

        /// <summary>
        /// Get device error list
        /// </summary>
        GetErrorCmdResult GetDeviceErrorList(GetErrorCmdParams cmdParams);

        /// <summary>
        /// Quit device error
        /// </summary>
        IEECommandResult QuitDeviceError(QuitErrorCmdParams cmdParams);

        /// <summary>
        /// Check last command done
        /// </summary>
        IEECommandResult LastCommandDone();

        /// <summary>
        /// Set sensor offset and gain
        /// </summary>
        IEECommandResult SetSensorOffsetGain(SetSensorOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Set sensor resistance offset
        /// </summary>
        IEECommandResult SetSensorResistanceOffset(SetSensorResistanceOffsetCmdParams cmdParams);

        /// <summary>
        /// Get sensor offset and gain
        /// </summary>
        GetSensorOffsetGainCmdResult GetSensorOffsetGain(GetSensorOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Get sensor resistance offset
        /// </summary>
        GetSensorResistanceOffsetCmdResult GetSensorResistanceOffset();

        /// <summary>
        /// Multi-point calibration read
        /// </summary>
        MultiPointCalibrationReadCmdResult MultiPointCalibrationRead(int tableNr, int measurand, int valueNr);

        /// <summary>
        /// Multi-point calibration read size
        /// </summary>
        MultiPointCalibrationReadSizeCmdResult MultiPointCalibrationReadSize(int tableNr, int measurand);

        /// <summary>
        /// Multi-point calibration delete
        /// </summary>
        IEECommandResult MultiPointCalibrationDelete(int mode, int tableNr, int measurand);

        /// <summary>
        /// Multi-point calibration write correction
        /// </summary>
        IEECommandResult MultiPointCalibrationWriteCorrection(int tableNr, int measurand, int valueNr, float baseValue, float correctionValue);

        /// <summary>
        /// Multi-point calibration write reference
        /// </summary>
        IEECommandResult MultiPointCalibrationWriteReference(int tableNr, int measurand, int valueNr, float referenceValue);

        /// <summary>
        /// Set output range and measurement value index
        /// </summary>
        IEECommandResult SetOutputRange(SetOutputRangeCmdParams cmdParams);
        /// <summary>
        /// Get output range and measurement value index
        /// </summary>
        GetOutputRangeCmdResult GetOutputRange(GetOutputRangeCmdParams cmdParams);

        /// <summary>
        /// Set parameter A and B
        /// </summary>
        IEECommandResult SetParamAB(float paramA, float paramB);

        /// <summary>
        /// Get parameter A and B
        /// </summary>
        GetParamABCmdResult GetParamAB();

        /// <summary>
        /// Set oil description
        /// </summary>
        IEECommandResult SetOilDescription(string oilDescription);

        /// <summary>
        /// Get oil description length
        /// </summary>
        GetOilDescriptionLenCmdResult GetOilDescriptionLength();

        /// <summary>
        /// Get oil description
        /// </summary>
        GetOilDescriptionCmdResult GetOilDescription();

        /// <summary>
        /// Set display mode
        /// </summary>
        IEECommandResult SetDisplayMode(SetDisplayModeCmdParams cmdParams);

        /// <summary>
        /// Get display mode
        /// </summary>
        GetDisplayModeCmdResult GetDisplayMode();

        /// <summary>
        /// Get jumper state
        /// </summary>
        GetJumperCmdResult GetJumper();

        /// <summary>
        /// Set switch off value
        /// </summary>
        IEECommandResult SetSwitchOffValue(int measurandIndex, float switchOffValue, float hysteresis, int output = 0, MVVariant? variant = null);

        /// <summary>
        /// Get switch off value
        /// </summary>
        GetSwitchOffValueResult GetSwitchOffValue(int measurandIndex, int output = 0);

        /// <summary>
        /// Get calibration offset and gain
        /// </summary>
        GetCalibrationOffsetGainCmdResult GetCalibrationOffsetGain(GetCalibrationOffsetGainCmdParams cmdParams);

        /// <summary>
        /// Set factory limits
        /// </summary>
        IEECommandResult SetFactoryLimits(SetFactoryLimitsCmdParams cmdParams);

        /// <summary>
        /// Get factory limits
        /// </summary>
        GetFactoryLimitsCmdResult GetFactoryLimits(GetFactoryLimitsCmdParams cmdParams);

        /// <summary>
        /// Get mode configuration
        /// </summary>
        GetModeConfCmdResult GetModeConf(GetModeConfCmdParams cmdParams);

        /// <summary>
        /// Set mode configuration
        /// </summary>
        IEECommandResult SetModeConf(SetModeConfCmdParams cmdParams);

        /// <summary>
        /// Get time configuration
        /// </summary>
        GetTimeConfCmdResult GetTimeConf(int index);

        /// <summary>
        /// Set time configuration
        /// </summary>
        IEECommandResult SetTimeConf(int index, EE31Value value);

        /// <summary>
        /// Get display details
        /// </summary>
        GetDisplayDetailsCmdResult GetDisplayDetails();

        /// <summary>
        /// Set display details
        /// </summary>
        SetDisplayDetailsCmdResult SetDisplayDetails(SetDisplayDetailsCmdParams cmdParams);

        /// <summary>
        /// Set calibration date
        /// </summary>
        IEECommandResult SetCalibrationDate(SetCalibrationDateCmdParams cmdParams);

        /// <summary>
        /// Get calibration date
        /// </summary>
        GetCalibrationDateCmdResult GetCalibrationDate(GetCalibrationDateCmdParams cmdParams);

        /// <summary>
        /// Set communication parameters
        /// </summary>
        SetCommunicationParamsCmdResult SetCommunicationParams(ComParamBits_Baudrate baudRate, ComParamBits_Data dataBits,
            ComParamBits_Parity parity, ComParamBits_Stop stopBits, byte? portNr = null, ComParamMode? mode = null);

        /// <summary>
        /// Get communication parameters
        /// </summary>
        GetCommunicationParamsCmdResult GetCommunicationParams(byte? portNr = null);

        /// <summary>
        /// Set default bus protocol
        /// </summary>
        IEECommandResult SetDefaultBusProtocol(BusProtocolType protocolID, byte? portNr = null);

        /// <summary>
        /// Get default Bus-Protocol
        /// </summary>
        /// <param name="portNr"></param>
        /// <returns></returns>
        GetDefaultBusProtCmdResult GetDefaultBusProtocol(byte? portNr = null);

        /// <summary>
        /// Get constant value
        /// </summary>
        GetConstantValueCmdResult GetConstantValue(GetConstantValueCmdParams cmdParams);

        /// <summary>
        /// Set constant value
        /// </summary>
        IEECommandResult SetConstantValue(SetConstantValueCmdParamsBase cmdParams);

        /// <summary>
        /// Get supported parameters
        /// </summary>
        GetSupportedParamsCmdResult GetSupportedParams(GetSupportedParamsCmdParams cmdParams);

        /// <summary>
        /// Get arc configuration
        /// </summary>
        GetArcParameterCmdResult GetArcConfig(GetArcParameterCmdParams cmdParams);

        /// <summary>
        /// Set arc configuration
        /// </summary>
        IEECommandResult SetArcConfig(SetArcParameterCmdParams cmdParams);

        /// <summary>
        /// Get data point configuration
        /// </summary>
        GetDataPointConfigCmdResult GetDataPointConfig(GetDataPointConfigCmdParams cmdParams);

        /// <summary>
        /// Set data point configuration
        /// </summary>
        IEECommandResult SetDataPointConfig(SetDataPointConfigCmdParams cmdParams);

        /// <summary>
        /// Get display date format
        /// </summary>
        GetDateFormatCmdResult GetDateFormat();

        /// <summary>
        /// Set display date format
        /// </summary>
        IEECommandResult SetDateFormat(SetDateFormatCmdParams cmdParams);

        /// <summary>
        /// Get current display window configuration
        /// </summary>
        GetDisplayConfigCmdResult GetDisplayWindowConfig();

        /// <summary>
        /// Set current display window configuration
        /// </summary>
        IEECommandResult SetDisplayWindowConfig(SetDisplayConfigCmdParams cmdParams);

        /// <summary>
        /// Get display configuration for measurement slot
        /// </summary>
        GetDisplaySlotConfigCmdResult GetDisplayWindowSlotConfig(GetDisplaySlotConfigCmdParams cmdParams);

        /// <summary>
        /// Set display configuration for measurement slot
        /// </summary>
        IEECommandResult SetDisplayWindowSlotConfig(SetDisplaySlotConfigCmdParams cmdParams);

        /// <summary>
        /// Get probe configuration
        /// </summary>
        GetProbeConfigCmdResult GetProbeConfig(GetProbeConfigCmdParams cmdParams);

        /// <summary>
        /// Set probe configuration
        /// </summary>
        IEECommandResult SetProbeConfig(SetProbeConfigCmdParams cmdParams);

        /// <summary>
        /// Get current condensation guard configuration
        /// </summary>
        GetCondensationGuardParameterCmdResult GetCondensationGuardConfig();

        /// <summary>
        /// Set condensation guard configuration for sensor profibe 104
        /// </summary>
        IEECommandResult SetCondensationGuardConfig(SetCondensationGuardParameterCmdParams cmdParams);

        /// <summary>
        /// Get condensation guard setpoint for tte22x
        /// </summary>
        GetCondensationGuardSetPointCmdResult GetCondensationGuardSetPoint();

        /// <summary>
        /// Set condensation guard setpoint for tte22x
        /// </summary>
        IEECommandResult SetCondensationGuardSetPoint(float setPointRH);

        /// <summary>
        /// Get sensor detection setting for tte22x
        /// </summary>
        GetSensorDiscoveryCmdResult GetSensorDiscovery();

        /// <summary>
        /// Set sensor detection setting for tte22x
        /// </summary>
        IEECommandResult SetSensorDiscovery(SetSensorDiscoveryCmdParams cmdParams);

        /// <summary>
        /// Get screen visibility for user defined display
        /// </summary>
        GetStatusBarVisCmdResult GetStatusBarVis();

        /// <summary>
        /// Set screen visibility for user defined display
        /// </summary>
        IEECommandResult SetStatusBarVis(SetStatusBarVisCmdParams cmdParams);

        /// <summary>
        /// Get time format
        /// </summary>
        GetTimeFormatCmdResult GetTimeFormat();

        /// <summary>
        /// Set time format
        /// </summary>
        IEECommandResult SetTimeFormat(SetTimeFormatCmdParams cmdParams);
        
        /// <summary>
        /// Get MAC address of wireless module
        /// </summary>
        /// <returns></returns>
        GetWirelessMACCmdResult GetWirelessMACAddr();
        
        /// <summary>
        /// Set MAC address of wireless module
        /// </summary>
        /// <returns></returns>
        IEECommandResult SetWirelessMACAddr(SetWirelessMACCmdParams cmdParams);

        /// <summary>
        /// Get maximum idle time for wireless module
        /// </summary>
        /// <returns></returns>
        GetWirelessMaxIdleTimeCmdResult GetWirelessMaxIdleTime();

        /// <summary>
        /// Set maximum idle time for wireless module
        /// </summary>
        /// <returns></returns>
        IEECommandResult SetWirelessMaxIdleTime(SetWirelessMaxIdleTimeCmdParams cmdParams);
        
        /// <summary>
        /// Set the Modbus Map value
        /// </summary>
        /// <returns></returns>
        IEECommandResult SetModbusMapValue(SetModbusMapValueCmdParams cmdParams);

        /// <summary>
        /// Get the CANOoen Baudrate 
        /// </summary>
        /// <returns></returns>
        GetCANopenBaudrateCmdResult GetCANopenBaudrate();

        /// <summary>
        /// Set the CANOoen Baudrate 
        /// </summary>
        /// <returns></returns>
        IEECommandResult SetCANopenBaudrate(int baud);
        
        /// <summary>
        /// Get reference temperature and pressure
        /// </summary>
        /// <returns></returns>
        GetRefTempAndPressureCmdResult GetRefTempAndPressure();
        
        /// <summary>
        /// Set reference temperature and pressure
        /// </summary>
        /// <param name="refTempC">Temperature in Celsius</param>
        /// <param name="refPresMbar">Pressure in mbar</param>
        /// <returns></returns>
        IEECommandResult SetRefTempAndPressure(float refTempC, float refPresMbar);

        /// <summary>
        /// Get process pressure from sensor TTE319
        /// </summary>
        /// <returns></returns>
        GetProcessPressureCmdResult GetProcessPressure();

        /// <summary>
        /// Set process pressure to sensor TTE319
        /// </summary>
        /// <param name="presMbar">Pressure in mbar</param>
        /// <returns></returns>
        IEECommandResult SetProcessPressure(float presMbar);

        /// <summary>
        /// Get pipe diameter
        /// </summary>
        /// <param name="factoryData">Read factory data with the calibation</param>
        /// <returns></returns>
        GetPipeDiameterCmdResult GetPipeDiameter(bool factoryData = false);

        /// <summary>
        /// Get sensor status indication
        /// </summary>
        /// <returns></returns>
        GetStatusIndicationCmdResult GetStatusIndication();

        /// <summary>
        /// Set sensor status indication
        /// </summary>
        /// <param name="setOn">Set indication on or off</param>
        /// <returns></returns>
        IEECommandResult SetStatusIndication(bool setOn);

        /// <summary>
        /// Get laminar flow state range
        /// </summary>
        /// <param name="measurandIndex"></param>
        /// <returns></returns>
        GetLaminarFlowStateRangeCmdResult GetLaminarFlowStateRange(int measurandIndex);

        /// <summary>
        /// Set laminar flow state range
        /// </summary>
        /// <param name="measurandIndex"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        IEECommandResult SetLaminarFlowStateRange(int measurandIndex, float minValue, float maxValue);

        /// <summary>
        /// Get BACnet Device ID for ethernet firmware TDE219EA
        /// </summary>
        /// <returns></returns>
        GetBACnetDeviceIDCmdResult GetBACnetDeviceID();

        /// <summary>
        /// Set BACnet Device ID for ethernet firmware TDE219EA
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        IEECommandResult SetBACnetDeviceID(uint deviceID);

        /// <summary>
        /// Get area cross section for sensor TTE210
        /// </summary>
        /// <returns></returns>
        GetAreaCrossSectionCmdResult GetAreaCrossSection();

        /// <summary>
        /// Set area cross section for sensor TTE210
        /// </summary>
        /// <param name="cmdParams"></param>
        /// <returns></returns>
        IEECommandResult SetAreaCrossSection(SetAreaCrossSectionCmdParams cmdParams);

        /// <summary>
        /// Get auto zero interval for sensor TTE210
        /// </summary>
        /// <returns></returns>
        GetAutoZeroIntervalCmdResult GetAutoZeroInterval();

        /// <summary>
        /// Set auto zero interval for sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Maximum number of minuntes between two zero point calibrations</param>
        /// <returns></returns>
        IEECommandResult SetAutoZeroInterval(SetAutoZeroIntervalCmdParams cmdParams);

        /// <summary>
        /// Get auto zero Mode for sensor TTE210
        /// </summary>
        /// <returns></returns>
        GetAutoZeroModeCmdResult GetAutoZeroMode();

        /// <summary>
        /// Set auto zero mode for sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Mode for the zero point calibration</param>
        /// <returns></returns>
        IEECommandResult SetAutoZeroMode(SetAutoZeroModeCmdParams cmdParams);

        /// <summary>
        /// Get filter limit for sensor TTE210
        /// </summary>
        /// <returns></returns>
        GetFilterLimitCmdResult GetFilterLimit();

        /// <summary>
        /// Set filter limit for sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Settings for the filter limit</param>
        /// <returns></returns>
        IEECommandResult SetFilterLimit(SetFilterLimitCmdParams cmdParams);

        /// <summary>
        /// Get K Factor for sensor TTE210
        /// </summary>
        /// <returns></returns>
        GetKFactorCmdResult GetKFactor();

        /// <summary>
        /// Set K Factor for sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Settings for the K Factor</param>
        /// <returns></returns>
        IEECommandResult SetKFactor(SetKFactorCmdParams cmdParams);

        /// <summary>
        /// Get medium density for sensor TTE210
        /// </summary>
        /// <returns></returns>
        GetMediumDensityCmdResult GetMediumDensity();

        /// <summary>
        /// Set medium density for sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Settings for the medium density</param>
        /// <returns></returns>
        IEECommandResult SetMediumDensity(SetMediumDensityCmdParams cmdParams);

        /// <summary>
        /// Get custom modbus map registry for sensor TTE210
        /// </summary>
        /// <param name="index">Index of custom modbus map</param>
        /// <returns></returns>
        GetCustomModbusMapCmdResult GetCustomModbusMap(int index);

        /// <summary>
        /// Set custom modbus map registry for sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Settings for the mobus map registry</param>
        /// <returns></returns>
        IEECommandResult SetCustomModbusMap(SetCustomModbusMapCmdParams cmdParams);

        /// <summary>
        /// Get range bar state for sensor TTE210
        /// </summary>
        /// <returns></returns>
        GetRangeBarStateCmdResult GetRangeBarState();

        /// <summary>
        /// Set range bar state for sensor TTE210
        /// </summary>
        /// <param name="cmdParams">Settings for the range bar state</param>
        /// <returns></returns>
        IEECommandResult SetRangeBarState(SetRangeBarStateCmdParams cmdParams);

        /// <summary>
        /// Get range bar limits for display
        /// </summary>
        /// <param name="index">Line index of measurand</param>
        /// <returns></returns>
        GetRangeBarLimitsCmdResult GetRangeBarLimits(int index);

        /// <summary>
        /// Set range bar limits for display
        /// </summary>
        /// <param name="cmdParams">Settings for the range bar limit</param>
        /// <returns></returns>
        IEECommandResult SetRangeBarLimits(SetRangeBarLimitsCmdParams cmdParams);
        
        /// <summary>
        /// Switch device in bootloader mode
        /// </summary>
        /// <param name="cmdParams">Settings for the bootloader mode</param>
        /// <returns></returns>
        SwitchBootloaderCmdResult SwitchToBootloader(SwitchBootloaderCmdParams cmdParams);

        /// <summary>
        /// Start firmware with vector table
        /// </summary>
        /// <param name="cmdParams">Command params for the execution of the
        /// firmware with vector table</param>
        /// <returns></returns>
        IEECommandResult ExecBootloader(ExecBootloaderCmdParams cmdParams);

        /// <summary>
        /// Start fw update
        /// </summary>
        /// <param name="cmdParams">Command params for the CMD_START_FW_UPDATE</param>
        /// <returns></returns>
        StartFWUpdateCmdResult StartFWUpdate(StartFWUpdateCmdParams cmdParams);

        /// <summary>
        /// Upload a block of fw update
        /// </summary>
        /// <param name="cmdParams"></param>
        /// <returns></returns>
        IEECommandResult UploadFWBlock(UploadBlockCmdParams cmdParams);

        /// <summary>
        /// Send information of fw update progress
        /// </summary>
        /// <param name="cmdParams"></param>
        /// <returns></returns>
        IEECommandResult SendFWProgressInfo(SendFWProgressInfoCmdParams cmdParams);

        /// <summary>
        /// End the FW Update
        /// </summary>
        /// <returns></returns>
        EndFWUpdateCmdResult EndFWUpdate();

        /// <summary>
        /// Send tunneled data
        /// </summary>
        /// <param name="cmdParams"></param>
        /// <returns></returns>
        TunnelCmdResult TunneledData(TunnelCmdParams cmdParams);
        
        /// <summary>
        /// Wraps an EE31 command in the CMD_TUNN_CMD tunneling protocol and returns the
        /// inner command's result.
        /// </summary>
        /// <typeparam name="TEE31CmdResult">The EE31 result type expected from the inner command</typeparam>
        /// <param name="subModuleNr">Submodule number addressed by the wrapper</param>
        /// <param name="busAddr">Bus address addressed by the wrapper</param>
        /// <param name="cmdParams">Inner EE31 command parameters to be tunneled</param>
        /// <returns>Command result of the inner, tunneled EE31 command</returns>
        TEE31CmdResult TunneledEE31Data<TEE31CmdResult>(byte subModuleNr, byte busAddr, IEECommandParameter cmdParams)

            where TEE31CmdResult : EECmdResultBase, new();

        /// <summary>
        /// Set/Change pipe diameter
        /// </summary>
        /// <param name="pipeDiameterMm"></param>
        /// <returns></returns>
        IEECommandResult SetPipeDiameter(float pipeDiameterMm);

        #endregion
    }
}
