using System;
using System.Collections.Generic;

using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.TransmissionLayer {
  /// <summary>
  /// Transmitter with register for devices using a Modbus protocol for communication.
  /// </summary>
  internal class EE354 : EmulationDeviceBase, IEmulationDeviceDefinition, QuaviTra.NetStd.Communication.Protocol.Commands.IEmulationCommands {
    #region Properties

    /**
    * @ingroup versions
    * Bus address used in the communication protocol.
    */
    public ushort BusAddr => 243;

    /// <inheritdoc />
    public override BusProtocolType BusProtocol => BusProtocolType.Modbus;
    /// <inheritdoc />
    public override string DeviceName => "EE354";

    /// <summary>
    /// HW code used in the communication protocol.
    /// </summary>
    public virtual ushort HWCode => 48879;

    /// <summary>
    /// Version type as string e.g. "EE354".
    /// </summary>
    public override string ModelText => "3540";

    /// <inheritdoc />
    public override IEECmdConverters CmdConverters { get; } = new EECmdConverters {
      UseMVCodeInsteadOfEE31Index = false
    };

    /// <inheritdoc />
    public virtual IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } = new[] {
      EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(437), BitConverter.GetBytes((float)0)),
      EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(433), BitConverter.GetBytes((float)1)),
      EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(475), new byte[] {(byte)(DateTime.Now.Year - 2000), (byte)DateTime.Now.Month, (byte)DateTime.Now.Day}),

      EmulationCommand.Create(new GenericEmulationCommand(0x6f), new byte[1]),
      EmulationCommand.Create(new GenericEmulationCommand(0xcd), (EE31NAKError)254),
      EmulationCommand.Create(new GenericEmulationCommand(0xe1), (EE31NAKError)254),
    };

    #endregion Properties

  }
}
