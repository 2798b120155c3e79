namespace QuaviTra.NetStd.Devices.Ports;

/// <summary>
/// Represents a Device port implementation for communicatiing over bluetooth LE (Hard4).
/// </summary>
public interface IDevicePortBLE : IDevicePort
{
    /// <summary>
    /// Gets or sets the GUID to scan for.
    /// </summary>
    Guid? GuidToScan { get; set; }
}
