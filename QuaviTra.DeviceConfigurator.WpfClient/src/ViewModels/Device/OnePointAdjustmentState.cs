/*
 * Steps of a one-point adjustment: start, stabilization, then finished.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public enum OnePointAdjustmentState
{
    StartPointOne,
    StabilizationPointOne,
    AdjustmentFinished
}
