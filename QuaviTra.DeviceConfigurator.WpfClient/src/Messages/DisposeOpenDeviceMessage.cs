namespace QuaviTra.DeviceConfigurator.WpfClient.Messages;

/// <summary>
/// Closes the screens of the open device.
/// </summary>
public class DisposeOpenDeviceMessage
{
}
