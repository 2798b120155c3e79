using System;
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

/// <summary>
/// Emulation of EE364 device with probably 1.1.x firmware.
/// </summary>
internal class EE364 : EmulationDeviceBase, IEmulationDeviceDefinition, IEmulationCommands
{
	/// <summary>
	/// Gets the bus address according to manual.
	/// </summary>
	/// <value>
	/// The bus address according to manual.
	/// </value>
	public ushort BusAddr => 0xF3; // 243

	/// <summary>
	/// Gets the device name.
	/// </summary>
	/// <value>
	/// The device name.
	/// </value>
	public override string DeviceName => "EE364";

	/// <summary>
	/// Gets the firmware version of emulation.
	/// </summary>
	/// <value>
	/// The firmware version of emulation.
	/// </value>
	public override EmulationFirmwareInfo Firmware => new(2000000);

	/// <summary>
	/// Gets the type of the bus protocol.
	/// </summary>
	/// <value>
	/// The type of the bus protocol.
	/// </value>
	public override BusProtocolType BusProtocol => BusProtocolType.Modbus;

	/// <summary>
	/// Gets the HWCode of the device.
	/// </summary>
	/// <value>
	/// The device HWCode.
	/// </value>
	public virtual ushort HWCode => 48879;

	/// <summary>
	/// Gets the model text.
	/// </summary>
	/// <value>
	/// The model text.
	/// </value>
	public override string ModelText => "3640";

	/// <summary>
	/// Gets the emulated commands.
	/// </summary>
	/// <value>
	/// The emulated commands.
	/// </value>
	public IReadOnlyCollection<EmulationCommand> EmulatedCommands => new[]
	{
		// 33 + 34 Begin/end firmware update mode
		EmulationCommand.Create(new byte[] { 0x33, 0x34 }, EE31NAKError.Command_Unsupported),
		// 01 + 02 Read calibration cycle
		EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(180 /* Cal_Interval */), BitConverter.GetBytes(0F)), // 0
		EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(176 /* Cal_Cycle */), BitConverter.GetBytes(1F)), // 1
		EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(248 /* Date_of_VO-Adjust */), new[] // 10
		{
			(byte)(DateTime.Now.Year - 2000),
			(byte)DateTime.Now.Month,
			(byte)DateTime.Now.Day,
		}),
		// 03 + 04 Read output freeze time
		EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(188 /* OutFreeze */), BitConverter.GetBytes(0F)), // 0
		EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(184 /* OutDelay */), BitConverter.GetBytes(1F)), // 1
		EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(228 /* Date_of_FT-Adjust */), new[]
		{
			(byte)(DateTime.Now.Year - 2000),
			(byte)DateTime.Now.Month,
			(byte)DateTime.Now.Day,
		}), // 10
		// 73 Request sensor value
		EmulationCommand.Create(new GenericEmulationCommand(0x73), new byte[] { 0x00 }),
		// 58 ADC Raw value (internal)
		EmulationCommand.Create(new GenericEmulationCommand(0x58), new byte[] { 0x00 }),
	};

	/// <summary>
	/// Gets the command converters.
	/// </summary>
	/// <value>
	/// The converter.
	/// </value>
	public override IEECmdConverters CmdConverters { get; } = new EECmdConverters
	{
		UseMVCodeInsteadOfEE31Index = false,
		CfgMVCodeTranslations = new Dictionary<byte, IList<MVCodeTranslationData>>()
		{
			{
				0x67, // Configuration Mapping
				new List<MVCodeTranslationData>(12)
				{
					new() { EE31Index = 0, MVCode = MVCode.T, MVCodeUS = MVCode.T_US },
					new() { EE31Index = 1, MVCode = MVCode.RH, MVCodeUS = MVCode.RH },
					new() { EE31Index = 2, MVCode = MVCode.CO2, MVCodeUS = MVCode.CO2_US },
					new() { EE31Index = 3, MVCode = MVCode.FrostpointT_C, MVCodeUS = MVCode.FrostpointT_C_US },
					new() { EE31Index = 4, MVCode = MVCode.FrostpointT_F, MVCodeUS = MVCode.FrostpointT_F_US },
					new() { EE31Index = 5, MVCode = MVCode.PressureP, MVCodeUS = MVCode.PressureP_US },
					new() { EE31Index = 6, MVCode = MVCode.ActualCO2Concentation_3_Level, MVCodeUS = MVCode.ActualCO2Concentation_3_Level_US },
					new() { EE31Index = 7, MVCode = MVCode.ActualCO2Concentation_4_Level, MVCodeUS = MVCode.ActualCO2Concentation_4_Level_US },
					new() { EE31Index = 8, MVCode = MVCode.FrostpointT_C_dt, MVCodeUS = MVCode.FrostpointT_C_dt_US },
					new() { EE31Index = 13, MVCode = MVCode.GEE2Percentage, MVCodeUS = MVCode.GEE2Percentage },
					new() { EE31Index = 14, MVCode = MVCode.Analogue_Output_1, MVCodeUS = MVCode.Analogue_Output_1 },
					new() { EE31Index = 17, MVCode = MVCode.WorkingPressure, MVCodeUS = MVCode.WorkingPressure },
				}
			}
		},
	};

	/// <summary>
	/// Every measurand of the configuration mapping: the configurator reads all field indexes of its mapping.
	/// </summary>
	public override IReadOnlyCollection<MVCode> Measurements => CmdConverters.CfgMVCodeTranslations[0x67].Select(x => x.MVCode).ToList();
}
