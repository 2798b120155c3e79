/*
 * Two states of an error output, named Ruhezustand and Angesteuert.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public enum ErrorOutputState
{
    Ruhezustand,
    Angesteuert
}
