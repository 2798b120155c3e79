/*
 * Pairs a value with a display name and a bindable IsSelected flag.
 */
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

public class SelectableViewModel<T> : NotifyPropertyChanged
{
    private bool isSelected;

    public SelectableViewModel(T value, string name, bool isSelected = false)
    {
        Value = value;
        Name = name;
        // Goes through SetProperty, though nothing can be listening yet inside the constructor.
        IsSelected = isSelected;
    }

    public bool IsSelected
    {
        get => isSelected;
        set => SetProperty(ref isSelected, value);
    }

    public string Name { get; private set; }

    public T Value { get; private set; }
}
