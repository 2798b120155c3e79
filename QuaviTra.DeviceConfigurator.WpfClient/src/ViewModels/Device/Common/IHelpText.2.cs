/*
 * Contract for objects that expose a help text view model and an availability flag, and raise
 * property change notifications.
 */
using System.ComponentModel;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

public interface IHelpText : INotifyPropertyChanged
{
    public HelpTextViewModel HelpTextViewModel { get; }
    
    public bool IsHelpAvailable { get; }
}
