using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

/// <summary>
/// Emulation of EE360 device with probably 1.1.x firmware.
/// </summary>
internal class EE360 : EmulationDeviceBase, IEmulationDeviceDefinition
{
	/// <summary>
	/// Gets the bus address according to manual.
	/// </summary>
	/// <value>
	/// The bus address according to manual.
	/// </value>
	public ushort BusAddr => 0xE7; // 231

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
	public ushort HWCode => 0x50FA;

	/// <summary>
	/// Gets the model text.
	/// </summary>
	/// <value>
	/// The model text.
	/// </value>
	public override string ModelText => "EE360";
}

/// <summary>
/// Variant of EE360 that keeps its bus address 0xE7, Modbus protocol and hardware code 0x50FA
/// unchanged.
/// </summary>
internal class EE360_WCP : EE360
{
	/// <summary>
	/// Model text is the only value that tells this variant apart from EE360, so it must stay
	/// distinct from "EE360".
	/// </summary>
	public override string ModelText => "EE360_WCP";
}
