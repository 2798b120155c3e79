/*
 * Carries an optional device serial number for configuration update checks.
 */
namespace QuaviTra.NetStd.Devices;

internal class ConfigurationUpdateInfos
{
  public string? SerialNumber { get; set; }
}
