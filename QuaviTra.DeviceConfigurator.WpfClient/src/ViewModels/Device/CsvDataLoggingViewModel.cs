/*
 * Backs the CSV logging page. Format and limit options are read from and written straight to the
 * shared CsvSettings, while the nine radio-style flags live only in this view model and are
 * derived from those stored values. InitializeViewModel must run before the page is used: it sets
 * the flags, asks the device whether a recording is already running and to which file, builds the
 * preview, and then subscribes to the device's logging-changed event. Start and Stop hand the path
 * and the settings object to the device. Within this class, LoggingActive changes only during
 * initialisation or when the device reports back, and that change refreshes the three commands and
 * AreSettingsEnabled.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;
using softaware.ViewPort.Commands;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows.Forms;
using System;
using SysMath = System.Math;
using System.Resources;
using System.Windows;
using QuaviTra.NetStd.Devices.CsvLogging;

/// <summary>
/// Configures and controls CSV recording on the device; settings are written straight into the
/// application settings instead of a device sync.
/// </summary>
public class CsvDataLoggingViewModel : DeviceDetailAuthViewModelBase<CsvDataLoggingViewModel>
{
    /// <summary>
    /// Used both as the file dialog's default extension and as the ending StartLoggingHandler
    /// forces onto the path.
    /// </summary>
    private const string CsvExt = ".csv";

    /// <summary>
    /// Every format and limit property below reads and writes this object's CsvSettings directly,
    /// so edits take effect without a sync. The same object is passed to the device on start.
    /// </summary>
    private readonly ApplicationSettings applicationSettings;
    /// <summary>
    /// Cached preview text. GenerateDummyData writes this field directly, so every rebuild raises
    /// the change notification, even when the text is unchanged.
    /// </summary>
    private string dummyData;
    /// <summary>
    /// Held only here and not in the settings; it is filled from the device in InitSettings and by
    /// the file dialog.
    /// </summary>
    private string logfilePath;
    private bool loggingActive;
    /// <summary>
    /// These nine flags are view state only and are never persisted. They are rebuilt from the
    /// stored separator, date format and decimal separator by the three Update*Buttons methods.
    /// </summary>
    private bool isSemicolonFieldSeperatorEnabled;
    private bool isCustomFieldSeperatorEnabled;
    private bool isTabFieldSeperatorEnabled;
    private bool isCustomDateFormatEnabled;
    private bool isEnglishDateFormatEnabled;
    private bool isLocalDateFormatEnabled;
    private bool isEnglishDecimalSeperatorEnabled;
    private bool isLocalDecimalSeperatorEnabled;
    private bool isCustomDecimalSeperatorEnabled;

    public CsvDataLoggingViewModel(IComDeviceManager deviceManager, ApplicationSettings applicationSettings, Auth0ClientService auth0ClientService)
        : base(deviceManager, auth0ClientService)
    {
        this.applicationSettings = applicationSettings;

        // Start needs a path, no recording in progress, and a positive hour limit whenever the
        // limit is switched on.
        this.StartLogging = new Command(this.StartLoggingHandler, () => !string.IsNullOrEmpty(this.LogfilePath) && !this.LoggingActive && (!this.MaxRecordingEnabled || this.MaxRecordingHours > 0));

        // Stop is enabled exactly while the device reports a running recording.
        this.StopLogging = new Command(this.StopLoggingHandler, () => this.LoggingActive);

        // A file can only be chosen while nothing is recording.
        this.OpenExplorer = new Command(this.OpenExplorerHandler, () => !this.LoggingActive);
    }

    /// <summary>
    /// Exposed statically so the view can list the interval choices; the values come from
    /// CsvSettings.
    /// </summary>
    public static int[] AvailableIntervals => CsvSettings.AvailableIntervalSeconds;

    public Command StartLogging { get; set; }

    public Command StopLogging { get; set; }

    public Command OpenExplorer { get; set; }

    /// <summary>
    /// Derived from LoggingActive, whose setter raises this property's change, so every setting
    /// locks while recording.
    /// </summary>
    public bool AreSettingsEnabled => !this.LoggingActive;
    /// <summary>
    /// Switched off because all values are applied by the setters; see SyncConfigurationAsync.
    /// </summary>
    public override bool IsSyncAllowed => false;

    /// <summary>
    /// A new array is built on each read, and its single line is always available.
    /// </summary>
    public override IEnumerable<HelpTextLine> HelpTextLines =>
        new HelpTextLine[ ] 
        {
            new HelpTextLine() { TextResourceKey = "DeviceMenu_CsvLogging_Description", IsAvailableFunc = () => true },
        };

    public string LogfilePath
    {
        get => this.logfilePath; 
        set
        {
            // Start's predicate depends on the path, so the command is re-queried after every
            // assignment, even one that changes nothing.
            this.SetProperty(ref this.logfilePath, value);

            this.StartLogging?.RaiseCanExecuteChanged();
        }
    }

    public int Interval
    {
        get => this.applicationSettings.CsvSettings.IntervalSeconds;
        set
        {
            // Unlike the format setters, this one does not rebuild the preview.
            if(value != this.applicationSettings.CsvSettings.IntervalSeconds)
            {
                this.applicationSettings.CsvSettings.IntervalSeconds = value;
                this.RaisePropertyChanged(nameof(this.Interval));
            }
        }
    }

    public bool WriteHeader
    {
        get => this.applicationSettings.CsvSettings.WriteHeader;
        set
        {
            if(value != this.applicationSettings.CsvSettings.WriteHeader)
            {
                this.applicationSettings.CsvSettings.WriteHeader = value;
                this.RaisePropertyChanged(nameof(this.WriteHeader));

                // The preview is rebuilt from the updated settings.
                this.GenerateDummyData();
            }
        }
    }

    public bool IsCustomFieldSeperatorEnabled
    {
        get => this.isCustomFieldSeperatorEnabled;
        set
        {
            // The three separator flags act as a radio group: a flag can only be turned on, which
            // turns the others off; turning one off directly is ignored.
            if (value && value != this.isCustomFieldSeperatorEnabled)
            {
                // Choosing custom leaves the stored separator unchanged, so these flags stay as
                // set until the user edits the separator. UpdateFieldSeperatorButtons then
                // rederives them: typing "," keeps custom, while typing ";" over a stored tab
                // switches to semicolon.
                this.SetProperty(ref this.isCustomFieldSeperatorEnabled, value);
                // Backing fields are set directly so the sibling setters, which only react to
                // true, are not re-entered.
                this.isTabFieldSeperatorEnabled = false;
                this.isSemicolonFieldSeperatorEnabled = false;
                this.RaisePropertyChanged(nameof(this.IsTabFieldSeperatorEnabled));
                this.RaisePropertyChanged(nameof(this.IsSemicolonFieldSeperatorEnabled));
            }
        }
    }

    public bool IsTabFieldSeperatorEnabled
    {
        get => this.isTabFieldSeperatorEnabled;
        set
        {
            if (value && value != this.isTabFieldSeperatorEnabled)
            {
                this.SetProperty(ref this.isTabFieldSeperatorEnabled, value);
                // Setting the separator refreshes the button flags itself; the later assignments
                // here just repeat that outcome.
                this.FieldSeperator = "\t";
                this.isCustomFieldSeperatorEnabled = false;
                this.isSemicolonFieldSeperatorEnabled = false;
                this.RaisePropertyChanged(nameof(this.IsCustomFieldSeperatorEnabled));
                this.RaisePropertyChanged(nameof(this.IsSemicolonFieldSeperatorEnabled));
            }
        }
    }

    public bool IsSemicolonFieldSeperatorEnabled
    {
        get => this.isSemicolonFieldSeperatorEnabled;
        set
        {
            if (value && value != this.isSemicolonFieldSeperatorEnabled)
            {
                this.SetProperty(ref this.isSemicolonFieldSeperatorEnabled, value);
                this.FieldSeperator = ";";
                // If ";" is already stored, for example after Custom was picked without editing,
                // the FieldSeperator setter sees no change and skips UpdateFieldSeperatorButtons.
                // These direct resets are then what switch Custom off.
                this.isTabFieldSeperatorEnabled = false;
                this.isCustomFieldSeperatorEnabled = false;
                this.RaisePropertyChanged(nameof(this.IsTabFieldSeperatorEnabled));
                this.RaisePropertyChanged(nameof(this.IsCustomFieldSeperatorEnabled));
            }
        }
    }

    public bool IsLocalDateFormatEnabled
    {
        get => this.isLocalDateFormatEnabled;
        set
        {
            if (value && value != this.isLocalDateFormatEnabled)
            {
                this.SetProperty(ref this.isLocalDateFormatEnabled, value);
                // Day-first with dots, down to hundredths of a second (ff).
                this.TimeStampFormat = "dd.MM.yyyy HH:mm:ss.ff";
                this.isEnglishDateFormatEnabled = false;
                this.isCustomDateFormatEnabled = false;
                this.RaisePropertyChanged(nameof(this.IsEnglishDateFormatEnabled));
                this.RaisePropertyChanged(nameof(this.IsCustomDateFormatEnabled));
            }
        }
    }

    public bool IsEnglishDateFormatEnabled
    {
        get => this.isEnglishDateFormatEnabled;
        set
        {
            if (value && value != this.isEnglishDateFormatEnabled)
            {
                this.SetProperty(ref this.isEnglishDateFormatEnabled, value);
                // The escaped slashes are written literally rather than replaced by the current
                // culture's date separator. M and d give the month and day without leading zeros.
                this.TimeStampFormat = "M\\/d\\/yyyy HH:mm:ss.ff";
                this.isLocalDateFormatEnabled = false;
                this.isCustomDateFormatEnabled = false;
                this.RaisePropertyChanged(nameof(this.IsLocalDateFormatEnabled));
                this.RaisePropertyChanged(nameof(this.IsCustomDateFormatEnabled));
            }
        }
    }

    public bool IsCustomDateFormatEnabled
    {
        get => this.isCustomDateFormatEnabled;
        set
        {
            if (value && value != this.isCustomDateFormatEnabled)
            {
                this.SetProperty(ref this.isCustomDateFormatEnabled, value);
                // Custom leaves the current format in place so the user edits it from there.
                this.isEnglishDateFormatEnabled = false;
                this.isLocalDateFormatEnabled = false;
                this.RaisePropertyChanged(nameof(this.IsEnglishDateFormatEnabled));
                this.RaisePropertyChanged(nameof(this.IsLocalDateFormatEnabled));
            }
        }
    }

    public bool IsEnglishDecimalSeperatorEnabled
    {
        get => this.isEnglishDecimalSeperatorEnabled;
        set
        {
            if (value && value != this.isEnglishDecimalSeperatorEnabled)
            {
                this.SetProperty(ref this.isEnglishDecimalSeperatorEnabled, value);
                // The presets come from CsvSettings constants, and UpdateDecimalSeperatorButtons
                // compares against the same constants.
                this.DecimalSeperator = CsvSettings.EnglishDecimalSeperator;
                this.isLocalDecimalSeperatorEnabled = false;
                this.isCustomDecimalSeperatorEnabled = false;
                this.RaisePropertyChanged(nameof(this.IsLocalDecimalSeperatorEnabled));
                this.RaisePropertyChanged(nameof(this.IsCustomDecimalSeperatorEnabled));
            }
        }
    }

    public bool IsLocalDecimalSeperatorEnabled
    {
        get => this.isLocalDecimalSeperatorEnabled;
        set
        {
            if (value && value != this.isLocalDecimalSeperatorEnabled)
            {
                this.SetProperty(ref this.isLocalDecimalSeperatorEnabled, value);
                this.DecimalSeperator = CsvSettings.LocalDecimalSeperator;
                this.isEnglishDecimalSeperatorEnabled = false;
                this.isCustomDecimalSeperatorEnabled = false;
                this.RaisePropertyChanged(nameof(this.IsEnglishDecimalSeperatorEnabled));
                this.RaisePropertyChanged(nameof(this.IsCustomDecimalSeperatorEnabled));
            }
        }
    }

    public bool IsCustomDecimalSeperatorEnabled
    {
        get => this.isCustomDecimalSeperatorEnabled;
        set
        {
            if (value && value != this.isCustomDecimalSeperatorEnabled)
            {
                // As with the other Custom options, the stored separator stays as it is until the
                // user edits it.
                this.SetProperty(ref this.isCustomDecimalSeperatorEnabled, value);
                this.isEnglishDecimalSeperatorEnabled = false;
                this.isLocalDecimalSeperatorEnabled = false;
                this.RaisePropertyChanged(nameof(this.IsEnglishDecimalSeperatorEnabled));
                this.RaisePropertyChanged(nameof(this.IsLocalDecimalSeperatorEnabled));
            }
        }
    }

    public string DecimalSeperator
    {
        get => this.applicationSettings.CsvSettings.DecimalSeperator;
        set
        {
            // Example: the English constant is stored and the Local constant is assigned. The
            // value changes, UpdateDecimalSeperatorButtons turns Local on and the other two flags
            // off, and the preview is rebuilt.
            if (this.applicationSettings.CsvSettings.DecimalSeperator != value)
            {
                this.applicationSettings.CsvSettings.DecimalSeperator = value;
                this.RaisePropertyChanged(nameof(this.DecimalSeperator));
                this.UpdateDecimalSeperatorButtons();

                this.GenerateDummyData();
            }
        }
    }

    public bool LoggingActive
    {
        get => this.loggingActive;
        protected set
        {
            // SetProperty runs first, so the command predicates and AreSettingsEnabled read the
            // new value when re-queried.
            this.SetProperty(ref this.loggingActive, value);

            this.StartLogging?.RaiseCanExecuteChanged();
            this.StopLogging?.RaiseCanExecuteChanged();
            this.OpenExplorer?.RaiseCanExecuteChanged();
            this.RaisePropertyChanged(nameof(this.AreSettingsEnabled));
        }
    }

    public bool MaxRecordingEnabled
    {
        get => this.applicationSettings.CsvSettings.MaxRecordingHoursOn;
        set
        {
            // Start's predicate reads this flag, so the command is re-queried after a change.
            if (value != this.applicationSettings.CsvSettings.MaxRecordingHoursOn)
            {
                this.applicationSettings.CsvSettings.MaxRecordingHoursOn = value;
                this.RaisePropertyChanged(nameof(this.MaxRecordingEnabled));
                this.StartLogging.RaiseCanExecuteChanged();
            }
        }
    }

    /// <summary>
    /// The attribute only drives validation messages, and the setter stores any value. A stored 0
    /// or below blocks Start only while the limit is switched on.
    /// </summary>
    [Range(1, 10000,
        ErrorMessageResourceType = typeof(Resources.Strings.Strings),
        ErrorMessageResourceName = "DefaultRangeValidationMessage")]
    public int MaxRecordingHours
    {
        get => this.applicationSettings.CsvSettings.MaxRecordingHours;
        set
        {
            if (value != this.applicationSettings.CsvSettings.MaxRecordingHours)
            {
                this.applicationSettings.CsvSettings.MaxRecordingHours = value;
                this.RaisePropertyChanged(nameof(this.MaxRecordingHours));
                this.StartLogging.RaiseCanExecuteChanged();
            }
        }
    }

    public string TimeStampFormat
    {
        get => this.applicationSettings.CsvSettings.TimeStampFormat;
        set
        {
            // A typed format is stored as is. Typing exactly one of the preset literals switches
            // the flags from custom to that preset.
            if (this.applicationSettings.CsvSettings.TimeStampFormat != value)
            {
                this.applicationSettings.CsvSettings.TimeStampFormat = value;
                this.RaisePropertyChanged(nameof(this.TimeStampFormat));
                this.UpdateDateFormatButtons();

                this.GenerateDummyData();
            }
        }
    }

    public string FieldSeperator
    {
        // A tab is shown as the word "TAB", so the button update compares against "TAB", not the
        // tab character.
        get => this.applicationSettings.CsvSettings.FieldSeperator.Equals("\t") ? "TAB" : this.applicationSettings.CsvSettings.FieldSeperator;
        set
        {
            // The comparison uses the raw stored value, not the getter's "TAB" display form.
            if (this.applicationSettings.CsvSettings.FieldSeperator != value)
            {
                this.applicationSettings.CsvSettings.FieldSeperator = value;
                this.RaisePropertyChanged(nameof(this.FieldSeperator));
                this.UpdateFieldSeperatorButtons();

                this.GenerateDummyData();
            }
        }
    }

    public string DummyData
    {
        get
        {
            // Generated lazily in case the view reads the preview before InitializeViewModel has
            // run.
            if (string.IsNullOrWhiteSpace(this.dummyData))
            {
                // Whitespace counts as empty, so an all-blank preview is regenerated on every
                // read.
                this.GenerateDummyData();
            }

            return this.dummyData;
        }

        private set => this.SetProperty(ref this.dummyData, value);
    }

    protected override string LabelKey => "DeviceMenu_CsvLogging_Header";

    protected override DeviceFeature[] RequiredDeviceFeatures => new[] { DeviceFeature.CsvDataLogging };

    public override Task SyncConfigurationAsync(ILogger logger)
    {
        //Everything is applied immediately in the property setters
        return Task.CompletedTask;
    }

    /// <summary>
    /// The flags and logging state are set before the preview is built, and the event is subscribed
    /// last, after the initial state has been read from the device. Device is dereferenced here
    /// without a null check.
    /// </summary>
    public override void InitializeViewModel()
    {
        this.InitSettings();

        this.GenerateDummyData();

        this.Device.CsvLoggingChangedEvent += this.Device_CsvLoggingChangedEvent;
    }

    protected override void Dispose(bool disposing)
    {
        // Base disposal runs first. The unsubscribe is guarded because Device may be null at this
        // point.
        base.Dispose(disposing);

        if (this.Device != null)
        {
            this.Device.CsvLoggingChangedEvent -= this.Device_CsvLoggingChangedEvent;
        }
    }

    private void Device_CsvLoggingChangedEvent(object sender, bool e)
    {
        // The device raises this event off the UI thread; LoggingActive also refreshes command
        // states, so it must run on the dispatcher.
        System.Windows.Application.Current.Dispatcher.Invoke(() => this.LoggingActive = e);
    }

    private void StartLoggingHandler()
    {
        // A path without the .csv ending, ignoring case, gets it appended; e.g. "run1" becomes
        // "run1.csv".
        if (!this.logfilePath.EndsWith(CsvExt, StringComparison.OrdinalIgnoreCase))
        {
            // The field is extended before the call below, so the device receives the path with
            // the ending, and the view is notified separately.
            this.logfilePath += CsvExt;
            this.RaisePropertyChanged(nameof(this.LogfilePath));
        }
        
        // LoggingActive is not set here. The commands and the settings lock change only once the
        // device raises CsvLoggingChangedEvent.
        this.Device.SetDataLogging(true, this.logfilePath, this.applicationSettings.CsvSettings);
    }

    private void OpenExplorerHandler()
    {
        try
        {
            // With CheckFileExists off, the user can name a new file. With AddExtension and
            // DefaultExt, a name typed without an extension gets .csv.
            var openFileDialog = new OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = false,
                DefaultExt = CsvExt,
            };

            // Cancelling keeps the current path, and so does any exception from the dialog,
            // because it is caught and dropped.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.LogfilePath = openFileDialog.FileName;
            }
        }
        catch (Exception)
        {
        }
    }

    private void StopLoggingHandler()
    {
        // Stopping sends no path or settings.
        this.Device?.SetDataLogging(false, null, null);
    }

    private void InitSettings()
    {
        // The flag fields start false, so they are rebuilt from the stored settings first;
        // otherwise no option would appear selected.
        this.UpdateFieldSeperatorButtons();
        this.UpdateDateFormatButtons();
        this.UpdateDecimalSeperatorButtons();

        // A property cannot be passed as an out argument, so the field is copied and written back through the
        // setter to refresh the Start command.
        var path = this.logfilePath; // Parameter of GetDataLogging mustn't be passed as property

        // A null Device or a false result leaves LoggingActive untouched, so this only ever
        // switches it on. With a null Device, path keeps the previous field value.
        if (this.Device?.GetDataLogging(out path) ?? false)
        {
            this.LoggingActive = true;
        }

        // The path goes through the setter, so Start is re-queried for it.
        this.LogfilePath = path;

        // Fix fallback values that were added later
        this.MaxRecordingHours = SysMath.Max(this.MaxRecordingHours, 1);
        // The hour limit stays on only for users elevated to the User role; for others it is
        // switched off on every initialisation.
        this.MaxRecordingEnabled &= this.UserRoles.IsElevated(PCS10Role.User);
    }

    private void GenerateDummyData()
    {
        // The preview depends on both the device and the current CsvSettings, so every format
        // setter calls this after storing its value.
        this.dummyData = CsvDataGenerator.GenerateDummyData(this.Device, this.applicationSettings.CsvSettings);

        this.RaisePropertyChanged(nameof(DummyData));
    }

    /// <summary>
    /// Derives the radio flags from the stored value; anything other than the local or English
    /// separator counts as custom, including null.
    /// </summary>
    private void UpdateDecimalSeperatorButtons()
    {
        // All three flags are cleared and exactly one is set, so the group always has one
        // selection after this runs, and all three changes are raised.
        this.isCustomDecimalSeperatorEnabled = false;
        this.isEnglishDecimalSeperatorEnabled = false;
        this.isLocalDecimalSeperatorEnabled = false;

        if (this.DecimalSeperator?.Equals(CsvSettings.LocalDecimalSeperator) ?? false)
        {
            this.isLocalDecimalSeperatorEnabled = true;
        }
        else if (this.DecimalSeperator?.Equals(CsvSettings.EnglishDecimalSeperator) ?? false)
        {
            this.isEnglishDecimalSeperatorEnabled = true;
        }
        else
        {
            this.isCustomDecimalSeperatorEnabled = true;
        }

        this.RaisePropertyChanged(nameof(this.IsLocalDecimalSeperatorEnabled));
        this.RaisePropertyChanged(nameof(this.IsEnglishDecimalSeperatorEnabled));
        this.RaisePropertyChanged(nameof(this.IsCustomDecimalSeperatorEnabled));
    }

    private void UpdateDateFormatButtons()
    {
        // The same clear-then-set-one pattern as for the decimal separator; a null format falls
        // through to custom.
        this.isEnglishDateFormatEnabled = false;
        this.isLocalDateFormatEnabled = false;
        this.isCustomDateFormatEnabled = false;

        // These literals must match those assigned by the date format setters or the preset is
        // shown as custom.
        if (this.TimeStampFormat?.Equals("dd.MM.yyyy HH:mm:ss.ff") ?? false)
        {
            this.isLocalDateFormatEnabled = true;
        }
        else if (this.TimeStampFormat?.Equals("M\\/d\\/yyyy HH:mm:ss.ff") ?? false)
        {
            this.isEnglishDateFormatEnabled = true;
        }
        else
        {
            this.isCustomDateFormatEnabled = true;
        }

        this.RaisePropertyChanged(nameof(this.IsLocalDateFormatEnabled));
        this.RaisePropertyChanged(nameof(this.IsEnglishDateFormatEnabled));
        this.RaisePropertyChanged(nameof(this.IsCustomDateFormatEnabled));
    }

    private void UpdateFieldSeperatorButtons()
    {
        this.isSemicolonFieldSeperatorEnabled = false;
        this.isTabFieldSeperatorEnabled = false;
        this.isCustomFieldSeperatorEnabled = false;

        // This reads through the FieldSeperator getter, so a stored tab is matched as "TAB". Any
        // other value, such as "," or "|", falls to custom.
        if (this.FieldSeperator?.Equals(";") ?? false)
        {
            this.isSemicolonFieldSeperatorEnabled = true;
        }
        else if (this.FieldSeperator?.Equals("TAB") ?? false)
        {
            this.isTabFieldSeperatorEnabled = true;
        }
        else
        {
            this.isCustomFieldSeperatorEnabled = true;
        }

        this.RaisePropertyChanged(nameof(this.IsSemicolonFieldSeperatorEnabled));
        this.RaisePropertyChanged(nameof(this.IsTabFieldSeperatorEnabled));
        this.RaisePropertyChanged(nameof(this.IsCustomFieldSeperatorEnabled));
    }
}
