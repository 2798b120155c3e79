using System.Collections.Generic;

using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.TransmissionLayer {
  /// <summary>
  /// Terminal with EE31 bus protocol.
  /// </summary>
  internal class EE260 : EmulationDeviceBase, IEmulationDeviceDefinition, QuaviTra.NetStd.Communication.Protocol.Commands.IEmulationCommands {
    #region Properties

    /**
    * @ingroup versions
    * Bus address used in the communication protocol.
    */
    public ushort BusAddr => 235;

    /// <inheritdoc />
    public override BusProtocolType BusProtocol => BusProtocolType.EE31Slave;

    /// <summary>
    /// HW code used in the communication protocol.
    /// </summary>
    public ushort HWCode => 16853;

    /// <summary>
    /// Version type as string e.g. "EE26".
    /// </summary>
    public override string ModelText => "EE260";

    /// <inheritdoc />
    public virtual IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } = [
      EmulationCommand.Create(new SetModeConfCmdParams(30, EE31Value.Byte0), new GetModeConfCmdParams(30)),
      EmulationCommand.Create(new SetModeConfCmdParams(33, EE31Value.Byte0), new GetModeConfCmdParams(33)),
    ];

    #endregion Properties

  }
}
