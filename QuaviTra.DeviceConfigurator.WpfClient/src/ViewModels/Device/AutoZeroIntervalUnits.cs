/*
 * Unit choices for an auto-zero interval: days, hours or minutes.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public enum AutoZeroIntervalUnits
{
    Days,
    Hours,
    Minutes
}
