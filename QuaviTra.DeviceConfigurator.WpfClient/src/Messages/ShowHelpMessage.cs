using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

namespace QuaviTra.DeviceConfigurator.WpfClient.Messages;

/// <summary>
/// Opens the help window for a view model; a view model without help closes it.
/// </summary>
public class ShowHelpMessage
{
    public ShowHelpMessage(LocalizationViewModelBase viewModel)
    {
        HelpTextViewModel = viewModel?.HelpTextViewModel;
    }

    public HelpTextViewModel HelpTextViewModel { get; }
}
