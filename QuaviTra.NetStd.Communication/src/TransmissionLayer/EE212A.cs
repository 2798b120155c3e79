/*
 * Declares the emulated devices of the EE212 family. Each reports bus address 242, hardware code
 * 0, a display, a firmware number, model text, and a list of EmulationCommand entries built from
 * command parameter objects or byte codes. EE212B derives from EE212A and changes only its model
 * text, so it keeps EE212A's firmware and two-output command list. EE212C derives from EE212B and
 * overrides both the model text and the list, extending the per-output entries from outputs 1–2 to
 * outputs 1–4. EE212D stands outside that chain: it selects the Modbus bus protocol, reports
 * another firmware number, and keeps only a byte-code entry and the display entry.
 */
using System.Collections.Generic;

using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.TransmissionLayer {
  /// <summary>
  /// Default emulation device.
  /// </summary>
  internal class EE212A : EmulationDeviceBase, IEmulationDeviceDefinition, QuaviTra.NetStd.Communication.Protocol.Commands.IEmulationCommands {
    /**
    * @ingroup versions
    * Bus address used in the communication protocol.
    */
    public ushort BusAddr => 242;
    /// <inheritdoc />
    public override EmulationFirmwareInfo Firmware => new EmulationFirmwareInfo(3000002);
    /// <inheritdoc />
    public override bool HasDisplay => true;
    /// <summary>
    /// HW code used in the communication protocol.
    /// </summary>
    public ushort HWCode => 0;
    /// <summary>
    /// Version type as string e.g. "EE26".
    /// </summary>
    public override string ModelText => "EE212A";
    /// <summary>
    /// This getter-only auto-property is filled once per instance by its initializer. Because it is
    /// virtual, EE212C can replace it with its own list, while EE212B returns this one unchanged.
    /// Each Set/Get pair covers one output number. For example, output 1 gets range 0 to 10 with
    /// flag true and measurand 1 spanning -50 to 100, and output 2 gets the same range with
    /// measurand 10 spanning 0 to 100. The leading entry pairs its byte codes with NAK error 254.
    /// Both outputs use the _Off constant-value parameters.
    /// </summary>
    public virtual IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } = new[] {
      EmulationCommand.Create(new byte[] { 0x2C, 0x2D, 0xE6, 0xCF }, (EE31NAKError)254),
      EmulationCommand.Create(new SetOutputRangeCmdParams(1, true, 0, 10), new GetOutputRangeCmdParams(1)),
      EmulationCommand.Create(new SetOutputRangeCmdParams(2, true, 0, 10), new GetOutputRangeCmdParams(2)),
      EmulationCommand.Create(new SetOutputMeasurandAndRangeCmdParams(1, 1, -50, 100), new GetOutputMeasurandAndRangeCmdParams(1)),
      EmulationCommand.Create(new SetOutputMeasurandAndRangeCmdParams(2, 10, 0, 100), new GetOutputMeasurandAndRangeCmdParams(2)),
      EmulationCommand.Create(new SetConstantValueCmdParams_Off(1), new GetConstantValueCmdParams(1)),
      EmulationCommand.Create(new SetConstantValueCmdParams_Off(2), new GetConstantValueCmdParams(2)),
      EmulationCommand.Create(new SetDisplayDetailsCmdParams(null, 100, 80, null), new GetDisplayDetailsCmdParams())
    };
  }

  /// <summary>
  /// Emulation device which set EE212B default values.
  /// </summary>
  internal class EE212B : EE212A {
    /// <inheritdoc />
    public override string ModelText => "EE212B";
  }

  /// <summary>
  /// Emulation device which set EE212C default values.
  /// </summary>
  internal class EE212C : EE212B {
    /// <inheritdoc />
    public override string ModelText => "EE212C";
    /// <inheritdoc />
    public override IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } = new[] {
      EmulationCommand.Create(new byte[] { 0x2C, 0x2D, 0xE6, 0xCF }, (EE31NAKError)254),
      EmulationCommand.Create(new SetOutputRangeCmdParams(1, true, 0, 10), new GetOutputRangeCmdParams(1)),
      EmulationCommand.Create(new SetOutputRangeCmdParams(2, true, 0, 10), new GetOutputRangeCmdParams(2)),
      EmulationCommand.Create(new SetOutputRangeCmdParams(3, false, 4, 20), new GetOutputRangeCmdParams(3)),
      EmulationCommand.Create(new SetOutputRangeCmdParams(4, false, 4, 20), new GetOutputRangeCmdParams(4)),
      EmulationCommand.Create(new SetOutputMeasurandAndRangeCmdParams(1, 1, -50, 100), new GetOutputMeasurandAndRangeCmdParams(1)),
      EmulationCommand.Create(new SetOutputMeasurandAndRangeCmdParams(2, 10, 0, 100), new GetOutputMeasurandAndRangeCmdParams(2)),
      EmulationCommand.Create(new SetOutputMeasurandAndRangeCmdParams(3, 1, 0, 60), new GetOutputMeasurandAndRangeCmdParams(3)),
      EmulationCommand.Create(new SetOutputMeasurandAndRangeCmdParams(4, 10, 0, 100), new GetOutputMeasurandAndRangeCmdParams(4)),
      EmulationCommand.Create(new SetConstantValueCmdParams_Off(1), new GetConstantValueCmdParams(1)),
      EmulationCommand.Create(new SetConstantValueCmdParams_Off(2), new GetConstantValueCmdParams(2)),
      EmulationCommand.Create(new SetConstantValueCmdParams_Off(3), new GetConstantValueCmdParams(3)),
      EmulationCommand.Create(new SetConstantValueCmdParams_Off(4), new GetConstantValueCmdParams(4)),
      EmulationCommand.Create(new SetDisplayDetailsCmdParams(null, 100, 80, null), new GetDisplayDetailsCmdParams())
    };
  }

  /// <summary>
  /// Emulation device which set EE212D default values.
  /// </summary>
  internal class EE212D : EmulationDeviceBase, IEmulationDeviceDefinition, QuaviTra.NetStd.Communication.Protocol.Commands.IEmulationCommands {

    #region Properties

    /**
    * @ingroup versions
    * Bus address used in the communication protocol.
    */
    public ushort BusAddr => 242;

    /// <inheritdoc />
    public override BusProtocolType BusProtocol => BusProtocolType.Modbus;

    /// <inheritdoc />
    public override EmulationFirmwareInfo Firmware => new EmulationFirmwareInfo(2000005);

    /// <inheritdoc />
    public override bool HasDisplay => true;

    /// <summary>
    /// HW code used in the communication protocol.
    /// </summary>
    public ushort HWCode => 0;

    /// <summary>
    /// Version type as string e.g. "EE26".
    /// </summary>
    public override string ModelText => "EE212D";

    /// <inheritdoc />
    public virtual IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } = new[] {
      EmulationCommand.Create(new byte[] {0x2C, 0x2D, 0xCF, 0xA0, 0xA1, 0xA2, 0xA3}, (EE31NAKError)254),
      EmulationCommand.Create(new SetDisplayDetailsCmdParams(null, 100, 80, null), new GetDisplayDetailsCmdParams())
    };

    #endregion Properties

  }
}
