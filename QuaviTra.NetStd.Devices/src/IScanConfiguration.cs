namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Where and how a scan looks for devices (a serial port or a BLE device).
    /// </summary>
    public interface IScanConfiguration
    {
    }
}
