/*
 * Holds the constructor and warning limits of a display line. WarningMin and WarningMax are not
 * stored here: they read from and write to the selected data point of the device's display line
 * object. If the selection changes, they therefore refer to the new data point.
 */
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public partial class DisplayWindowLineViewModel
{
    public DisplayWindowLineViewModel(IDisplayWindowLine displayLine, IDisplaySettings displaySettings, bool hasRangeBarSettings)
        : base(displayLine, hasRangeBarSettings)
    {
        DisplayWindowLine = displayLine;
        this.displaySettings = displaySettings;
        HasRangeBarSettings = hasRangeBarSettings;
        // Runs last, after the display line, the display settings and the range bar flag have been
        // set.
        InitRangeBarLimits();
    }

    /// <summary>
    /// Lower warning limit of the selected data point.
    /// </summary>
    public float WarningMin
    {
        get => DisplayWindowLine.SelectedDataPoint.WarningMin;
        set
        {
            // The old value is read through the getter, so this call must stay before the
            // assignment below; otherwise old and new values would be equal.
            HandleDirtyInfo(nameof(WarningMin), WarningMin, value);
            DisplayWindowLine.SelectedDataPoint.WarningMin = value;
            RaisePropertyChanged(nameof(WarningMin));
        }
    }

    /// <summary>
    /// Upper warning limit of the selected data point.
    /// </summary>
    public float WarningMax
    {
        get => DisplayWindowLine.SelectedDataPoint.WarningMax;
        set
        {
            HandleDirtyInfo(nameof(WarningMax), WarningMax, value);
            DisplayWindowLine.SelectedDataPoint.WarningMax = value;
            RaisePropertyChanged(nameof(WarningMax));
        }
    }
}
