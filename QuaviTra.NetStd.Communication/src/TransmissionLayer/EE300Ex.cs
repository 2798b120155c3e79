using System;
using System.Collections.Generic;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.TransmissionLayer {
  /// <summary>
  /// Terminal with EE31 bus protocol.
  /// </summary>
  internal class EE300Ex : EmulationDeviceBase, IEmulationDeviceDefinition, QuaviTra.NetStd.Communication.Protocol.Commands.IEmulationCommands {

    #region Properties

    /** Bus address used in the communication protocol.
    */
    public ushort BusAddr => 0;

    /// <inheritdoc />
    public override BusProtocolType BusProtocol => BusProtocolType.EE31Slave;

    /// <inheritdoc />
    public override IEECmdConverters CmdConverters { get; } = new EECmdConverters() {
      UseMVCodeInsteadOfEE31Index = false,
      CmdSpecialTreatments = new Dictionary<byte, CmdSpecialTreatment> { { 0x34, new() { MaxParams = 12 } }, { 0x67, new() { MaxParams = 12 } } },
      CfgMVCodeTranslations = new Dictionary<byte, IList<MVCodeTranslationData>> {
        { 0x33, [ new() {EE31Index = 7, MVCode = MVCode.T, MVCodeUS = MVCode.T_US} ] },
        { 0x67, [
          new() { EE31Index = 0, MVCode = MVCode.dp,   MVCodeUS = MVCode.dp_US},
          new() { EE31Index = 1, MVCode = MVCode.rH,   MVCodeUS = MVCode.rH},
          new() { EE31Index = 2, MVCode = MVCode.q_,   MVCodeUS = MVCode.q_US},
          new() { EE31Index = 3, MVCode = MVCode.VpV,  MVCodeUS = MVCode.VpV_US},
          new() { EE31Index = 4, MVCode = MVCode.Vpm3, MVCodeUS = MVCode.Vpf3},
          new() { EE31Index = 5, MVCode = MVCode.Vpm,  MVCodeUS = MVCode.Vpf},
          new() { EE31Index = 6, MVCode = MVCode.p,    MVCodeUS = MVCode.p_US},
          new() { EE31Index = 7, MVCode = MVCode.T,    MVCodeUS = MVCode.T_US},
          new() { EE31Index = 8, MVCode = MVCode.mr,   MVCodeUS = MVCode.mr_US},
          new() { EE31Index = 13, MVCode = MVCode.Td,  MVCodeUS = MVCode.Td},
          new() { EE31Index = 14, MVCode = MVCode.Th,  MVCodeUS = MVCode.Th},
        ] }
      }
    };
    /// <inheritdoc />
    public override string DeviceName => "EE300Ex";

    /// <inheritdoc />
    public override EmulationFirmwareInfo Firmware => new EmulationFirmwareInfo(1000005);

    /// <summary>
    /// HW code used in the communication protocol.
    /// </summary>
    public ushort HWCode => 47802;

    /// <summary>
    /// Version type as string e.g. "EE26".
    /// </summary>
    public override string ModelText => "3001";

    /// <inheritdoc />
    public virtual IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } = [
      EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(6292), BitConverter.GetBytes((float)0)),
      EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(6288), BitConverter.GetBytes((float)1)),
      EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(6326), new byte[] {(byte)DateTime.Now.Day, (byte)DateTime.Now.Month, (byte)(DateTime.Now.Year - 2000)}),
      EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(6300), BitConverter.GetBytes((float)0)),
      EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(6296), BitConverter.GetBytes((float)1)),
      EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(6322), new byte[] {(byte)DateTime.Now.Day, (byte)DateTime.Now.Month, (byte)(DateTime.Now.Year - 2000)}),
      EmulationCommand.Create(new GenericEmulationCommand(0x73), new byte[1]),
      EmulationCommand.Create(new GenericEmulationCommand(0x58), new byte[1]),
      EmulationCommand.Create(new byte[] { 0x2C, 0x2D, 0x5F, 0xCD, 0xA1, 0xA3, 0xE0, 0xE1, 0xE7 }, (EE31NAKError)254),
      EmulationCommand.Create(new SetModeConfCmdParams(30, EE31Value.Byte0), new GetModeConfCmdParams(30)),
      EmulationCommand.Create(new SetModeConfCmdParams(31, new EE31Value {Float = 0.5f}), new GetModeConfCmdParams(31)),
    ];

    #endregion Properties
  }
}
