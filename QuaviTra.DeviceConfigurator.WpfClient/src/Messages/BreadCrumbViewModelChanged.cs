namespace QuaviTra.DeviceConfigurator.WpfClient.Messages;

/// <summary>
/// Sent when the breadcrumb shows another content view model.
/// </summary>
public class BreadCrumbViewModelChanged
{
}
