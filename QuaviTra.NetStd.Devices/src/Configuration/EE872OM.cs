/*
 * Describes one device model for the configuration layer by overriding DeviceConfigurationBase
 * defaults: serial settings, measurand ranges, features, naming and firmware-dependent feature
 * tables. The three serial-setting properties pick one row from per-protocol tables using
 * Selector, so setting Selector changes what ComBaudRates, ComStopBits and ComParites return.
 * Expression-bodied members build new collections on every read, while the get-only
 * auto-properties create their feature objects once per instance.
 */
#region using ...
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

#endregion

namespace QuaviTra.NetStd.Devices.Configuration;

internal class EE872OM : DeviceConfigurationBase, IDeviceConfigMultiComSettings<BusProtocolType>
{
    #region Public properties

    /// <summary>
    /// Each read builds a new dictionary holding only the Modbus, RS485 and BACnet keys. Selector
    /// must be one of these, because the Com* lookups use the dictionary indexer, which throws
    /// KeyNotFoundException for any other protocol.
    /// </summary>
    public IReadOnlyDictionary<BusProtocolType, IReadOnlyCollection<int>> SelectableBaudRates
    {
        get
        {
            var result = new Dictionary<BusProtocolType, IReadOnlyCollection<int>>();
            result.Add(BusProtocolType.Modbus, new[] { 9600, 19200, 38400, 57600 });
            result.Add(BusProtocolType.RS485, new[] { 9600, 19200, 38400 });
            result.Add(BusProtocolType.BACnet, new[] { 9600, 19200, 38400, 57600, 76800, 115200 });
            return result;
        }
    }

    /// <summary>
    /// BACnet is limited to Parity.None, while Modbus and RS485 allow even, none and odd.
    /// </summary>
    public IReadOnlyDictionary<BusProtocolType, IReadOnlyCollection<Parity>> SelectableParities
    {
        get
        {
            var result = new Dictionary<BusProtocolType, IReadOnlyCollection<Parity>>();
            result.Add(BusProtocolType.Modbus, new Parity[] { Parity.Even, Parity.None, Parity.Odd });
            result.Add(BusProtocolType.RS485, new Parity[] { Parity.Even, Parity.None, Parity.Odd });
            result.Add(BusProtocolType.BACnet, new Parity[] { Parity.None });
            return result;
        }
    }

    /// <summary>
    /// Two stop bits are offered for Modbus and RS485 but not for BACnet.
    /// </summary>
    public IReadOnlyDictionary<BusProtocolType, IReadOnlyCollection<StopBits>> SelectableStopBits
    {
        get
        {
            var result = new Dictionary<BusProtocolType, IReadOnlyCollection<StopBits>>();
            result.Add(BusProtocolType.Modbus, new StopBits[] { StopBits.One, StopBits.Two });
            result.Add(BusProtocolType.RS485, new StopBits[] { StopBits.One, StopBits.Two });
            result.Add(BusProtocolType.BACnet, new StopBits[] { StopBits.One });
            return result;
        }
    }

    /// <summary>
    /// Until something sets it, the Com* properties answer for Modbus, so ComBaudRates yields 9600,
    /// 19200, 38400 and 57600.
    /// </summary>
    public BusProtocolType Selector { get; set; } = BusProtocolType.Modbus;

    /// <summary>
    /// All three hardware codes resolve to the same ModelText, and a fresh dictionary is returned
    /// on each read.
    /// </summary>
    public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
    {
        { 14099, ModelText },
        { 14195, ModelText },
        { 14135, ModelText }
    };

    public override bool CalibrationDoNotSendPreCondition => true;

    public override bool InterpretAnalogOutMinAsErrorIndicationOff => true;

    #region Customer features

    public override CustomModbusMap CustomModbusMap { get; } = new CustomModbusMap();

    public override SlaveFirmwareVersions SlaveFirmwareVersions { get; } = new SlaveFirmwareVersions
    {
        Definitions = new SlaveFirmwareVersionDefinition[]
        {
            new(1, false, "FirmwareRevSlave")
        }
    };

    public override SlaveSerialNumbers SlaveSerialNumbers { get; } = new SlaveSerialNumbers
    {
        Definitions = new SlaveSerialNumberDefinition[]
        {
            new(1, false, "SerialNumberSlave", false)
        }
    };
    #endregion

    #region IDeviceConfigMultiComSettings<BusProtocolType> implementation

    /// <summary>
    /// Example: with Selector set to BACnet, ComBaudRates returns six rates up to 115200,
    /// ComStopBits only One and ComParites only None.
    /// </summary>
    public override IReadOnlyCollection<int> ComBaudRates => this.SelectableBaudRates[this.Selector];
    public override IReadOnlyCollection<StopBits> ComStopBits => this.SelectableStopBits[this.Selector];
    public override IReadOnlyCollection<Parity> ComParites => this.SelectableParities[this.Selector];

    #endregion
    #endregion

    #region Public implements

    /// <summary>
    /// The literal per-measurand limits are passed through MVCodeRangeFactory.Build; both output
    /// scale parameters share the 0 to 10000 range.
    /// </summary>
    public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges => MVCodeRangeFactory.Build(
         new Dictionary<MVCode, Limit<double>>
         {
            [MVCode.TEMPERATURE] = new Limit<double>(-273.1, 382.2),
            [MVCode.HUMIDITY] = new Limit<double>(0, 100),
            [MVCode.CO2CONCENTRATION] = new Limit<double>(0, 3200),
            [MVCode.OUTPUT_SCALE_PARAM_U32_1] = new Limit<double>(0, 10000),
            [MVCode.OUTPUT_SCALE_PARAM_U32_2] = new Limit<double>(0, 10000)
         }
    );

