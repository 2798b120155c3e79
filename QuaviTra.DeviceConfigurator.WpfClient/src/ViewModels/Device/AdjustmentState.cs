/*
 * Three stages of an adjustment, in declared order: Start, Stabilization, Finished.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public enum AdjustmentState
{
    Start,
    Stabilization,
    Finished
}
