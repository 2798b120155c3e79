using System.ComponentModel;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

/// <summary>
/// Provides an interface to online help for all classes where the help is
/// implemented but didn't require access to another associated interface.
/// </summary>
public interface IHelpText : INotifyPropertyChanged
{
    /// <summary>
    /// The HelpText for the current implementing class.
    /// </summary>
    HelpTextViewModel HelpTextViewModel { get; }

    /// <summary>
    /// Indicates whether the associated Help is available.
    /// </summary>
    bool IsHelpAvailable { get; }

    /// <summary>
    /// Access to create the base HelpTextLines.
    /// </summary>
    IEnumerable<HelpTextLine> HelpTextLines { get; }
}
