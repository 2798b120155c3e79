using System;
using System.Collections.Generic;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

/// <summary>
/// Emulation of EE355 device with probably 1.1.x firmware.
/// </summary>
internal class EE355 : EE354, IEBParameters
{
	/// <summary>
	/// Gets the device name.
	/// </summary>
	/// <value>
	/// The device name.
	/// </value>
	public override string DeviceName => "EE355";

	/// <summary>
	/// Gets the firmware version of emulation.
	/// </summary>
	/// <value>
	/// The firmware version of emulation.
	/// </value>
	public override EmulationFirmwareInfo Firmware => new(1001079);

	/// <summary>
	/// Gets the hardware code of the device.
	/// </summary>
	/// <value>
	/// The hardware code of the device.
	/// </value>
	public override ushort HWCode => 0x5115;

	/// <summary>
	/// Gets the model text.
	/// </summary>
	/// <value>
	/// The model text.
	/// </value>
	public override string ModelText => "3550";

	/// <summary>
	/// Gets the emulated commands.
	/// </summary>
	/// <value>
	/// The emulated commands.
	/// </value>
	public override IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } = new[]
	{
		// 01-B5 EEPROM value functions
		EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(437 /* Cal_Interval */), BitConverter.GetBytes(0F)),
		EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(433 /* Cal_Cycle */), BitConverter.GetBytes(1F)),
		EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(475 /* Date_of_VO-Adjust*/), new[]
		{
			(byte)(DateTime.Now.Year - 2000),
			(byte)DateTime.Now.Month,
			(byte)DateTime.Now.Day,
		}),
		// 6B Request measured/calculated value (generic)
		EmulationCommand.Create(new GenericEmulationCommand(0x6B), EE31NAKError.Command_Unsupported),
		// 6F Request sensor value (generic)
		EmulationCommand.Create(new GenericEmulationCommand(0x6F), new byte[] { 0x00 }),
		// CD Reset device
		EmulationCommand.Create(new GenericEmulationCommand(0xCD), EE31NAKError.Command_Unsupported),
		// E1 Set device password (generic)
		EmulationCommand.Create(new GenericEmulationCommand(0xE1), EE31NAKError.Command_Unsupported),
		// SetAmbientConditions/GetAmbientConditions
		EmulationCommand.Create(new SetAmbientConditionsCmdParams(0, 1, 2, 0), new GetAmbientConditionsCmdParams(0, 1, 2)),
		// All tables written back to factory settings
		EmulationCommand.Create(new ResetCmdParams(), [0, .. BitConverter.GetBytes((ushort)1)]),
	};

	/// <summary>
	/// Gets the default available eb parameters.
	/// </summary>
	/// <value>
	/// The default available eb parameters.
	/// </value>
	public IReadOnlyCollection<IEBParamEmulation> EBParameters { get; } = new[]
	{
		new SetAutoAdjustmentBehaviorCmdParams(switchState: false),
	};
}
