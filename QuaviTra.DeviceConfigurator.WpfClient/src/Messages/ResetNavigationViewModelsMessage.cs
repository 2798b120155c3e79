using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

namespace QuaviTra.DeviceConfigurator.WpfClient.Messages;

/// <summary>
/// The device's configuration changed as a whole: every screen but the sender reads it again.
/// </summary>
public class ResetNavigationViewModelsMessage
{
    public ResetNavigationViewModelsMessage(DeviceDetailViewModelBase sender)
    {
        Sender = sender;
    }

    public DeviceDetailViewModelBase Sender { get; }
}
