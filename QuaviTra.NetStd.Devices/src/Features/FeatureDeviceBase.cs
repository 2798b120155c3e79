using System.ComponentModel;
using System.Globalization;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.CsvLogging;
using Microsoft.Extensions.Logging;

namespace QuaviTra.NetStd.Devices.Features;

/// <summary>
/// Base for device objects that initialize features one by one, track which ones are done, and run
/// a measurement timer and an update timer. Each event handler is raised on the control's thread
/// when its target implements ISynchronizeInvoke and needs it.
/// </summary>
abstract class FeatureDeviceBase : IDisposable, IAsyncDisposable
{
    private static readonly Microsoft.Extensions.Logging.ILogger Logger = LogManager.GetLogger(nameof(FeatureDeviceBase));

    #region Event

    /// <summary>
    /// Event notifying that a newly csv file is created
    /// </summary>
    public event EventHandler<bool>? CsvLoggingChangedEvent;

    /// <summary>
    /// Event notifying about finishing features initialization progress
    /// </summary>
    public event EventHandler<FeatureProgress>? InitFeatureProgress;

    /// <summary>
    /// Event notifying that a feature must be reinitialized
    /// </summary>
    public event EventHandler<DeviceFeature>? InvalidateFeatureEvent;

    /// <summary>
    /// Event notifying about an occurred exception
    /// </summary>
    public event EventHandler<Exception>? DeviceException;

    /// <summary>
    /// Event notifying about changed COM port settings
    /// </summary>
    public event EventHandler<(ComPortSettings connImplSet, ComPortSettings connImplSetUpdated)>? ComPortSettingsChangedEvent;

    /// <summary>
    /// Event notifying a changed property
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Event notifying that the probe list changed
    /// </summary>
    public event EventHandler<IReadOnlyCollection<IProbeConfiguration>>? ProbeListChangedEvent;

    /// <summary>
    /// Event notifying a changed user text
    /// </summary>
    public event EventHandler<string>? UserTextChangedEvent;

    #endregion

    #region Properties

    /// <summary>
    /// The priority for disposing to control the order.
    /// This can help to dispose test and online worker before lost the device feature
    /// </summary>
    public virtual int DisposePriority => 0;

    public SIUSUnit UnitSystem { get; set; } = SIUSUnit.SIUnits;

    #endregion

    /// <summary>
    /// Created in the constructor and set to null by Dispose. Start and Stop use null checks, so
    /// calls after disposal do nothing.
    /// </summary>
    private DeviceTimer? _measurementTimer = null;
    private DeviceTimer? _updateTimer = null;
    /// <summary>
    /// Guards _InitializedFeatures, which callers read while the initialization task writes to it.
    /// </summary>
    private readonly object _Lock_InitializedFeatures = new();
    private readonly HashSet<DeviceFeature> _InitializedFeatures = new();
    /// <summary>
    /// True only while an initialization run is active. ThrowIfInitializing uses it to reject a
    /// second run that would overlap.
    /// </summary>
    private bool _isInitializing = false;
    private CancellationTokenSource? _InitializeFeatureTaskCancellation = null;
    /// <summary>
    /// Reset when each run starts and set in that run's finally block, so it is signaled whenever
    /// no run is active.
    /// </summary>
    private ManualResetEvent? _initFeaturesDone = new(false);
    private CultureInfo _currentCulture = CultureInfo.CurrentCulture;
    /// <summary>
    /// Only the User role applies until Authenticate replaces this set.
    /// </summary>
    private HashSet<PCS10Role> _authenticatedRoles = new() { PCS10Role.User };
    protected readonly CsvDataGenerator _dataLogging = new();

    public FeatureDeviceBase()
    {
        // Ticks call the virtual methods below every 750 ms and 1000 ms. Exceptions from them go
        // to TimerExcepted, which raises DeviceException.
        _measurementTimer = new DeviceTimer(MeasurementTimerElapsedAsync, TimerExcepted, 750);
        _updateTimer = new DeviceTimer(UpdateTimerElapsedAsync, TimerExcepted, 1000);
    }

