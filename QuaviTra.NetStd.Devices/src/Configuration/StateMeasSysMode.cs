namespace QuaviTra.NetStd.Devices.Configuration;

/// <summary>
/// State mode of the measuring system of a room sensor.
/// </summary>
internal enum StateMeasSysMode
{
  Filtered = 1,
}
