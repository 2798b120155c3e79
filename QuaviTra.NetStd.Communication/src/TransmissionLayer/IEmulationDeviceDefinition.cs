using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

/// <summary>
/// Abstraction interface for a emulation device definition.
/// </summary>
public interface IEmulationDeviceDefinition {

	/// <summary>
	/// Gets the bus addr.
	/// </summary>
	/// <value>The bus addr.</value>
	public ushort BusAddr { get; }

	/// <summary>
	/// Gets the type of the bus protocol.
	/// </summary>
	/// <value>The type of the bus protocol.</value>
	public BusProtocolType BusProtocol { get; }

	/// <summary>
	/// Gets the command converters.
	/// </summary>
	/// <value>The command converters.</value>
	public IEECmdConverters? CmdConverters { get; }

	/// <summary>
	/// Gets the name of the device.
	/// </summary>
	/// <value>The name of the device.</value>
	public string DeviceName { get; }

	/// <summary>
	/// Gets the firmware.
	/// </summary>
	/// <value>The firmware.</value>
	public EmulationFirmwareInfo Firmware { get; }

	/// <summary>
	/// Gets a value indicating whether this instance has display.
	/// </summary>
	/// <value><c>true</c> if this instance has display; otherwise, <c>false</c>.</value>
	public bool HasDisplay { get; }

	/// <summary>
	/// Gets the hw code.
	/// </summary>
	/// <value>The hw code.</value>
	public ushort HWCode { get; }

	/// <summary>
	/// Gets the supported measurands.
	/// </summary>
	/// <value>The supported measurands.</value>
	public IReadOnlyCollection<MVCode> Measurements { get; }

	/// <summary>
	/// Gets the model code.
	/// </summary>
	/// <value>The model code.</value>
	public ushort ModelCode { get; }

	/// <summary>
	/// Gets the model text.
	/// </summary>
	/// <value>The model text.</value>
	public string ModelText { get; }
}