    /// <summary>
    /// Authenticates all roles for which the PC software has access rights (after the software is started).
    /// </summary>
    /// <param name="roles">The authenticated roles.</param>
    public void Authenticate(HashSet<PCS10Role> roles)
    {
        // The caller's set is kept by reference. Later changes to it affect IsFeatureAvailable and
        // any CSV logging started afterwards.
        _authenticatedRoles = roles;
    }

    #region IDisposable

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <inheritdoc />
    public async ValueTask DisposeAsync()
    {
        // Managed resources are released on the async path. Dispose(false) does nothing in this
        // class and is left for overrides.
        await DisposeAsyncCore()
               .ConfigureAwait(false);

        Dispose(false);

        GC.SuppressFinalize(this);
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Perform initialization for selected features
    /// </summary>
    /// <param name="features">The data for initialization for feature.
    /// Can be a subset of all features or empty to only check availability.</param>
    public async Task InitFeaturesAsync(IReadOnlyCollection<IDeviceFeatureInitData> features)
        => await InitFeaturesAsync(features.Select(x => new Tuple<DeviceFeature, IDeviceFeatureInitData?>(x.FeatureType, x)).ToArray());

    /// <summary>
    /// Perform initialization for selected features
    /// </summary>
    /// <param name="features">Subset of all features to initialize.</param>
    public async Task InitFeaturesAsync(DeviceFeature[] features)
        => await InitFeaturesAsync(features.Select(x => new Tuple<DeviceFeature, IDeviceFeatureInitData?>(x, null)).ToArray());

    /// <summary>
    /// Check if feature is available in Device object
    /// </summary>
    /// <param name="feature">The feature to check.</param>
    /// <returns><c>true</c> if successful; otherwise <c>false</c>.</returns>
    public bool IsFeatureAvailable(DeviceFeature feature) => AvailableFeatures.Contains(feature) && CheckRoles(feature, _authenticatedRoles);

    /// <summary>
    /// Check if feature is initialized in Device object 
    /// </summary>
    /// <param name="feature">The feature to check.</param>
    /// <returns><c>true</c> if successful; otherwise <c>false</c>.</returns>
    public bool IsFeatureInitialized(DeviceFeature feature)
    {
        // Locked because the initialization task may add or remove entries at the same time.
        lock (_Lock_InitializedFeatures)
        {
            return _InitializedFeatures.Contains(feature);
        }
    }

    /// <summary>
    /// Set current culture
    /// </summary>
    /// <param name="cultureInfo">current cultureinfo.</param>
    public virtual void SetCulture(CultureInfo cultureInfo)
    {
        _currentCulture = cultureInfo;
        // AssureCulture also sets the default culture for threads created later, not just for the
        // calling thread.
        AssureCulture();
    }

    /// <summary>
    /// Starts / stops csv file logging.
    /// </summary>
    /// <param name="enable">true if logging for active measurements to file should be enabled, otherwise false</param>
    /// <param name="filePath">If true it specifies the file where to log the results</param>
    /// <param name="settings">Export settings for probe data.</param>
    public void SetDataLogging(bool enable, string filePath, CsvSettings settings)
    {
        // Availability also depends on the roles given to Authenticate, through CheckRoles.
        if (!IsFeatureAvailable(DeviceFeature.CsvDataLogging))
        {
            Globals.ThrowLocalized(DeviceExceptions.Err_FeatureNotAvail, DeviceFeature.CsvDataLogging.ToString());
        }

        if (enable)
        {
            // Changes in logging state are reported back through FireCsvLoggingChanged.
            _dataLogging.Start(filePath, settings, FireCsvLoggingChanged, _authenticatedRoles);
        }
        else
        {
            _dataLogging.Stop();
        }
    }

    /// <summary>
    /// Returns the current csv logging state and csv file path.
    /// </summary>
    /// <param name="filePath">The csv file path.</param>
    /// <returns>true if csv logging is active, otherwise false</returns>
    public bool GetDataLogging(out string filePath)
    {
        filePath = _dataLogging.FilePath;
        return _dataLogging.IsEnabled;
    }

    /// <summary>
    /// Uninitializes all features.
    /// </summary>
    public void UnInitialize()
    {
        // Timers stop first so that no new tick starts while features are being invalidated.
        StopTimers();

        // InvalidateFeatureEvent is raised for every available feature, including ones never
        // initialized.
        foreach (DeviceFeature feature in AvailableFeatures)
        {
            InvalidateFeature(feature);
        }
    }

    #endregion

    #region Abstract methods

    protected abstract HashSet<DeviceFeature> AvailableFeatures { get; }

    /// <summary>
    /// Perform initialization for a featurre
    /// </summary>
    /// <param name="feature">The features to initialize.</param>
    /// <param name="data">Initialization data</param>
    protected abstract Task InitFeatureAsync(DeviceFeature feature, IDeviceFeatureInitData? data);

    #endregion

    #region Protected methods

    /// <summary>
    /// Checks whether a feature is available for the given list of roles.
    /// </summary>
    /// <param name="feature">The feature to check.</param>
    /// <param name="roles">All roles for which the functions are required.</param>
    /// <returns>True if the function is available for at least one of the roles specified, otherwise false.</returns>
    protected virtual bool CheckRoles(DeviceFeature feature, HashSet<PCS10Role> roles)
    {
        // By default every feature is granted to every role. Derived classes override this to
        // restrict access.
        return true;
    }

    /// <summary>
    /// Dispose objects
    /// </summary>
    /// <param name="disposing"></param>
    protected virtual void Dispose(bool disposing)
    {
        // Only managed objects are released. A call with false does nothing here.
        if (disposing)
        {
            _InitializeFeatureTaskCancellation?.Dispose();
            _initFeaturesDone?.Dispose();
            _measurementTimer?.Dispose();
            _updateTimer?.Dispose();

            // Fields are set to null so that a second Dispose, or a Dispose after DisposeAsync, is
            // a no-op.
            _InitializeFeatureTaskCancellation = null;
            _initFeaturesDone = null;
            _measurementTimer = null;
            _updateTimer = null;
        }
    }

    /// <summary>
    /// Dispose objects
    /// </summary>
    protected virtual async ValueTask DisposeAsyncCore()
    {
        _InitializeFeatureTaskCancellation?.Dispose();
        _initFeaturesDone?.Dispose();
        _measurementTimer?.Dispose();
        _updateTimer?.Dispose();

        _InitializeFeatureTaskCancellation = null;
        _initFeaturesDone = null;
        _measurementTimer = null;
        _updateTimer = null;

        // Finishes synchronously. The await only satisfies the async signature.
        await Task.CompletedTask;
    }

    /// <summary>
    /// Exports the configuration.
    /// </summary>
    /// <param name="settingsFile">The settings file.</param>
    /// <param name="overwrite">True if the file should be overwritten</param>
    /// <param name="device">The device to read from.</param>
    /// <returns>The settings that could not be read from the device.</returns>
    protected static async Task<string> ExportConfigurationAsync(string settingsFile, bool overwrite, IEEDevice device)
    {
        try
        {
            // The comparison ignores case, so ".JSON" is also accepted.
            if (!Path.GetExtension(settingsFile).Equals(".json", StringComparison.CurrentCultureIgnoreCase))
            {
                throw new ArgumentException($"Invalid file extension! (must be .json)");
            }

            // An existing file is rejected before anything is read from the device.
            if (File.Exists(settingsFile) && !overwrite)
            {
                throw new ArgumentException($"File already exists! ({settingsFile})");
            }

            var deviceExpSetting = new ExportImportSettingsContainer();
            // Settings that cannot be read do not stop the export. They are returned to the caller
            // as text.
            var notRead = await deviceExpSetting.GetFeatureDatasFromDeviceAsync(device);
            string serData = deviceExpSetting.ToJson()!;

            // No file is written when serialization yields null or empty text, so an existing file
            // stays as it was.
            if (!string.IsNullOrEmpty(serData))
            {
                File.WriteAllText(settingsFile, serData);
            }

            return notRead;
        }
        catch (Exception exc)
        {
            // The error is logged and rethrown unchanged, so callers still receive the argument
            // errors above.
            Logger.LogError(exc, "Export configurations failed");
            throw;
        }
    }

    /// <summary>
    /// Fires an event notifying about finishing features initialization progress
    /// </summary>
    /// <param name="progress">The feature and its progress</param>
    protected void FireFeatureProgress(FeatureProgress progress)
    {
        InitFeatureProgress.RaiseEach(this, progress);
    }

    /// <summary>
    /// Fires an event notifying that a newly csv file is created
    /// </summary>
    /// <param name="active">true if csv logging is active, otherwise false</param>
    protected void FireCsvLoggingChanged(bool active)
    {
        CsvLoggingChangedEvent.RaiseEach(this, active);
    }

    /// <summary>
    /// Fires an event notifying about an occurred exception
    /// </summary>
    /// <param name="exc">The exception to notify.</param>
    protected void FireDeviceExeption(Exception exc)
    {
        DeviceException.RaiseEach(this, exc);
    }

    /// <summary>
    /// Fires an event notifying a changed property
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    protected void FirePropertyChanged(string propertyName)
    {
        // A null or empty property name raises nothing.
        if (!string.IsNullOrEmpty(propertyName))
        {
            PropertyChanged.RaiseEach(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Fires an event notifying that the probe list changed
    /// </summary>
    /// <param name="probeList">The probe list.</param>
    protected void FireProbeListChangedChanged(IReadOnlyCollection<IProbeConfiguration> probeList)
    {
        ProbeListChangedEvent.RaiseEach(this, probeList);
    }

    /// <summary>
    /// Fires an event notifying a changed user text
    /// </summary>
    /// <param name="userText">The user text.</param>
    protected void FireUserTextChanged(string userText)
    {
        UserTextChangedEvent.RaiseEach(this, userText);
    }

    /// <summary>
    /// Fires an event notifying about a changed COM port settings.
    /// </summary>
    /// <param name="oldSettings">The old COM port settings.</param>
    /// <param name="newSettings">The new COM port settings.</param>
    protected void FireComPortSettingsChanged(ComPortSettings oldSettings, ComPortSettings newSettings)
    {
        ComPortSettingsChangedEvent.RaiseEach(this, (oldSettings, newSettings));
    }

    /// <summary>
    /// Imports the configuration
    /// </summary>
    /// <param name="settingsFile">The description file.</param>
    /// <param name="device">The device to write to.</param>
    /// <param name="deviceConfiguration">The device configuration data.</param>
    /// <returns>The settings that could not be written to the device.</returns>
    protected static async Task<string> ImportConfigurationAsync(string settingsFile, IEEDevice device, IDeviceConfiguration deviceConfiguration)
    {
        try
        {
            if (!Path.GetExtension(settingsFile).Equals(".json", StringComparison.CurrentCultureIgnoreCase))
            {
                throw new ArgumentException("Invalid file extension (must be .json)");
            }

            // A missing file is reported as ArgumentException, the same as a wrong extension.
            if (!File.Exists(settingsFile))
            {
                throw new ArgumentException($"File not found! ({settingsFile})");
            }

            Logger.LogInformation("Importing settings from {file}", settingsFile!);
            string deviceSetting = File.ReadAllText(settingsFile);
            var deviceImpSetting = ExportImportSettingsContainer.FromJson(deviceSetting, device.ModelText, deviceConfiguration);
            // Settings the device rejects are returned as text and do not throw.
            return await deviceImpSetting.SetFeatureDatasToDeviceAsync(device)!;
        }
        catch (Exception exc)
        {
            Logger.LogError(exc, "Import configurations failed");
            throw;
        }
    }

    /// <summary>
    /// Fires an event notifying that a feature must be reinitialized
    /// </summary>
    /// <param name="feature">The feature to invalidate.</param>
    protected void InvalidateFeature(DeviceFeature feature)
    {
        lock (_Lock_InitializedFeatures)
        {
            // Removing a feature that was never added is harmless, and the event is still raised.
            _InitializedFeatures.Remove(feature);
        }

        // Raised outside the lock, so handlers never run while it is held.
        InvalidateFeatureEvent?.Invoke(this, feature);
    }

    /// <summary>
    /// Set feature to initialization done
    /// </summary>
    /// <param name="feature">The feature to set.</param>
    protected void SetFeatureInitDone(DeviceFeature feature)
    {
        lock (_Lock_InitializedFeatures)
        {
            _InitializedFeatures.Add(feature);
        }

        // A finished initialization is reported as 100 percent progress.
        FireFeatureProgress(new FeatureProgress { FeatureType = feature, ProgressPercent = 100 });
    }

    protected void StartTimers()
    {
        _measurementTimer?.Start();
        _updateTimer?.Start();
    }

    protected void StopTimers()
    {
        _measurementTimer?.Stop();
        _updateTimer?.Stop();
    }

    protected void ThrowIfInitializing()
    {
        // Rejects a new InitFeaturesAsync call while a run is still active.
        if (_isInitializing)
        {
            Globals.ThrowLocalized(DeviceExceptions.Err_InitInProgress);
        }
    }

    protected void ThrowIfNotInitialized(DeviceFeature feature)
    {
        if (!IsFeatureAvailable(feature))
        {
            Globals.ThrowLocalized(DeviceExceptions.Err_FeatureNotAvail, feature.ToString());
        }

        if (!IsFeatureInitialized(feature))
        {
            Globals.ThrowLocalized(DeviceExceptions.Err_FeatureNotInit, feature.ToString());
        }
    }

    protected void AssureCulture()
    {
        // Needed because initialization runs on a thread-pool thread through Task.Run. That thread
        // would otherwise use the default culture.
        CultureInfo.CurrentCulture = _currentCulture;
        CultureInfo.CurrentUICulture = _currentCulture;
        CultureInfo.DefaultThreadCurrentCulture = _currentCulture;
        CultureInfo.DefaultThreadCurrentUICulture = _currentCulture;
    }

    /// <summary>
    /// The method which shall be executed in the measurement thread. 
    /// </summary>
    protected virtual async Task MeasurementTimerElapsedAsync()
    {
        // Does nothing by default. Derived classes override it to work on each measurement tick.
        await Task.CompletedTask;
    }

    /// <summary>
    /// The method which shall be executed in the update thread. 
    /// </summary>
    protected virtual async Task UpdateTimerElapsedAsync()
    {
        // Does nothing by default. Derived classes override it to work on each update tick.
        await Task.CompletedTask;
    }

    /// <summary>
    /// Notify exception
    /// </summary>
    /// <param name="exc">The exception.</param>
    protected virtual void TimerExcepted(Exception? exc)
    {
        // A null exception is dropped without raising DeviceException.
        if (exc != null)
        {
            FireDeviceExeption(exc);
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Intialize the features
    /// </summary>
    /// <param name="features">The features init data.</param>
    private async Task InitFeaturesAsync(Tuple<DeviceFeature, IDeviceFeatureInitData?>[] features)
    {
        lock (_Lock_InitializedFeatures)
        {
            ThrowIfInitializing();
            _isInitializing = true;
        }

        _InitializeFeatureTaskCancellation = new();
        var ct = _InitializeFeatureTaskCancellation.Token;
        if (ct.IsCancellationRequested)
        {
            ct.ThrowIfCancellationRequested();
        }

        await Task.Run(async () =>
        {
            try
            {
                AssureCulture();
                _initFeaturesDone!.Reset();

                // Features are initialized in DeviceFeature declaration order, not in the caller's
                // order. A feature that depends on another must be declared after it.
                foreach (DeviceFeature feature in Enum.GetValues(typeof(DeviceFeature)))
                {
                    if (ct.IsCancellationRequested)
                    {
                        ct.ThrowIfCancellationRequested();
                    }

                    // SingleOrDefault throws if the same feature is listed twice. Features not
                    // listed keep their state, and an empty list initializes nothing.
                    var initData = features.SingleOrDefault(x => x.Item1 == feature);
                    if (initData != null)
                    {
                        // Reinit a feature. It must also be invalidated in the inheriting device objects if 
                        // it is separately implemented there.
                        InvalidateFeature(feature);

                        // Init a feature
                        await InitFeatureAsync(initData.Item1, initData.Item2);
                    }
                }
            }
            finally
            {
                // Runs even when a feature throws or cancellation is requested. The exception
                // still comes out of the awaited task.
                _isInitializing = false;
                _initFeaturesDone!.Set();
                _InitializeFeatureTaskCancellation!.Dispose();
            }
        });
    }

    #endregion
}
