using QuaviTra.NetStd.Devices;

namespace QuaviTra.DeviceConfigurator.WpfClient.Messages;

/// <summary>
/// Rescans the port that holds <see cref="Device"/>.
/// </summary>
public class ScanPortMessage
{
    public IEEDevice Device { get; set; }
}
