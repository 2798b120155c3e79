using System.ComponentModel;

namespace QuaviTra.DeviceConfigurator.WpfClient.Messages;

/// <summary>
/// Opens a content view model in the breadcrumb; a root message starts a new trail.
/// </summary>
public class OpenContentViewModelMessage
{
    public OpenContentViewModelMessage(INotifyPropertyChanged contentVm, Func<string> breadcrumbLabel, bool isRoot)
    {
        ContentVm = contentVm;
        BreadcrumbLabel = breadcrumbLabel;
        IsRoot = isRoot;
    }

    public INotifyPropertyChanged ContentVm { get; }

    public Func<string> BreadcrumbLabel { get; }

    public bool IsRoot { get; }
}
