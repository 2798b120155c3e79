using QuaviTra.DeviceConfigurator.WpfClient.Services;

using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

/// <summary>
/// Viewmodel storing the help text lines to display in a viewport helptext control.
/// </summary>
public class HelpTextViewModel : NotifyPropertyChanged
{
    readonly List<HelpTextLineViewModel> helpTextLines = [];

    /// <summary>
    /// Initializes a new instance of <see cref="HelpTextViewModel"/>.
    /// </summary>
    /// <param name="helpTextLines">The onlinehelp datalines.</param>
    public HelpTextViewModel(IEnumerable<HelpTextLine> helpTextLines)
    {
        foreach (var line in helpTextLines)
        {
            this.helpTextLines.Add(new HelpTextLineViewModel(line));
        }
    }
    /// <summary>
    /// Forces a property update with all lines to provide translation
    /// updates.
    /// </summary>
    public void UpdateHelpText()
    {
        // Each line raises its Text change before the collection notification, so bound views pick
        // up the new translations.
        helpTextLines.ForEach(l => l.Update());

        RaisePropertyChanged(nameof(HelpTextLines));
    }

    /// <summary>
    /// Gets a collection of <see cref="HelpTextLineViewModel"/> for use in UI.
    /// </summary>

    public IEnumerable<HelpTextLineViewModel> HelpTextLines => helpTextLines;
}
