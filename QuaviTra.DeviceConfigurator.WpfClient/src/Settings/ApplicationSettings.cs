/*
 * Holds the user's preferences and persists them through an ISettingsStorage. LoadAsync must run
 * once before changes are tracked. It reads the stored copy, takes over that copy's values by
 * direct field assignment, and stamps and saves a newer version. Only then does it subscribe to
 * its own and CsvSettings' PropertyChanged, so that any later property set writes the whole object
 * back. Dictionary-backed data such as expander states, per-port menu settings and live measurands
 * change without notifications, so their update methods save explicitly.
 */
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.CsvLogging;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using softaware.ViewPort.Core;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace QuaviTra.DeviceConfigurator.WpfClient.Settings
{
    public class ApplicationSettings : NotifyPropertyChanged
    {
        private readonly ISettingsStorage settingsStorage;
        private bool settingsLoaded;

        private FirmwareUpdateDevSettings fwUpdateDevSettings;

        private bool showEmulationDevices;

        /// <summary>
        /// Stored files with a lower Version, or no file at all, cause LoadAsync to stamp this
        /// value and save immediately.
        /// </summary>
        readonly int currentVersion = 100;

        private TubeShape tubeShape;
        private AutoZeroIntervalUnits autoZeroIntervalUnits = AutoZeroIntervalUnits.Minutes;

        private CsvSettings csvSettings = new();

        private Dictionary<string, IReadOnlyCollection<MenuPortSetting>> menuPortSettings = new();
        private IReadOnlyCollection<IpAddressSetting> menuEthernetPortSettings = Array.Empty<IpAddressSetting>();
        private IReadOnlyCollection<OilParameterSettings> oilParameterSettings = Array.Empty<OilParameterSettings>();

        private bool showInfoOnStartup = true;
        private Dictionary<string, IReadOnlyCollection<MVCode>> selectedLiveMeasurands = new();

        /// <summary>
        /// Default for a first start; a loaded file overwrites it.
        /// </summary>
        private SIUSUnit unitSystem =
                    SIUSUnit.US;

        /// <summary>
        /// The private setter needs JsonInclude so System.Text.Json reads and writes this property.
        /// </summary>
        [JsonInclude]
        public Dictionary<string, bool> ExpanderStates { get; private set; } = [];

        /// <summary>
        /// Not serialized, so it never reaches the file and loading the file leaves it as it is.
        /// </summary>
        [JsonIgnore]
        public TemporarySettings Temporary { get; } = new();
        
        /// <summary>
        /// Used by JsonSerializer when reading the file. Such an instance has no storage, so it
        /// only serves as the source for UpdateSettings and must not be saved or loaded.
        /// </summary>
        public ApplicationSettings() { }

        public ApplicationSettings(ISettingsStorage settingsStorage)
        {
            this.settingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
        }

        /// <summary>
        /// Not copied by UpdateSettings; LoadAsync sets it only when the stored version is older.
        /// </summary>
        public int Version { get; set; }

        public FirmwareUpdateDevSettings FWUpdateDevSettings
        {
            get => fwUpdateDevSettings;
            set => SetProperty(ref fwUpdateDevSettings, value);
        }

        public bool ShowEmulationDevices
        {
            get => showEmulationDevices;
            set => SetProperty(ref showEmulationDevices, value);
        }

        public bool ShowInfoOnStartup
        {
            get => showInfoOnStartup;
            set => SetProperty(ref showInfoOnStartup, value);
        }

        public Dictionary<string, IReadOnlyCollection<MenuPortSetting>> MenuPortSettings
        {
            get => menuPortSettings;
            set => SetProperty(ref menuPortSettings, value);
        }

        public IReadOnlyCollection<IpAddressSetting> MenuEthernetSettings
        {
            get => menuEthernetPortSettings;
            set => SetProperty(ref menuEthernetPortSettings, value);
        }
        public IReadOnlyCollection<OilParameterSettings> OilParameterSettings
        {
            get => oilParameterSettings;
            set => SetProperty(ref oilParameterSettings, value);
        }

        public Dictionary<string, IReadOnlyCollection<MVCode>> SelectedLiveMeasurandsV2
        {
            get => selectedLiveMeasurands;
            set => SetProperty(ref selectedLiveMeasurands, value);
        }
        
        public TubeShape TubeShape
        {
            get => tubeShape;
            set => SetProperty(ref tubeShape, value);
        }

        public AutoZeroIntervalUnits AutoZeroIntervalUnits
        {
            get => autoZeroIntervalUnits;
            set => SetProperty(ref autoZeroIntervalUnits, value);
        }

        public SIUSUnit UnitSystem
        {
            get => unitSystem;
            set => SetProperty(ref unitSystem, value);
        }

        public CsvSettings CsvSettings
        {
            get => csvSettings;
            set => SetProperty(ref csvSettings, value);
        }

        /// <summary>
        /// Returns the expander state for the given ID.
        /// If the ID is not registered yet, the given initial state is returned.
        /// If no initial state is defined, it will return false.
        /// If the ID was registered already, the registered state is returned.
        /// </summary>
        public bool GetExpanderState(string id, bool initialState = false)
        {
            if (ExpanderStates.TryGetValue(id, out var state))
            {
                return state;
            }

            return initialState;
        }

        /// <summary>
        /// Returns a new list of new MenuPortSetting objects built from the stored entries, so
        /// adding or removing items does not touch the stored list; null when the port has no
        /// entry.
        /// </summary>
        public IReadOnlyCollection<MenuPortSetting>? GetMenuPortSettingsForPort(string port)
        {
            if (menuPortSettings.TryGetValue(port, out var settings))
            {
                return settings
                    .Select(m => new MenuPortSetting(m))
                    .ToList();
            }
            return null;
        }

        public async Task UpdateMenuPortSettingsAsync(string port, IReadOnlyCollection<MenuPortSetting> menuPortSettings)
        {
            // Adds or replaces the port's entry; changing a dictionary raises no PropertyChanged,
            // so the save is explicit.
            this.menuPortSettings[port] = menuPortSettings;
            await SaveChangesAsync();
        }

        public async Task UpdateMenuEthernetPortSettingsAsync(IReadOnlyCollection<IpAddressSetting> settings)
        {
            // Sets the field, not the property, so only this explicit save runs instead of a
            // second one from the change handler.
            menuEthernetPortSettings = settings;
            await SaveChangesAsync();
        }

        public IReadOnlyCollection<MVCode> GetSelectedLiveMeasurandsForDevice(string deviceName)
        {
            if (selectedLiveMeasurands.TryGetValue(deviceName, out var measurands))
            {
                // Returns the stored collection itself; an unknown device gets an empty array,
                // never null.
                return measurands;
            }

            return Array.Empty<MVCode>();
        }

        public async Task UpdateDeviceSelectedLiveMeasurandsAsync(string deviceName, IReadOnlyCollection<MVCode> selectedLiveMeasurands)
        {
            this.selectedLiveMeasurands[deviceName] = selectedLiveMeasurands;
            await SaveChangesAsync();
        }

        public async Task LoadAsync()
        {
            // Guard so repeated calls neither reload over live values nor subscribe the save
            // handlers twice.
            if (settingsLoaded == false)
            {
                var applicationSettings = await settingsStorage.GetApplicationSettingsAsync();
                if (applicationSettings != null)
                {
                    // Copies fields, so no change events fire while loading.
                    UpdateSettings(applicationSettings);
                }
                // Example: no file, or a file with Version 0, leads to Version 100 and an
                // immediate write.
                if (applicationSettings == null || applicationSettings.Version < currentVersion)
                {
                    Version = currentVersion;
                    await SaveChangesAsync();
                }

                settingsLoaded = true;
                // Subscribed only after loading, so the copy above and the version save don't
                // trigger extra saves.
                PropertyChanged += ApplicationSettings_PropertyChanged!;
                // Catches edits inside the CsvSettings object held at this point, which its own
                // property change would not report.
                CsvSettings.PropertyChanged += CsvSettings_PropertyChanged;
            }
        }

        public async Task SetExpanderStateAsync(string id, bool state)
        {
            ExpanderStates[id] = state;
            await SaveChangesAsync();
        }

        /// <summary>
        /// One save for the whole batch; a repeated ID keeps its last state, e.g. [("a", true),
        /// ("a", false)] leaves "a" false.
        /// </summary>
        public async Task SetExpanderStateAsync((string id, bool state)[] states)
        {
            foreach ((string id, bool state) in states)
            {
                ExpanderStates[id] = state;
            }

            await SaveChangesAsync();
        }

        public async Task SaveChangesAsync()
        {
            // Writes the whole object each time, including version and expander states.
            await settingsStorage.SaveApplicationSettingsAsync(this);
        }

        /// <summary>
        /// Takes over the loaded instance's collections by reference rather than copying their
        /// contents.
        /// </summary>
        void UpdateSettings(ApplicationSettings appSettings)
        {
            fwUpdateDevSettings = appSettings.fwUpdateDevSettings;
            showEmulationDevices = appSettings.showEmulationDevices;
            showInfoOnStartup = appSettings.showInfoOnStartup;
            menuPortSettings = appSettings.menuPortSettings;
            oilParameterSettings = appSettings.oilParameterSettings;
            selectedLiveMeasurands = appSettings.selectedLiveMeasurands;
            tubeShape = appSettings.tubeShape;
            autoZeroIntervalUnits = appSettings.autoZeroIntervalUnits;
            unitSystem = appSettings.unitSystem;
            menuEthernetPortSettings = appSettings.menuEthernetPortSettings;
            csvSettings = appSettings.csvSettings;
            ExpanderStates = appSettings.ExpanderStates;
        }
        /// <summary>
        /// async void because event handlers return void, so a property setter returns before the
        /// write finishes.
        /// </summary>
        private async void ApplicationSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            await SaveChangesAsync();
        }

        private async void CsvSettings_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            await SaveChangesAsync();
        }
    }
}
