/*
 * Steps of a two-point adjustment: start and stabilize point one, then point two, then finished.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public enum TwoPointAdjustmentState
{
    StartPointOne,
    StabilizationPointOne,
    StartPointTwo,
    StabilizationPointTwo,
    AdjustmentFinished
}