    /// <summary>
    /// Extends whatever the base reports with five more features, recomputed on each read.
    /// </summary>
    public override HashSet<DeviceFeature> DefaultFeatures
        => base.DefaultFeatures.Append(
            DeviceFeature.CustomerCalibration,
            DeviceFeature.FactorySettings,
            DeviceFeature.ImportExport,
            DeviceFeature.LiveValues,
            DeviceFeature.UserText);

    public override IReadOnlyCollection<MVCode> LimitOutputMVCodes => new[]
    {
        MVCode.OUTPUT_SCALE_PARAM_U32_1,
        MVCode.OUTPUT_SCALE_PARAM_U32_2
    };

    public override string ModelText => "EE872OM";

    /// <summary>
    /// The name is chosen in three steps. If any measurand's class is not CO2, CO2INDICATOR or
    /// CO2RELATIVE, the M13 name is used. Otherwise, if the sequence is non-empty, so that it holds
    /// only those CO2 classes, the M10 name is used. An empty sequence gives the plain name. The
    /// sequence may be enumerated twice.
    /// </summary>
    public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
    {
        return supportedMeasurands.Any(x => x.GetClass() != MVClass.CO2 && x.GetClass() != MVClass.CO2INDICATOR && x.GetClass() != MVClass.CO2RELATIVE) ? AppResources.deviceName_EE872OM_M13
            : supportedMeasurands.Any() ? AppResources.deviceName_EE872OM_M10
            : AppResources.deviceName_EE872OM;
    }

    /// <summary>
    /// The argument is ignored: output ids 0x01 and 0x02 come back as a new list on every call.
    /// </summary>
    public override IReadOnlyCollection<Byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands)
    {
        return new List<Byte>() { 0x01, 0x02 };
    }

    #region EE31(0xD5) Firmware R.1.0.6

    public override PressureCompensation PressureCompensation { get; } = new PressureCompensation();

    /// <summary>
    /// Both revision fields name 1.0.2, paired with heater level 100 for Until and 150 for Above.
    /// How the boundary revision itself is classed is decided by HeaterOutputUpdate.
    /// </summary>
    public override IReadOnlyCollection<IConfigurationUpdateInternal> ConfigurationUpdates { get; } = new[]
    {
        new HeaterOutputUpdate
        {
            FwRevUntil = "1.0.2",
            LevelUntil = 100,
            FwRevAbove = "1.0.2",
            LevelAbove = 150,
        }
    };

    #endregion EE31(0xD5) Firmware R.1.0.6

    #region EE31(0xA1) Firmware R.1.0.6

    /// <summary>
    /// Only one heating mode is offered, probe heating, tied to the fixed index 137.
    /// </summary>
    public override IReadOnlyCollection<HeatingMode> HeatingModes { get; } = new[]
    {
        new HeatingMode
        {
            Mode = HeatingType.Probe,
            EE31_0xD5_Idx = 137
        },
    };

    #endregion EE31(0xA1) Firmware R.1.0.6

    #region EE31(0xAC) EE31(0xAD) Firmware R.1.1.10

    /// <summary>
    /// Modes are keyed by the firmware revision from which they become available: analogue and
    /// Modbus from 0.0.0, and BACnet added from 1.1.10. Analogue and BACnet share the same 0xD5
    /// byte, so they differ only through the 0xE5 bus protocol. Analogue and Modbus both map to
    /// RS485 there, so they differ only through the byte.
    /// </summary>
    public override CommunicationModeFeature CommunicationMode { get; } = new CommunicationModeFeature
    {
        AvailableModesSinceFwRev = new Dictionary<string, IReadOnlyCollection<CommunicationMode>>
        {
            { "0.0.0", new[] { Features.CommunicationMode.Analogue, Features.CommunicationMode.Modbus} },
            { "1.1.10", new[] { Features.CommunicationMode.Analogue, Features.CommunicationMode.Modbus, Features.CommunicationMode.BACnet } },
        },
        EE31_0xD5_Values = new Dictionary<CommunicationMode, EE31Value>
        {
            [Features.CommunicationMode.Analogue] = new EE31Value { Byte = 0x0A },
            [Features.CommunicationMode.Modbus] = new EE31Value { Byte = 0x00 },
            [Features.CommunicationMode.BACnet] = new EE31Value { Byte = 0x0A },
        },
        EE31_0xE5_Values = new Dictionary<CommunicationMode, BusProtocolType>
        {
            [Features.CommunicationMode.Analogue] = BusProtocolType.RS485,
            [Features.CommunicationMode.Modbus] = BusProtocolType.RS485,
            [Features.CommunicationMode.BACnet] = BusProtocolType.BACnet
        }
    };

    /// <summary>
    /// The range feature is bound to the first output scale parameter only.
    /// </summary>
    public override MeasurementRange MeasurementRange { get; } = new MeasurementRange
    {
        Measurand = MVCode.OUTPUT_SCALE_PARAM_U32_1,
    };

    /// <summary>
    /// The label and unit are given as resource keys, not display text; Factor and ValueLimit are
    /// interpreted by MeasurementIntervalFeature.
    /// </summary>
    public override IReadOnlyCollection<MeasurementIntervalFeature> MeasurementIntervals { get; } = new[]
    {
        new MeasurementIntervalFeature
        {
            Factor = 0.1,
            ValueLimit = new Limit<double>(15, 3600),
            LabelResourceKey = "measInterval_CO2_Label",
            UnitResourceKey = "unit_Seconds",
        }
    };
    #endregion
    #endregion
}
