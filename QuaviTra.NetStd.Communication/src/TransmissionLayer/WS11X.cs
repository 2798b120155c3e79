/*
 * Configures an emulated device on top of EE300Ex and inherits its features, self adjustments and
 * variant detection. A single converter table, built once per instance, replaces the base firmware
 * switch. The firmware revision therefore no longer selects the table, although the base output
 * datapoint limit still reads it. The emulated replies cover legacy EEPROM reads, a zero byte for
 * commands 0x73 and 0x58, a SetParamC1C4 and GetParamC1C4 pair starting at zeros, and an
 * unsupported-command NAK for a list of raw command bytes.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    /// <summary>
    /// Commands 0x34 and 0x67 get the same limit of 12 parameters that EE300Ex gives 52 and 103.
    /// The 0x33 translation lists two indices where EE300Ex's 51 lists one. The 0x67 list has
    /// twelve entries and ends at index 0x10, where EE300Ex's newest table ends at 27. Addresses
    /// 0x1894 and 0x1890 equal the AddressOffset 6292 and AddressGain 6288 of the humidity self
    /// adjustment in EE300Ex, and they reply 0 and 1 as floats. Date bytes are day, month and year
    /// minus 2000, so the year 2024 is sent as 24.
    /// </summary>
    internal class WS11X : EE300Ex
    {
        #region IEEConverters
        /// <summary>
        /// Created once per instance; every command converter lookup uses this table.
        /// </summary>
        public override IEECmdConverters CmdConverters { get; } = new EECmdConverters
        {
            UseMVCodeInsteadOfEE31Index = false,
            CmdSpecialTreatments = new Dictionary<byte, CmdSpecialTreatment>()
            {
                {
                    0x34,
                    new CmdSpecialTreatment(){ MaxParams = 12 }
                },
                {
                    0x67,
                    new CmdSpecialTreatment(){ MaxParams = 12 }
                },
            },
            CfgMVCodeTranslations = new Dictionary<byte, IList<MVCodeTranslationData>>()
            {
                {
                    //MVCodeTranslationCfg
                    0x33,
                    [
                        new(){ EE31Index = 0x07, MVCode = MVCode.Temperature, MVCodeUS = MVCode.TemperatureUS },
                        new(){ EE31Index = 0x10, MVCode = MVCode.Pressure, MVCodeUS = MVCode.Pressure },
                    ]
                },
                {
                    //VectorCorrectionCfgCmd
                    0x67,             
                    [
                        new(){ EE31Index = 0x00, MVCode = MVCode.Humidity, MVCodeUS = MVCode.HumidityUS },
                        new(){ EE31Index = 0x01, MVCode = MVCode.Temperature, MVCodeUS = MVCode.Temperature },
                        new(){ EE31Index = 0x02, MVCode = MVCode.CO2, MVCodeUS = MVCode.CO2US },
                        new(){ EE31Index = 0x03, MVCode = MVCode.VOC, MVCodeUS = MVCode.VOCUS },
                        new(){ EE31Index = 0x04, MVCode = MVCode.CO, MVCodeUS = MVCode.COUS },
                        new(){ EE31Index = 0x05, MVCode = MVCode.PM1, MVCodeUS = MVCode.PM1US },
                        new(){ EE31Index = 0x06, MVCode = MVCode.PM2_5, MVCodeUS = MVCode.PM2_5US },
                        new(){ EE31Index = 0x07, MVCode = MVCode.Temperature, MVCodeUS = MVCode.TemperatureUS },
                        new(){ EE31Index = 0x08, MVCode = MVCode.Humidity, MVCodeUS = MVCode.HumidityUS },
                        new(){ EE31Index = 0x0D, MVCode = MVCode.VOCEthanol, MVCodeUS = MVCode.VOCEthanol },
                        new(){ EE31Index = 0x0E, MVCode = MVCode.Humidity2, MVCodeUS = MVCode.Humidity2 },
                        new(){ EE31Index = 0x10, MVCode = MVCode.Pressure, MVCodeUS = MVCode.Pressure },
                    ]
                },
            },
        };
        #endregion
        /// <summary>
        /// DeviceName is overridden, but GetCustomDeviceName is left to EE300Ex. That method still
        /// chooses its name from the detected variant and falls back to the generic EE300Ex name
        /// while detection has not succeeded.
        /// </summary>
        public override string DeviceName => "WS11X";

        /// <summary>
        /// Model text is "3002" and not the device name; both strings are used as they stand.
        /// </summary>
        public override string ModelText => "3002";

        #region IEmulatedDevice
        /// <summary>
        /// Initialised once per instance, so the "now" calibration dates are fixed when the device
        /// is created, not when asked.
        /// </summary>
        public override IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; }=[
                    EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(0x1894), 0f.GetBytes()),
                    EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(0x1890), 1f.GetBytes()),
                    EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(0x18CE), [(byte)System.DateTime.Now.Day, (byte)System.DateTime.Now.Month, (byte)(System.DateTime.Now.Year-2000)]),

                    EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(0x18AC), 0f.GetBytes()),
                    EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(0x18A8), 1f.GetBytes()),
                    EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(0x18CA), [(byte)System.DateTime.Now.Day, (byte)System.DateTime.Now.Month, (byte)(System.DateTime.Now.Year-2000)]),

                    EmulationCommand.Create(new GenericEmulationCommand(0x73), [0]),
                    EmulationCommand.Create(new GenericEmulationCommand(0x58), [0]),

                    EmulationCommand.Create(
                        new SetParamC1C4CmdParams(0f, 0f, 0f, 0f),
                        new GetParamC1C4CmdParams()),

                    EmulationCommand.Create([0x2C,0x2D,0x5F,0xCD,0xA1,0xA3,0xAB,0xAC,0xE0,0xE1,0xE7],
                        EE31NAKError.Command_Unsupported),
                    ];
        #endregion
    }
}
