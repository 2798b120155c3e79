/*
 * Stages of a factory reset: start, running, error or finished.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public enum FactoryResetState
{
    Start,
    Running,
    Error,
    Finished
}
