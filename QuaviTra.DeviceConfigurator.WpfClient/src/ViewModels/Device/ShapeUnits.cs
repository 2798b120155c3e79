/*
 * Two unit choices for shape dimensions, mm and inch.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public enum ShapeUnits
{
    mm,
    inch
}
