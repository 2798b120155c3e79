/*
 * Cross-section shape of a tube: round or square.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public enum TubeShape
{
    Round,
    Square
}
