using System;
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

/// <summary>
/// Emulation of EE371 device with probably 1.1.x firmware.
/// </summary>
internal class EE371 : EmulationDeviceBase, IEmulationDeviceDefinition, IEmulationCommands
{
	/// <summary>
	/// Gets the bus address according to manual.
	/// </summary>
	/// <value>
	/// The bus address according to manual.
	/// </value>
	public ushort BusAddr => 0x00;

	/// <summary>
	/// Gets the command converters.
	/// </summary>
	/// <value>
	/// The converter.
	/// </value>
	public override IEECmdConverters CmdConverters { get; } = new EECmdConverters
	{
		UseMVCodeInsteadOfEE31Index = false,
		CmdSpecialTreatments = new Dictionary<byte, CmdSpecialTreatment>
		{
			{
				0x33, new CmdSpecialTreatment { Unsupported = true } // Deactivate FW-update mode
			},
			{
				0x34, new CmdSpecialTreatment { Unsupported = true, MaxParams = 12 } // Activate FW-update mode
			},
			{
				0x67, new CmdSpecialTreatment { MaxParams = 12 } // Configuration Mapping
			},
		},
		CfgMVCodeTranslations = new Dictionary<byte, IList<MVCodeTranslationData>>()
		{
#pragma warning disable format // Should not be reformatted
			{
				0x67, // Configuration Mapping
				new List<MVCodeTranslationData>(12)
				{
					new() { EE31Index = 0x00, MVCode = MVCode.HC, MVCodeUS = MVCode.HC_US }, // FHmui
					new() { EE31Index = 0x01, MVCode = MVCode.T, MVCodeUS = MVCode.T },      // FT95343
					new() { EE31Index = 0x02, MVCode = MVCode.Tdf, MVCodeUS = MVCode.Tdf_US }, // FTd95343
					new() { EE31Index = 0x03, MVCode = MVCode.Tdf1, MVCodeUS = MVCode.Tdf1_US }, // FTd195343
					new() { EE31Index = 0x04, MVCode = MVCode.Tdf2, MVCodeUS = MVCode.Tdf2_US }, // FTd295343
					new() { EE31Index = 0x05, MVCode = MVCode.Td, MVCodeUS = MVCode.Td_US }, // FTd-95343
					new() { EE31Index = 0x06, MVCode = MVCode.Tdf4, MVCodeUS = MVCode.Tdf4_US }, // FTd495343
					new() { EE31Index = 0x07, MVCode = MVCode.Tdf5, MVCodeUS = MVCode.Tdf5_US }, // FTd595343
					new() { EE31Index = 0x08, MVCode = MVCode.Tw, MVCodeUS = MVCode.Tw_US }, // FTw
					new() { EE31Index = 0x0D, MVCode = MVCode.Tx, MVCodeUS = MVCode.Tx }, // FTx
					new() { EE31Index = 0x0E, MVCode = MVCode.Hvb, MVCodeUS = MVCode.Hvb }, // FHvb
					new() { EE31Index = 0x11, MVCode = MVCode.Tsurf, MVCodeUS = MVCode.Tsurf }, // FTsurf
				}
			}
#pragma warning restore format
		},
	};

	/// <summary>
	/// Gets the device name.
	/// </summary>
	/// <value>
	/// The device name.
	/// </value>
	public override string DeviceName => "EE371";

	/// <summary>
	/// Gets the emulated commands.
	/// </summary>
	/// <value>
	/// The emulated commands.
	/// </value>
	public virtual IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } =
	[
		// 01 + 02 Read calibration cycle
		EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(437 /* Cal_Interval */), BitConverter.GetBytes(0F)), // 0
		EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(433 /* Cal_Cycle */), BitConverter.GetBytes(1F)), // 1
		EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(475 /* Date_of_VO-Adjust*/), new[]
		{
			(byte)(DateTime.Now.Year - 2000),
			(byte)DateTime.Now.Month,
			(byte)DateTime.Now.Day,
		}), // 10
		// 6F Request sensor value (generic)
		EmulationCommand.Create(new GenericEmulationCommand(0x6F), new byte[] { 0x00 }),
		// CD Reset device
		EmulationCommand.Create(new GenericEmulationCommand(0xCD), EE31NAKError.Command_Unsupported),
		// E1 Set device password (generic)
		EmulationCommand.Create(new GenericEmulationCommand(0xE1), EE31NAKError.Command_Unsupported),
		// SetCalibrationCycleTime/GetCalibrationCycleTime
		EmulationCommand.Create(new SetCalibrationCycleTimeCmdParams(30), new GetCalibrationCycleTimeCmdParams()),
		// SetOutputFreezeTime/GetOutputFreezeTime
		EmulationCommand.Create(new SetOutputFreezeTimeCmdParams(180), new GetOutputFreezeTimeCmdParams()),
	];

	/// <summary>
	/// Gets the HWCode of the device.
	/// </summary>
	/// <value>
	/// The device HWCode.
	/// </value>
	public ushort HWCode => 0;

	/// <summary>
	/// Gets the model text.
	/// </summary>
	/// <value>
	/// The model text.
	/// </value>
	public override string ModelText => "3710";

	/// <summary>
	/// Every measurand of the configuration mapping: the device has no list of enabled values, so the
	/// configurator reads all field indexes of its mapping.
	/// </summary>
	public override IReadOnlyCollection<MVCode> Measurements =>
		[MVCode.HC, MVCode.T, MVCode.Tdf, MVCode.Tdf1, MVCode.Tdf2, MVCode.Td, MVCode.Tdf4, MVCode.Tdf5, MVCode.Tw, MVCode.Tx, MVCode.Hvb, MVCode.Tsurf];
}
