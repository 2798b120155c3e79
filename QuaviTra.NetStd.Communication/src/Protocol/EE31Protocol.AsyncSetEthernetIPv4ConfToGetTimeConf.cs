using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using Microsoft.Extensions.Logging;

namespace QuaviTra.NetStd.Communication.Protocol;

internal partial class EE31Protocol : IEE31Protocol, IEECommProtocol
{
    #region public methods - Communication

    /// <summary>
    ///   <para>Setzt die Ethernet-IP-Konfiguration des Gerätes.</para>
    /// </summary>
    /// <param name="cmdParams">Die Ethernet-IP-Konfigurationsparameter (z. B. IP-Adresse, DHCP-Aktivierung,...).</param>
    public async Task<IEECommandResult> SetEthernetIPv4ConfAsync(SetEthernetIPv4ConfCmdParams cmdParams)
    {
        // The IP configuration is sent as-is, so any validation of addresses or the DHCP flag is
        // left to the command parameters or the device.
        return await ExecuteAsync<SetEthernetIPv4ConfCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>(De)Aktiviert die Ethernet-Schnittstelle.</para>
    ///   <para>Ein Neustart des Gerätes ist nach der Änderung notwendig um diese zu übernehmen.</para>
    /// </summary>
    public async Task<IEECommandResult> SetEthernetStateAsync(SetEthernetStateCmdParams cmdParams)
    {
        // A device restart is needed before the new Ethernet state takes effect. A successful
        // result only confirms that the device accepted the setting.
        return await ExecuteAsync<SetEthernetStateCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt Offset und Gain eines Sensors.</para>
    /// </summary>
    /// <param name="cmdParams">Die Offset-Gain-Parameter des Sensors.</param>
    public async Task<IEECommandResult> SetSensorOffsetGainAsync(SetSensorOffsetGainCmdParams cmdParams)
    {
        return await ExecuteAsync<SetSensorOffsetGainCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt die Konfiguration für den Feuchtigkeitssensor.</para>
    /// </summary>
    /// <param name="cmdParams">Die Eigenschaften des Feuchtigkeitssensors, z. B. Herstellungscode, Anzahl der Einheiten,...</param>
    public async Task<IEECommandResult> SetHumiditySensorPropertiesAsync(SetHumiditySensorPropertiesCmdParams cmdParams)
    {
        return await ExecuteAsync<SetHumiditySensorPropertiesCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt die Konfiguration für die Logfunktion des Gerätes.</para>
    /// </summary>
    /// <param name="cmdParams">Die Parameter für die Logfunktion (z. B. Aktivieren, Logger-Typ, Zeitintervall,...)</param>
    public async Task<SetLogConfigCmdResult> SetLogConfigAsync(SetLogConfigCmdParams cmdParams)
    {
        return await ExecuteAsync<SetLogConfigCmdParams, SetLogConfigCmdResult>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt die Betriebsart des Gerätes.</para>
    /// </summary>
    /// <param name="cmdParams">Die Betriebsart, die eingestellt werden soll.</param>
    public async Task<IEECommandResult> SetModeConfAsync(SetModeConfCmdParams cmdParams)
    {
        return await ExecuteAsync<SetModeConfCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Sets the output1/output2 min/max value and output1/output2 min/max range.</para>
    /// </summary>
    public async Task<IEECommandResult> SetOut1Out2MVAndRangeAsync(SetOut1Out2MVAndRangeCmdParams cmdParams)
    {
        return await ExecuteAsync<SetOut1Out2MVAndRangeCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Set output1/output2 min. and max. range.</para>
    /// </summary>
    public async Task<IEECommandResult> SetOut1Out2RangeAsync(SetOut1Out2RangeCmdParams cmdParams)
    {
        return await ExecuteAsync<SetOut1Out2RangeCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt die Konfiguration des Ausgangs.</para>
    /// </summary>
    /// <param name="cmdParams">Die Ausgangskonfiguration (z. B. 4..20 mA oder 0..10 V,...)</param>
    public async Task<IEECommandResult> SetOutputConfigAsync(SetOutputConfigCmdParamsBase cmdParams)
    {
        return await ExecuteAsync<SetOutputConfigCmdParamsBase, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Sets the min. and max. output range.</para>
    /// </summary>
    public async Task<IEECommandResult> SetOutputRangeAsync(SetOutputRangeCmdParams cmdParams)
    {
        return await ExecuteAsync<SetOutputRangeCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt die Kommunikationsparameter des internen und der Schnittstellen.</para>
    /// </summary>
    /// <param name="baudRate">Die Datentransferrate (siehe <see cref="ComParamBits_Baudrate"/>).</param>
    /// <param name="dataBits">Die Anzahl der Datenbits (siehe <see cref="ComParamBits_Data"/>).</param>
    /// <param name="parity">Die Paritätsbeschreibung (siehe <see cref="ComParamBits_Parity"/>).</param>
    /// <param name="stopBits">Die Anzahl der Stoppbits (siehe <see cref="ComParamBits_Stop"/>).</param>
    /// <param name="portNr">Schnittstellennummer: <para>0 = Interner (nur Anzeige),</para>
    ///   <para>1 = RS-485 (nur Modbus),</para>
    ///   <para>2 = RS-232 (EE-serial),</para>
    ///   <para>3 = USB</para>
    /// </param>
    /// <param name="mode"><para>Die Kommunikationsprotokollart (siehe auch <see cref="ComParamMode"/>):</para>
    ///   <para>0 = EE-Seriell,</para>
    ///   <para>1 = Easy-Seriell,</para>
    ///   <para>2 = Modbus</para>
    /// </param>
    public async Task<SetCommunicationParamsCmdResult> SetCommunicationParamsAsync(ComParamBits_Baudrate baudRate
        , ComParamBits_Data dataBits, ComParamBits_Parity parity, ComParamBits_Stop stopBits, byte? portNr = null
        , ComParamMode? mode = null)
    {
        // All four bit fields are OR-ed into one byte, so each enum must occupy its own bit range;
        // overlapping values would silently merge settings.
        var temp = new List<byte> { (byte)((byte)baudRate | (byte)dataBits | (byte)parity | (byte)stopBits) };
        // The payload is 1, 2 or 3 bytes. The mode byte is only sent together with a port number,
        // because the device reads bytes by position. A mode given without a port is dropped.
        if (portNr.HasValue && mode.HasValue)
        {
            temp.Add(portNr.Value);
            temp.Add((byte)mode);
        }
        else if (portNr.HasValue)
            temp.Add(portNr.Value);

        // Command 226 with sub-code 2. For example, port 2 with mode 0 gives the payload [bits, 2,
        // 0], while no port gives just [bits].
        return await ExecuteAsync<EECmdParamBase, SetCommunicationParamsCmdResult>(new(226, 2, temp.ToArray()));
    }

    /// <summary>
    ///   <para>Setzt die Konfiguration für den Temperaturbereich.</para>
    /// </summary>
    /// <param name="cmdParams">Die Eigenschaften für die Temperaturerfassung, z. B. Sensortyp, Anzahl der Sensoren,...</param>
    public async Task<IEECommandResult> SetProbeConfigAsync(SetProbeConfigCmdParams cmdParams)
    {
        return await ExecuteAsync<SetProbeConfigCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Liest die Eigenschaften der Condensation-Guard-Funktion aus.</para>
    /// </summary>
    public async Task<GetCondensationGuardParameterCmdResult> GetCondensationGuardConfigAsync()
    {
        return await ExecuteAsync<GetCondensationGuardParameterCmdParams, GetCondensationGuardParameterCmdResult>(new());
    }

    /// <summary>
    ///   <para>Setzt die Eigenschaften der Condensation-Guard-Funktion.</para>
    /// </summary>
    /// <param name="cmdParams">Die Condensation-Guard-Parameter für die Konfiguration (z. B. Aktivierung, Gate-Pin, Histerese,...).</param>
    public async Task<IEECommandResult> SetCondensationGuardConfigAsync(SetCondensationGuardParameterCmdParams cmdParams)
    {
        return await ExecuteAsync<SetCondensationGuardParameterCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Liest den Condensation-Guard-Sollwert (relative Feuchtigkeit) aus.</para>
    /// </summary>
    public async Task<GetCondensationGuardSetPointCmdResult> GetCondensationGuardSetPointAsync()
    {
        return await ExecuteAsync<GetCondensationGuardSetPointCmdParams, GetCondensationGuardSetPointCmdResult>(new());
    }

    /// <summary>
    ///   <para>Schreibt den Condensation-Guard-Sollwert (relative Feuchtigkeit).</para>
    /// </summary>
    /// <param name="setPointRH">Der Sollwert der relativen Feuchtigkeit [in Prozent].</param>
    public async Task<IEECommandResult> SetCondensationGuardSetPointAsync(float setPointRH)
    {
        // The set point is in percent relative humidity and is wrapped into its parameter object
        // here. Range checking is done by that object or by the device.
        return await ExecuteAsync<SetCondensationGuardSetPointCmdParams, EECmdResultBase>(new(setPointRH));
    }

    /// <summary>
    ///   <para>Setzt die Echtzeituhr.</para>
    /// </summary>
    /// <param name="cmdParams">Die Datums- und Zeitparameter.</param>
    public async Task<IEECommandResult> SetRTCAsync(SetRTCCmdParams cmdParams)
    {
        return await ExecuteAsync<SetRTCCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt die Seriennummer des Gerätes.</para>
    /// </summary>
    /// <param name="cmdParams">Die Seriennummer.</param>
    public async Task<SetSerialCmdResult> SetSerialAsync(SetSerialCmdParams cmdParams)
    {
        return await ExecuteAsync<SetSerialCmdParams, SetSerialCmdResult>(cmdParams);
    }

    /// <summary>
    ///   <para>Ausblenden/einblenden der Statusanzeigen im Display.</para>
    /// </summary>
    /// <param name="cmdParams">Die Art der Anzeige (Anzeigen, Messintervall, ...).</param>
    public async Task<IEECommandResult> SetStatusBarVisAsync(SetStatusBarVisCmdParams cmdParams)
    {
        return await ExecuteAsync<SetStatusBarVisCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzen der Temperatursensoreigenschaften (Offset).</para>
    /// </summary>
    /// <param name="cmdParams">Die Temperatursensoreigenschaften.</param>
    public async Task<IEECommandResult> SetTemperatureSensorPropertiesAsync(SetTemperatureSensorPropertiesCmdParams cmdParams)
    {
        return await ExecuteAsync<SetTemperatureSensorPropertiesCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt den Resistanz-Offset des angegebenen Sensors.</para>
    /// </summary>
    public async Task<IEECommandResult> SetSensorResistanceOffsetAsync(SetSensorResistanceOffsetCmdParams cmdParams)
    {
        return await ExecuteAsync<SetSensorResistanceOffsetCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt das Zeitformat.</para>
    /// </summary>
    /// <param name="cmdParams">Das Zeitformat.</param>
    public async Task<IEECommandResult> SetTimeFormatAsync(SetTimeFormatCmdParams cmdParams)
    {
        return await ExecuteAsync<SetTimeFormatCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt die Konfiguration für das Einheitensystem.</para>
    /// </summary>
    /// <param name="cmdParams">Die Eigenschaften des Einheitensystems (z. B. Druck, Temperatur, Masse, Länge).</param>
    public async Task<IEECommandResult> SetUnitAsync(SetUnitCmdParams cmdParams)
    {
        return await ExecuteAsync<SetUnitCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt die Probenbezeichnung.</para>
    /// </summary>
    /// <param name="cmdParams">Der Text.</param>
    public async Task<SetUserTextCmdResult> SetUserTextAsync(SetUserTextCmdParams cmdParams)
    {
        return await ExecuteAsync<SetUserTextCmdParams, SetUserTextCmdResult>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt die Wireless-MAC-Adresse.</para>
    /// </summary>
    public async Task<IEECommandResult> SetWirelessMACAddrAsync(SetWirelessMACCmdParams cmdParams)
    {
        return await ExecuteAsync<SetWirelessMACCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt die maximale Wireless-Leerlaufzeit.</para>
    /// </summary>
    public async Task<IEECommandResult> SetWirelessMaxIdleTimeAsync(SetWirelessMaxIdleTimeCmdParams cmdParams)
    {
        return await ExecuteAsync<SetWirelessMaxIdleTimeCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Startet den Firmware-Update-Vorgang.</para>
    /// </summary>
    /// <param name="cmdParams">Das Firmware-Update-Startkommando.</param>
    public async Task<StartFWUpdateCmdResult> StartFWUpdateAsync(StartFWUpdateCmdParams cmdParams)
    {
        // Starting a firmware update should precede the block uploads. Blocks are sent one by one
        // through UploadFWBlockAsync.
        return await ExecuteAsync<StartFWUpdateCmdParams, StartFWUpdateCmdResult>(cmdParams);
    }

    /// <summary>
    ///   <para>Wechselt in den Bootloader-Modus</para>
    /// </summary>
    public async Task<SwitchBootloaderCmdResult> SwitchToBootloaderAsync(SwitchBootloaderCmdParams cmdParams)
    {
        // After switching to the bootloader, the device may answer only bootloader-level commands
        // until it is reset.
        return await ExecuteAsync<SwitchBootloaderCmdParams, SwitchBootloaderCmdResult>(cmdParams);
    }

    /// <summary>
    ///   <para>Lädt einen Block der Firmware im Firmware-Update-Vorgang zum Gerät.</para>
    /// </summary>
    /// <param name="cmdParams">Der hochzuladende Block.</param>
    public async Task<IEECommandResult> UploadFWBlockAsync(UploadBlockCmdParams cmdParams)
    {
        // Firmware blocks run through a dedicated command object instead of the generic
        // ExecuteAsync. A new instance is created for every block, so no state carries over from
        // one block to the next.
        var tmpCmd = new UploadBlockCmd();
        return await tmpCmd.ExecuteAsync(this, cmdParams);
    }

    /// <summary>
    ///   <para>Ruft die Eigenschaften abfragen, welche der angeschlossenen Sensoren für die Messung verwendet werden.</para>
    /// </summary>
    public async Task<GetSensorDiscoveryCmdResult> GetSensorDiscoveryAsync()
    {
        return await ExecuteAsync<GetSensorDiscoveryCmdParams, GetSensorDiscoveryCmdResult>(new());
    }

    /// <summary>
    ///   <para>Setzt die Eigenschaften, welche der angeschlossenen Sensoren für die Messung verwendet werden.</para>
    ///   <para>Nach dem Setzen der Eigenschaften muss ein Neustart des Gerätes erfolgen, damit diese übernommen werden.</para>
    /// </summary>
    /// <param name="cmdParams">Die Eigenschaften, welche der angeschlossenen Sensoren für die Messung verwendet werden sollen.</param>
    public async Task<IEECommandResult> SetSensorDiscoveryAsync(SetSensorDiscoveryCmdParams cmdParams)
    {
        // As with the Ethernet state, the sensor discovery settings only apply after a device
        // restart.
        return await ExecuteAsync<SetSensorDiscoveryCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt die Ausgangsspannung.</para>
    /// </summary>
    public async Task<IEECommandResult> SetOutputVoltageAsync(SetOutputVoltageCmdParams cmdParams)
    {
        return await ExecuteAsync<SetOutputVoltageCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt den Ausgangsstrom.</para>
    /// </summary>
    public async Task<IEECommandResult> SetOutputCurrentAsync(SetOutputCurrentCmdParams cmdParams)
    {
        return await ExecuteAsync<SetOutputCurrentCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt den Ausgangsspannungs-Offset-Gain-Wert für den angegebenen Kanal.</para>
    /// </summary>
    public async Task<IEECommandResult> SetOutputVoltageOffsetGainAsync(SetOutputVoltageOffsetGainCmdParams cmdParams)
    {
        return await ExecuteAsync<SetOutputVoltageOffsetGainCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt den Ausgangsstrom-Offset-Gain-Wert für den angegebenen Kanal.</para>
    /// </summary>
    public async Task<IEECommandResult> SetOutputCurrentOffsetGainAsync(SetOutputCurrentOffsetGainCmdParams cmdParams)
    {
        return await ExecuteAsync<SetOutputCurrentOffsetGainCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt den Temperatur-Offset-Gain-Wert für den angegebenen Sensor.</para>
    /// </summary>
    public async Task<IEECommandResult> SetTemperatureOffsetGainAsync(SetTemperatureOffsetGainCmdParams cmdParams)
    {
        return await ExecuteAsync<SetTemperatureOffsetGainCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt den Feuchte-Offset-Gain-Wert für den angegebenen Sensor.</para>
    /// </summary>
    public async Task<IEECommandResult> SetHumidityOffsetGainAsync(SetHumidityOffsetGainCmdParams cmdParams)
    {
        return await ExecuteAsync<SetHumidityOffsetGainCmdParams, EECmdResultBase>(cmdParams);
    }
    
    /// <summary>
    ///   <para>Liest die Kalibrations-Werte aus.</para>
    /// </summary>
    public async Task<MultiPointCalibrationReadCmdResult> MultiPointCalibrationReadAsync(int tableNr, int measurand, int valueNr)
    {
        // Command 136 is shared by all multi-point calibration calls, and the first byte selects
        // the operation. Here 0x00 means read and is followed by table, measurand and value index.
        // Convert.ToByte throws OverflowException for values outside 0..255, so the command is
        // never sent with an out-of-range argument.
        return await ExecuteAsync<EECmdParamBase, MultiPointCalibrationReadCmdResult>(new(136,
            [
                0x00,
                Convert.ToByte(tableNr),
                Convert.ToByte(measurand),
                Convert.ToByte(valueNr)
            ]));
    }

    /// <summary>
    ///   <para>Liest die Kalibrier-Tabellengröße aus.</para>
    /// </summary>
    public async Task<MultiPointCalibrationReadSizeCmdResult> MultiPointCalibrationReadSizeAsync(int tableNr, int measurand)
    {
        // The first byte 0xFE selects the table-size query on command 136. Unlike the read call it
        // has no value index, so the payload is 3 bytes.
        return await ExecuteAsync<EECmdParamBase, MultiPointCalibrationReadSizeCmdResult>(new(136,
            [
                0xFE,
                Convert.ToByte(tableNr),
                Convert.ToByte(measurand)
            ]));
    }

    /// <summary>
    ///   <para>Löscht die Kalibrations-Tabelle.</para>
    /// </summary>
    public async Task<IEECommandResult> MultiPointCalibrationDeleteAsync(int mode, int tableNr, int measurand)
    {
        // Here the caller supplies the operation byte itself, so the mode must be a delete
        // selector of command 136. Passing 0x00, 1, 2 or 0xFE would run read, write or size
        // instead. The trailing 0x00 pads the payload to the same 4-byte header as the read call.
        return await ExecuteAsync<EECmdParamBase, EECmdResultBase>(new(136,
            [
                Convert.ToByte(mode),
                Convert.ToByte(tableNr),
                Convert.ToByte(measurand),
                0x00
            ]));
    }

    /// <summary>
    ///   <para>Schreibt einen Kalibrierungswert in die Korrekturtabelle.</para>
    /// </summary>
    public async Task<IEECommandResult> MultiPointCalibrationWriteCorrectionAsync(int tableNr, int measurand, int valueNr, float baseValue, float correctionValue)
    {
        // Layout: operation 1 (correction table), table, measurand, value index, the constant 1,
        // then two floats. The floats are appended in the byte order ByteConverter uses, so the
        // header is 5 bytes and both values follow it.
        var values = new List<byte>();
        ByteConverter.AppendToList((byte)1, values);
        ByteConverter.AppendToList(Convert.ToByte(tableNr), values);
        ByteConverter.AppendToList(Convert.ToByte(measurand), values);
        ByteConverter.AppendToList(Convert.ToByte(valueNr), values);
        // This fifth header byte is sent as 1 by both write calls. The device expects it at this
        // position before the float data.
        ByteConverter.AppendToList((byte)1, values);
        // The base value must come before the correction value, because the pair is read
        // positionally as base then correction.
        ByteConverter.AppendToList(baseValue, values);
        ByteConverter.AppendToList(correctionValue, values);
        return await ExecuteAsync<EECmdParamBase, EECmdResultBase>(new(136, values.ToArray()));
    }

    /// <summary>
    ///   <para>Schreibt einen Kalibrierungswert in die Referenztabelle.</para>
    /// </summary>
    public async Task<IEECommandResult> MultiPointCalibrationWriteReferenceAsync(int tableNr, int measurand, int valueNr, float referenceValue)
    {
        // Operation 2 selects the reference table. The header matches the correction write so that
        // both share one parser on command 136.
        var values = new List<byte>();
        ByteConverter.AppendToList((byte)2, values);
        ByteConverter.AppendToList(Convert.ToByte(tableNr), values);
        ByteConverter.AppendToList(Convert.ToByte(measurand), values);
        ByteConverter.AppendToList(Convert.ToByte(valueNr), values);
        ByteConverter.AppendToList((byte)1, values);
        // The reference value is written twice so the payload has the same two-float length as the
        // correction write. The device reads both float slots.
        ByteConverter.AppendToList(referenceValue, values);
        ByteConverter.AppendToList(referenceValue, values);
        return await ExecuteAsync<EECmdParamBase, EECmdResultBase>(new(136, values.ToArray()));
    }

    /// <summary>
    ///   <para>Setzt die Fabrikgrenzen.</para>
    /// </summary>
    public async Task<IEECommandResult> SetFactoryLimitsAsync(SetFactoryLimitsCmdParams cmdParams)
    {
        return await ExecuteAsync<SetFactoryLimitsCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Holt die Fabrikgrenzen.</para>
    /// </summary>
    public async Task<GetFactoryLimitsCmdResult> GetFactoryLimitsAsync(GetFactoryLimitsCmdParams cmdParams)
    {
        return await ExecuteAsync<GetFactoryLimitsCmdParams, GetFactoryLimitsCmdResult>(cmdParams);
    }

    /// <summary>
    ///   <para>Setzt den Wert im Modbus-Map-Bereich.</para>
    /// </summary>
    public async Task<IEECommandResult> SetModbusMapValueAsync(SetModbusMapValueCmdParams cmdParams)
    {
        return await ExecuteAsync<SetModbusMapValueCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Ruft die Messwertdaten ab.</para>
    /// </summary>
    public async Task<GetMeasValueCmdResult> GetMeasurementValueAsync(GetMeasValueCmdParams cmdParams)
    {
        // Measurement reads also use their own command object for each call rather than the
        // generic path.
        var tmpCmd = new GetMeasValueCmd();
        return await tmpCmd.ExecuteAsync(this, cmdParams);
    }

    /// <summary>
    ///   <para>Setzt die Modell-Code des Gerätes.</para>
    /// </summary>
    /// <param name="cmdParams">Der Modell-Code.</param>
    public async Task<IEECommandResult> SetModelCodeAsync(SetModelCodeCmdParams cmdParams)
    {
        return await ExecuteAsync<SetModelCodeCmdParams, EECmdResultBase>(cmdParams);
    }

    /// <summary>
    ///   <para>Fragt die Modell-Code des Gerätes ab.</para>
    /// </summary>
    public async Task<GetModelCodeCmdResult> GetModelCodeAsync()
    {
        return await ExecuteAsync<GetModelCodeCmdParams, GetModelCodeCmdResult>(new());
    }

    /// <summary>
    ///   <para>Fragt die Modell-Text des Gerätes ab.</para>
    /// </summary>
    public async Task<GetModelTextCmdResult> GetModelTextAsync()
    {
        return await ExecuteAsync<GetModelTextCmdParams, GetModelTextCmdResult>(new());
    }

    /// <summary>
    ///   <para>Setzt die Modell-Text des Gerätes.</para>
    /// </summary>
    /// <param name="cmdParams">Der Text.</param>
    public async Task<SetModelTextCmdResult> SetModelTextAsync(SetModelTextCmdParams cmdParams)
    {
        return await ExecuteAsync<SetModelTextCmdParams, SetModelTextCmdResult>(cmdParams);
    }

    /// <summary>
    ///   <para>Führt einen Geräte-Reset durch.</para>
    /// </summary>
    /// <param name="resetMode">Der Reset-Modus.</param>
    public async Task<ResetCmdResult> ResetAsync(ResetCmdMode? resetMode = null)
    {
        // A null reset mode is passed through unchanged, so ResetCmdParams decides what a
        // mode-less reset sends.
        return await ExecuteAsync<ResetCmdParams, ResetCmdResult>(new ResetCmdParams(resetMode));
    }

    /// <summary>
    /// Sets the default bus protocol for communication with the device.
    /// </summary>
    public async Task<IEECommandResult> SetDefaultBusProtocolAsync(BusProtocolType protocolID, byte? portNr = null)
    {
        // Command 229, sub-code 1. The third argument, 750, is passed to the command constructor
        // along with the payload. The port byte is appended only when given, so the payload is
        // [protocol] or [protocol, port].
        return await ExecuteAsync<EECmdParamBase, EECmdResultBase>(new(229, 0x01, Constants.BlockingTimes.BlockingTime750ms,
            portNr == null ? [(byte)protocolID] : [(byte)protocolID, portNr.Value]));
    }


    /// <summary>
    /// Liest die Baudrate der CAN-Bus Schnittstelle aus.
    /// </summary>
    public async Task<GetCANopenBaudrateCmdResult> GetCANopenBaudrateAsync()
    {
        return await ExecuteAsync<GetCANopenBaudrateCmdParams, GetCANopenBaudrateCmdResult>(new());
    }

    /// <summary>
    /// Setzt die Baudrate der CAN-Bus Schnittstelle.
    /// </summary>
    /// <param name="baud">Die zu setzende Baudrate.</param>
    public async Task<IEECommandResult> SetCANopenBaudrateAsync(int baud)
    {
        // The baud rate is passed as a plain int. Whether a value is accepted depends on
        // SetCANopenBaudrateCmdParams and the device.
        return await ExecuteAsync<SetCANopenBaudrateCmdParams, EECmdResultBase>(new(baud));
    }

    /// <summary>
    /// Initiates the automatic calibration process using the specified calibration index.
    /// </summary>
    public async Task<IEECommandResult> TriggerAutoCalAsync(int autoCalIdx)
    {
        // Command 137 carries a single index byte. Convert.ToByte throws for indices outside
        // 0..255 before anything is sent.
        return await ExecuteAsync<EECmdParamBase, EECmdResultBase>(new(137, new byte[] { Convert.ToByte(autoCalIdx) }));
    }

    /// <summary>
    /// Retrieves the configuration for a specified time base based on the provided index.
    /// </summary>
    public async Task<GetTimeConfCmdResult> GetTimeConfAsync(int index)
    {
        return await ExecuteAsync<GetTimeConfCmdParams, GetTimeConfCmdResult>(new GetTimeConfCmdParams(index));
    }

    #endregion
}
