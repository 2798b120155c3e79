using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.TransmissionLayer {
  /// <summary>
  /// Terminal with Modbus bus protocol.
  /// </summary>
  internal class EE310 : EmulationDeviceBase, IEmulationDeviceDefinition {
    #region Properties

    /**
    * @ingroup versions
    * Bus address used in the communication protocol.
    */
    public ushort BusAddr => 231;

    /// <inheritdoc />
    public override BusProtocolType BusProtocol => BusProtocolType.Modbus;

    /// <inheritdoc />
    public override bool HasDisplay => true;

    /// <summary>
    /// HW code used in the communication protocol.
    /// </summary>
    public ushort HWCode => 20730;

    /// <summary>
    /// Version type as string e.g. "EE310".
    /// </summary>
    public override string ModelText => "EE310";

    #endregion Properties
  }
}
