/*
 * Wraps a device's display settings and its display window lines for editing, and writes them back
 * on sync. InitializeViewModelAsync loads both from the device. InitDisplaySettings then builds
 * one DisplayWindowLineViewModel per device line and shows only those the selected mode allows.
 * Edits are made directly on the shared settings object and tracked as dirty through
 * HandleDirtyInfo. SyncConfigurationAsync sends every line view model, shown or hidden, together
 * with the settings. While the view is selected, a one-second timer polls device errors, and
 * changes to measurement values rebuild the lines.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public class DisplayViewModel : DeviceDetailViewModelBase<DisplayViewModel>
{
    /// <summary>
    /// Set by InitializeViewModelAsync. Most properties below read through it with no null check,
    /// so it must be loaded before they are bound.
    /// </summary>
    private IDisplaySettings displaySettings;
    private IReadOnlyCollection<IDisplayWindowLine> displayLines;
    private bool hasDisplayError;
    /// <summary>
    /// Brightness and contrast are held here as int? for range validation and are copied back into
    /// the settings as bytes only during sync.
    /// </summary>
    private int? brightness;
    private int? contrast;

    /// <summary>
    /// Holds only the lines visible in the current mode.
    /// </summary>
    public ObservableCollection<DisplayWindowLineViewModel> DisplayLines { get; } = new();
    /// <summary>
    /// Holds a view model for every device line, including hidden ones. Sync and the rebuild check
    /// in DevicePropertyChanged both use this list.
    /// </summary>
    private readonly List<DisplayWindowLineViewModel> displayWindowLineViewModels = [];

    public DisplayViewModel(IComDeviceManager deviceManager)
        : base(deviceManager)
    {
    }

    /// <summary>
    /// A help line is shown only when its IsAvailableFunc returns true. The EE160 modes text needs
    /// both that model prefix and more than one selectable mode.
    /// </summary>
    public override IEnumerable<HelpTextLine> HelpTextLines =>
    [
        new HelpTextHeaderLine { TextResourceKey = LabelKey },
        new HelpTextLine
        {
            TextResourceKey = "DeviceDisplaySettings_Probes_Description",
            IsAvailableFunc = () => Device?.IsFeatureAvailable(DeviceFeature.Probes) ?? false
        },
        new HelpTextLine
        {
            TextResourceKey = "DeviceDisplaySettings_RangeVisualization_Description",
            IsAvailableFunc = () => RangeVisualization.HasValue
        },
        new HelpTextLine
        {
            TextResourceKey = "DeviceDisplaySettings_EE160_Modes_Description",
            IsAvailableFunc = () => (Device?.ModelText.StartsWith("EE160") ?? false) && HasSelectableModes
        },
    ];

    #region Module settings

    public bool RangeBarShow
    {
        get => displaySettings.RangeBarSettings?.IsEnabled ?? false;
        set
        {
            if (displaySettings.RangeBarSettings != null)
            {
                // HandleDirtyInfo is called before the assignment because it compares the old
                // value with the new one.
                HandleDirtyInfo(nameof(RangeBarShow), displaySettings.RangeBarSettings.IsEnabled, value);
                displaySettings.RangeBarSettings.IsEnabled = value;
                RaisePropertyChanged(() => RangeBarShow);
            }
        }
    }

    public bool? IsDisplayActive
    {
        get => displaySettings.Active;
        set
        {
            HandleDirtyInfo(nameof(IsDisplayActive), displaySettings.Active, value);
            displaySettings.Active = value;
            RaisePropertyChanged(() => IsDisplayActive);
        }
    }

    public bool HasDisplayError
    {
        get => hasDisplayError;
        set => SetProperty(ref hasDisplayError, value);
    }

    /// <summary>
    /// A single available mode gives the user nothing to choose, so the mode selector needs at
    /// least two.
    /// </summary>
    public bool HasSelectableModes => displaySettings.AvailableModes.Count > 1;
    public bool HasRangeBarSettings => displaySettings.RangeBarSettingsAvailableByMode;

    public IDisplaySettings DisplaySettings
    {
        get => displaySettings;
        set => SetProperty(ref displaySettings, value);
    }

    public ushort? AlternationInterval
    {
        get => displaySettings.AlternationIntervalMs;
        set
        {
            HandleDirtyInfo(nameof(AlternationInterval), displaySettings.AlternationIntervalMs, value);
            displaySettings.AlternationIntervalMs = value;
            RaisePropertyChanged(() => AlternationInterval);
        }
    }

    public bool? Backlight
    {
        get => displaySettings.Backlight;
        set
        {
            HandleDirtyInfo(nameof(Backlight), displaySettings.Backlight, value);
            displaySettings.Backlight = value;
            RaisePropertyChanged(() => Backlight);
        }
    }

    /// <summary>
    /// The Range attribute only reports values outside 0–100 as validation errors; it does not stop
    /// them being stored.
    /// </summary>
    [Range(0, 100, ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.DefaultRangeValidationMessage))]
    public int? BrightnessActivePct
    {
        get => brightness;
        set => TrackSetProperty(ref brightness, value);
    }

    [Range(0, 100, ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.DefaultRangeValidationMessage))]
    public int? ContrastPct
    {
        get => contrast;
        set => TrackSetProperty(ref contrast, value);
    }

    /// <summary>
    /// True when the device reports at least one global setting. A null value means the device does
    /// not support that setting.
    /// </summary>
    public bool HasGlobalDisplaySettings =>
        AlternationInterval != null
        || ContrastPct != null
        || BrightnessActivePct != null
        || Backlight != null
        || Orientation != null
        || DisplaySettings.DisplaySettingsI2c != null;

    public DisplayOrientation? Orientation
    {
        get => displaySettings.Orientation;
        set
        {
            HandleDirtyInfo(nameof(Orientation), displaySettings.Orientation, value);
            displaySettings.Orientation = value;
            RaisePropertyChanged(() => Orientation);
        }
    }

    public bool? RangeVisualization
    {
        get => displaySettings.DisplaySettingsI2c?.RangeVisualization;
        set
        {
            if (displaySettings.DisplaySettingsI2c != null)
            {
                HandleDirtyInfo(nameof(RangeVisualization), displaySettings.DisplaySettingsI2c.RangeVisualization, value);
                displaySettings.DisplaySettingsI2c.RangeVisualization = value;
                RaisePropertyChanged(() => RangeVisualization);
            }
        }
    }

    public bool? RestrictDisplayToLimits
    {
        get => displaySettings.DisplaySettingsI2c?.RestrictDisplayToLimits;
        set
        {
            if (displaySettings.DisplaySettingsI2c != null)
            {
                HandleDirtyInfo(nameof(RestrictDisplayToLimits), displaySettings.DisplaySettingsI2c.RestrictDisplayToLimits, value);
                displaySettings.DisplaySettingsI2c.RestrictDisplayToLimits = value;
                RaisePropertyChanged(() => RestrictDisplayToLimits);
            }
        }
    }

    public DisplayMode? SelectedDisplayMode
    {
        get => displaySettings.Mode;
        set
        {
            // An unchanged value returns early, so re-selecting the current mode neither marks the
            // page dirty nor rebuilds the lines.
            if (displaySettings.Mode != value)
            {
                HandleDirtyInfo(nameof(SelectedDisplayMode), displaySettings.Mode, value);
                displaySettings.Mode = value;
                RaisePropertyChanged(() => SelectedDisplayMode);
                // HasRangeBarSettings depends on the mode and is passed into each line view model,
                // so it is refreshed before the lines are rebuilt.
                RaisePropertyChanged(() => HasRangeBarSettings);
                InitDisplaySettings();
            }
        }
    }

    /// <summary>
    /// Checks the visible lines only, so read-only lines hidden by the current mode do not trigger
    /// the info.
    /// </summary>
    public bool ShowProbeDiscoveryInfo => (Device?.IsFeatureAvailable(DeviceFeature.Probes) ?? false) &&
                                          DisplayLines.Any(x => x.DisplayWindowLine.IsReadOnly);

    public bool? UseSensorLimits
    {
        get => displaySettings.DisplaySettingsI2c?.UseSensorLimits;
        set
        {
            if (displaySettings.DisplaySettingsI2c != null)
            {
                HandleDirtyInfo(nameof(UseSensorLimits), displaySettings.DisplaySettingsI2c.UseSensorLimits, value);
                displaySettings.DisplaySettingsI2c.UseSensorLimits = value;
                RaisePropertyChanged(() => UseSensorLimits);
                // Each visible line gets its warning range recalculated for its measurand. A null
                // value is passed as false. Hidden lines keep their old warning limits.
                foreach (var displayWindowLineViewModel in DisplayLines)
                {
                    var warningMin = displayWindowLineViewModel.WarningMin;
                    var warningMax = displayWindowLineViewModel.WarningMax;

                    // UpdateRange works on the limits through ref parameters, so they are copied
                    // into locals and then assigned back through the line's properties.
                    displaySettings.DisplaySettingsI2c.UpdateRange(
                        displayWindowLineViewModel.DisplayWindowLine.SelectedDataPoint.Measurand, value.GetValueOrDefault(),
                        ref warningMin, ref warningMax);

                    displayWindowLineViewModel.WarningMin = warningMin;
                    displayWindowLineViewModel.WarningMax = warningMax;
                }
            }
        }
    }

    public override bool HasChangedData
    {
        get
        {
            // Changes in visible lines count as well. Edits in hidden lines are not seen here.
            if (!base.HasChangedData)
            {
                return DisplayLines.Any(line => line.HasChangedData);
            }

            return true;
        }
    }

    public override bool HasValidationErrors
    {
        get
        {
            // A page-level Error string counts as a validation error alongside the base result and
            // the errors of the visible lines.
            if (!base.HasValidationErrors &&
                string.IsNullOrEmpty(Error))
            {
                return DisplayLines.Any(x => !string.IsNullOrEmpty(x.Error));
            }

            return true;
        }
    }

    #endregion

    protected override string LabelKey => "DeviceMenu_DisplaySettings";

    /// <summary>
    /// The page needs display lines; probe support is optional and only changes the help text and
    /// the probe discovery info.
    /// </summary>
    protected override DeviceFeature[] RequiredDeviceFeatures => [DeviceFeature.DisplayLines];
    protected override DeviceFeature[] OptionalDeviceFeatures => [DeviceFeature.Probes];

    public override void InitializeViewModel()
    {
        // The handler is removed again in Dispose.
        Device.PropertyChanged += DevicePropertyChanged;
        UpdateTimerIntervalMs = 1000;
    }

    public override async Task InitializeViewModelAsync()
    {
        (displaySettings, displayLines) = await Device.GetDisplaySettingsAsync();

        // Values are copied into the tracked fields directly, bypassing TrackSetProperty, so
        // loading does not mark the page as changed.
        brightness = displaySettings.BrightnessPct;
        contrast = displaySettings.ContrastPct;

        InitDisplaySettings();
    }

    public override async Task SyncConfigurationAsync(ILogger logger)
    {
        try
        {
            if (!IsInitialized)
                return;

            // Polling is stopped during the write. On failure the exception is rethrown before the
            // timer is re-enabled, so polling stays off.
            UpdateTimerEnabled = false;
            logger.LogInformation("Sync DisplayViewModel started ...");
            var lines = displayWindowLineViewModels.Select(line => line.DisplayWindowLine).ToList();
            logger.LogInformation("Sync display window lines");
            if (logger.IsEnabled(LogLevel.Information))
            {
                foreach (var line in lines)
                {
                    logger.LogInformation("Display window line: {line}", line);
                }
            }

            // Convert.ToByte throws OverflowException for values outside 0–255.
            displaySettings.BrightnessPct = brightness != null ? Convert.ToByte(brightness) : null;
            displaySettings.ContrastPct = contrast != null ? Convert.ToByte(contrast) : null;

            await Device.SetDisplaySettingsAsync(DisplaySettings, lines);

            logger.LogInformation("Sync DisplayViewModel successfully completed");
            // Changes are cleared only after SetDisplaySettingsAsync returns without an exception.
            ClearChanges();
            UpdateTimerEnabled = true;
        }
        catch (Exception e)
        {
            logger.LogError(e, "Sync DisplayViewModel aborted");
            throw;
        }
    }

    public override void ClearChanges()
    {
        base.ClearChanges();
        foreach (var displayLine in DisplayLines)
        {
            displayLine.ClearChanges();
        }
    }

    protected override async Task UpdateTimerElapsedAsync()
    {
        // Sets the error flag when any reported device error has the DisplayCommunication code.
        var deviceErrors = await Device.GetDeviceErrorsAsync();
        HasDisplayError = deviceErrors.Any(x => x.Code == ErrorCode.DisplayCommunication);
    }

    protected override void Dispose(bool disposing)
    {
        // The null check covers disposal before a device was ever assigned.
        Device?.PropertyChanged -= DevicePropertyChanged;
        base.Dispose(disposing);
    }

    protected override void SelectDetailView()
    {
        UpdateTimerEnabled = true;
    }

    protected override void DeselectDetailView()
    {
        UpdateTimerEnabled = false;
    }

    protected override void LanguageChanged()
    {
        base.LanguageChanged();

        // The lines are rebuilt so that new view models pick up text in the new language.
        if (Device != null)
        {
            InitDisplaySettings();
        }
    }

    /// <summary>
    /// Rebuilds both line collections from the loaded lines, dropping any unsaved state in the old
    /// line view models.
    /// </summary>
    private void InitDisplaySettings()
    {
        DisplayLines.Clear();
        displayWindowLineViewModels.Clear();
        // Before the device data has loaded, displayLines is null and the loop adds nothing.
        foreach (var displayLine in displayLines ?? [])
        {
            // Every line gets a view model, and it goes into the full list before the visibility
            // test. Hidden lines are therefore still written on sync. Example: in TwoLines with
            // four lines, all four are synced but only two are shown.
            var line = new DisplayWindowLineViewModel(displayLine, displaySettings, HasRangeBarSettings);
            displayWindowLineViewModels.Add(line);

            // OneLineAlternating, no mode, or an empty mode list show every line. OneLine, TwoLines,
            // ThreeLines and FourLines show only the first 1, 2, 3 and 4 lines. A line that gets here is skipped.
            if ((SelectedDisplayMode != DisplayMode.OneLine || DisplayLines.Count >= 1) &&
                (SelectedDisplayMode != DisplayMode.TwoLines || DisplayLines.Count >= 2) &&
                (SelectedDisplayMode != DisplayMode.ThreeLines || DisplayLines.Count >= 3) &&
                (SelectedDisplayMode != DisplayMode.FourLines || DisplayLines.Count >= 4) &&
                SelectedDisplayMode != DisplayMode.OneLineAlternating &&
                SelectedDisplayMode != null && displaySettings.AvailableModes.Count != 0)
            {
                continue;
            }

            DisplayLines.Add(line);
        }
    }

    private void DevicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IEEDevice.MeasurementValues))
        {
            // The event can come from outside the UI thread, and a bound ObservableCollection must
            // be changed on the dispatcher. Invoke blocks until the rebuild is done.
            // Lines with unsaved edits or validation errors are kept, so their state is not lost.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (!displayWindowLineViewModels.Any(line => line.HasChangedData || !string.IsNullOrEmpty(line.Error)))
                {
                    InitDisplaySettings();
                }
            }));
        }
    }
}
