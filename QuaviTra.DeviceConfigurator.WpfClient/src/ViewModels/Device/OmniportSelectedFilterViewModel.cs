/*
 * Holds a filter's name and whether it is selected, raising property-change notifications through
 * SetProperty when either one is set.
 */
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

internal class OmniportSelectedFilterViewModel : NotifyPropertyChanged
{
    private string name;
    private bool selected;

    public string Name
    {
        get => name;
        set => SetProperty(ref name, value);
    }

    public bool Selected
    {
        get => selected;
        set => SetProperty(ref selected, value);
    }
}
