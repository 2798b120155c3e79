/*
 * Wraps each help text line in a HelpTextLineViewModel for binding, and UpdateHelpText asks every
 * wrapper to refresh itself.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MoreLinq;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

public class HelpTextViewModel : NotifyPropertyChanged
{
    public HelpTextViewModel(IEnumerable<HelpTextLine> helpTextLines)
    {
        // The wrappers keep the order of the input sequence.
        helpTextLines.ForEach(x => HelpTextLines.Add(new HelpTextLineViewModel(x)));
    }

    public ObservableCollection<HelpTextLineViewModel> HelpTextLines { get; } =
        new ObservableCollection<HelpTextLineViewModel>();

    public void UpdateHelpText() => HelpTextLines.ForEach(x => x.Update());
}
