using System.Collections;
using System.ComponentModel;
using System.Reflection;

using QuaviTra.DeviceConfigurator.Services.Extensions;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;

using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

/// <summary>
/// Base class for the <see cref="IDeviceDetailViewModel"/>s, an instance of this viewmodel
/// is created and bound to the <see cref="ContentPresenter"/> when the device feature is available.
/// </summary>
public abstract class DeviceDetailViewModelBase : LocalizationViewModelBase, ISyncConfiguration
{
    /// <summary>
    /// Readonly access to the <see cref="IComDeviceManager"/>.
    /// </summary>
    protected readonly IComDeviceManager deviceManager;

    /// <summary>
    /// Holds the dirty-tracking children found by reflection, so each one is subscribed at most
    /// once and can be unsubscribed again on re-initialization or dispose.
    /// </summary>
    private readonly HashSet<DirtyHandlingNotifyPropertyChanged> dirtyChildren = [];
    private bool isSelected;
    private bool isLoading;
    private bool isInitialized;
    private bool isSyncAllowed = true;
    private string? customLabel;

    /// <summary>
    /// Initializes a new instance of <see cref="DeviceDetailViewModelBase"/>.
    /// </summary>
    /// <param name="deviceManager">The device manager.</param>
    protected DeviceDetailViewModelBase(IComDeviceManager deviceManager)
    {
        this.deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
    }

    /// <summary>Gets or sets the <see cref="IEEDevice"/> instance.</summary>
    public IEEDevice? Device { get; set; } = null;
    /// <summary>Returns the label for this viewmodel used in views.</summary>
    public string? Label
    {
        get
        {
            // A custom label set from the feature set takes precedence; the translated label is
            // the fallback only while the custom label is null or empty.
            if (!string.IsNullOrEmpty(customLabel)) return customLabel;
            return FromTranslation(LabelKey);
        }
    }
    /// <summary>The translationkey for the label.</summary>
    protected abstract string LabelKey { get; }
    /// <summary>
    /// Indicates if the viewmodel is busy while initialization, period. 
    /// </summary>
    public bool IsLoading
    {
        get => isLoading;
        set { SetProperty(ref isLoading, value); }
    }
    /// <summary>
    /// Indicates the viewmodel was selected.
    /// </summary>
    public bool IsSelected
    {
        get => isSelected;
        set
        {
            // The select and deselect hooks run only on an actual change, so assigning the same
            // value twice does not restart or stop updates again.
            if (SetProperty(ref isSelected, value))
            {
                if (value) SelectDetailView();
                else DeselectDetailView();
            }
        }
    }
    /// <summary>
    /// Indicates if the viewmodel was reinitialized.
    /// </summary>
    public bool IsInitialized
    {
        get => isInitialized;
        set => SetProperty(ref isInitialized, value);
    }
    /// <summary>
    /// Indicates if the synchronisation is allowed for the current viewmodel.
    /// </summary>
    public virtual bool IsSyncAllowed
    {
        get => isSyncAllowed;
        set => SetProperty(ref isSyncAllowed, value);
    }
    /// <summary>
    /// Indicates that the current viewmodel has validation errors.
    /// </summary>
    public virtual bool HasValidationErrors => false;
    /// <summary>
    /// Indicates that the synchronisation has no reset.
    /// </summary>
    public virtual bool NoResetOnSync => false;
    /// <summary>
    /// An array of <see cref="IDeviceFeatureInitData"/>, the base implementation returns an
    /// empty array. The <see cref="DeviceDetailViewModelBase"/> will merge the properties
    /// with the <see cref="RequiredDeviceFeatures"/>, if the property is overriden.
    /// </summary>
    protected virtual IDeviceFeatureInitData[] RequiredDeviceFeatureDatas { get; } = [];
    /// <summary>
    /// An array of <see cref="DeviceFeature"/> which are optional to the viewmodel. Those
    /// will be initialized too, the viewmodel is still initialized without them being available.
    /// The base implementation returns an empty array.
    /// </summary>
    protected virtual DeviceFeature[] OptionalDeviceFeatures { get; } = [];
    /// <summary>
    /// An array of <see cref="DeviceFeature"/> which are required by the viewmodel, a viewmodel which
    /// is already created will not be re-initialized if the <see cref="DeviceDetailViewModelBase"/> i
    /// is initialized on a <see cref="IEEDevice"/> which doesn't support one of the features.
    /// </summary>
    protected abstract DeviceFeature[] RequiredDeviceFeatures { get; }

    /// <summary>
    /// Simple asyncronous initialization of the viewmodel with assigment of the <paramref name="device"/>
    /// and initialization of the required <see cref="DeviceFeature"/>s.
    /// </summary>
    /// <param name="device">The <see cref="IEEDevice"/> instance.</param>
    public virtual async Task InitializeAsync(IEEDevice device)
    {
        // The finally block always resets IsLoading, including when initialization is cancelled or
        // throws a different exception.
        try
        {
            // Viewmodel is already initialized for this device
            // with compatible featureset after device changed.
            if (!IsInitialized)
            {
                IsLoading = true;

                // Drops subscriptions to the previous children before the features are re-read,
                // since InitializeViewModel may replace those child viewmodels.
                ClearDirtySubscriptions();

                // Initialize device features.
                //
                // The features that RequiredDeviceFeatureDatas carry data for are merged in.
                var features = RequiredDeviceFeatures.Union(OptionalDeviceFeatures)
                    .Union(RequiredDeviceFeatureDatas.Select(data => data.FeatureType));
                // Only features that the device manager reports as still needing initialization
                // are initialized; if none are left, the init call is skipped.
                if (deviceManager.TryGetFeaturesToInitialize(device, features, out var featuresToInit))
                {
                    await deviceManager.InitDeviceFeaturesAsync(device, GetFeatureInitDatas(featuresToInit!));
                }
                // Unregister sender of configuration change events.
                //
                if (this.Device is not null && this.Device != device)
                {
                    // Unhooks the old device so that its invalidation events no longer reset this
                    // viewmodel after it has switched to another device.
                    this.Device.InvalidateFeatureEvent -= Device_InvalidateFeatureEvent;
                }
                this.Device = device;
                // Initialize viewmodel members from device features
                //
                InitializeViewModel();
                // Call overridable initialization members in derived viewmodel asyncronously.
                //
                await InitializeViewModelAsync();

                // Changes are cleared before the children are subscribed, so values loaded from
                // the device do not show up as unsaved edits.
                ClearChanges();
                RefreshDirtySubscriptions();

                // Register event for invalidated device-features
                // used for reinitialization of the viewmodel
                //
                this.Device.InvalidateFeatureEvent += Device_InvalidateFeatureEvent;

                // Set last, so a cancelled or failed run leaves the flag false and the next call
                // initializes again.
                IsInitialized = true;
            }
        }
        catch (OperationCanceledException) { }
        finally { IsLoading = false; }
    }
    /// <summary>
    /// Sync method to enable the viewmodel to initialize internal
    /// viewmodels etc.
    /// </summary>
    public virtual Task InitializeViewModelAsync() => Task.CompletedTask;

    /// <summary>
    /// Asyncronous synchronisation method, to be overriden in derived viewmodels and called
    /// to syncronise the viewmodel manually.
    /// </summary>
    /// <param name="logger"></param>
    public abstract Task SyncConfigurationAsync(Microsoft.Extensions.Logging.ILogger logger);
    /// <summary>
    /// Override this method to initialize the viewmodel members from the device features.
    /// Called on <see cref="Device"/> change.
    /// </summary>
    public abstract void InitializeViewModel();
    /// <summary>
    /// Checks if the viewmodel supports the <paramref name="device"/> - including internal
    /// viewmodel implementations requiring device features.
    /// </summary>
    /// <param name="device"></param>
    /// <returns><c>true</c> if the device features and all required internal viewmodel
    /// implementations are supported, <c>false</c> if else.
    /// </returns>
    public virtual bool IsSupported(IEEDevice device) =>
        deviceManager.AllFeaturesAvailable(device, RequiredDeviceFeatures);
    /// <summary>
    /// Returns if it is allowed to change the selected detail view. This prevents changing to another
    /// detail viewmodel when there are unsaved or pending changes in the current detail viewmodel.
    /// Overriding implementations should ask the user via Messagebox if it is possible to change
    /// the device detail viewmodel.
    /// The base implementation returns true.
    /// </summary>
    /// <returns></returns>
    public virtual Task<bool> CanDetailViewChangedAsync() => Task.FromResult(true);

    /// <summary>
    /// Sets a custom label from featureset.
    /// </summary>
    /// <param name="device"></param>
    public virtual void SetCustomLabel(IEEDevice device)
    {
        try
        {
            // Any failure while reading the custom label is swallowed; customLabel then keeps its
            // previous value.
            customLabel = device.GetFeatureCustomLabel(RequiredDeviceFeatures);
        }
        catch { }
    }

    #region IDisposable
    /// <inheritdoc/>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            ClearDirtySubscriptions();
        }
        base.Dispose(disposing);
    }
    #endregion

    /// <summary>
    /// Provides juste a simple access to the <see cref="IsSelected"/> property; can be
    /// overriden to start value update when the detail viewmodel becomes visible
    /// and the viewmodel is selected in the navigation. Called when the <see cref="IsSelected"/>
    /// is set to <c>true</c>.
    /// </summary>
    protected virtual void SelectDetailView() { }

    /// <summary>
    /// Provides juste a simple access to the <see cref="IsSelected"/> property; can be
    /// overriden to stop update for a period when the detail viewmodel becomes invisible
    /// and another viewmodel becomes selected in the navigation. Called when the 
    /// <see cref="IsSelected"/> is set to <c>false</c>.
    /// </summary>
    protected virtual void DeselectDetailView() { }

    private IReadOnlyCollection<IDeviceFeatureInitData> GetFeatureInitDatas(
        IReadOnlyCollection<DeviceFeature> features)
    {
        // An entry in RequiredDeviceFeatureDatas replaces the default init data for its feature
        // type. For example, with features {A, B} and custom data for B, the result is default(A)
        // followed by the custom B.
        var initDatas = features
            .Where(feature => !RequiredDeviceFeatureDatas.Any(d => d.FeatureType == feature))
            .Select(feature => feature.DefaultInitData())
            .ToList();
        initDatas.AddRange(RequiredDeviceFeatureDatas);
        return initDatas;
    }

    private void RefreshDirtySubscriptions()
    {
        ClearDirtySubscriptions();
        // Starts from the viewmodel itself without subscribing to it. The reference-equality
        // visited set prevents endless recursion through cycles and ignores any overridden Equals.
        SubscribeDirtyChildren(this, new HashSet<object>(ReferenceEqualityComparer.Instance), subscribeCurrent: false);
    }

    private void ClearDirtySubscriptions()
    {
        foreach (var child in dirtyChildren)
        {
            child.PropertyChanged -= DirtyChild_PropertyChanged;
        }
        dirtyChildren.Clear();
    }

    private IReadOnlyCollection<string> GetSubscribedDirtyChildrenPaths()
    {
        return [.. dirtyChildren
            .Select(child => child.GetType().Name)];
    }

    private void SubscribeDirtyChildren(object? current, HashSet<object> visited, bool subscribeCurrent = true)
    {
        // Add returns false for an object that has already been visited, which stops the walk in
        // cyclic or shared graphs.
        if (current is null || !visited.Add(current))
        {
            return;
        }

        if (subscribeCurrent
            && current is DirtyHandlingNotifyPropertyChanged dirtyHandlingViewModel
            && dirtyChildren.Add(dirtyHandlingViewModel))
        {
            dirtyHandlingViewModel.PropertyChanged += DirtyChild_PropertyChanged;
        }

        foreach (var property in current.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!ShouldTraverseProperty(property))
            {
                continue;
            }

            var propertyType = property.PropertyType;
            // A property typed as a dirty-tracking viewmodel is followed directly; a null value
            // ends that branch at the top of the recursive call.
            if (typeof(DirtyHandlingNotifyPropertyChanged).IsAssignableFrom(propertyType))
            {
                var value = property.GetValue(current);
                SubscribeDirtyChildren(value, visited);
                continue;
            }

            // A string is IEnumerable but is not a child collection, so it is skipped along with
            // every other non-enumerable property.
            if (!typeof(IEnumerable).IsAssignableFrom(propertyType) || propertyType == typeof(string))
            {
                continue;
            }

            if (property.GetValue(current) is not IEnumerable values)
            {
                continue;
            }

            // Each item of a collection property is visited; items that are not dirty-tracking
            // viewmodels are only searched for nested properties.
            foreach (var value in values)
            {
                SubscribeDirtyChildren(value, visited);
            }
        }
    }

    private void CollectSubscribedDirtyChildrenPaths(
        object? current,
        string currentPath,
        HashSet<object> visited,
        ICollection<string> result,
        bool includeCurrent = true)
    {
        if (current is null || !visited.Add(current))
        {
            return;
        }

        if (includeCurrent
            && current is DirtyHandlingNotifyPropertyChanged dirtyHandlingViewModel)
        {
            var typeName = dirtyHandlingViewModel.GetType().Name;
            // Builds paths like "Settings.Items[2] (ModeViewModel)"; the root entry is just the
            // type name.
            result.Add(string.IsNullOrEmpty(currentPath)
                ? typeName
                : $"{currentPath} ({typeName})");
        }

        foreach (var property in current.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!ShouldTraverseProperty(property))
            {
                continue;
            }

            var value = property.GetValue(current);
            if (value is null)
            {
                continue;
            }

            var nextPath = string.IsNullOrEmpty(currentPath)
                ? property.Name
                : $"{currentPath}.{property.Name}";

            if (value is DirtyHandlingNotifyPropertyChanged)
            {
                CollectSubscribedDirtyChildrenPaths(value, nextPath, visited, result);
                continue;
            }

            if (value is not IEnumerable values || value is string)
            {
                continue;
            }

            var index = 0;
            foreach (var item in values)
            {
                var itemPath = $"{nextPath}[{index}]";
                CollectSubscribedDirtyChildrenPaths(item, itemPath, visited, result);
                index++;
            }
        }
    }

    private bool ShouldTraverseProperty(PropertyInfo property)
    {
        // Indexers are excluded because GetValue without index arguments would throw on them.
        if (!property.CanRead || property.GetIndexParameters().Length > 0)
        {
            return false;
        }

        var declaringType = property.DeclaringType;
        // Properties declared on the base classes themselves are skipped, so their infrastructure
        // members are never read while traversing.
        return declaringType != typeof(DeviceDetailViewModelBase)
            && declaringType != typeof(LocalizationViewModelBase)
            && declaringType != typeof(DirtyHandlingNotifyPropertyChanged);
    }

    private void DirtyChild_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // A null or empty property name means all properties changed, so it is forwarded as a
        // change of HasChangedData too.
        if (string.IsNullOrEmpty(e.PropertyName)
            || string.Equals(e.PropertyName, nameof(HasChangedData), StringComparison.Ordinal))
        {
            RaisePropertyChanged(nameof(HasChangedData));
        }
    }

    /// <summary>
    /// Event handler called when a device feature has been invalidated, the default
    /// implementation requires the IsInitialized flag from derived viewmodel implementation
    /// to be set to false if the invalidate device feature type is supported.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Device_InvalidateFeatureEvent(object? sender, DeviceFeature e)
    {
        // Only an invalidation coming from the current device for a feature this viewmodel uses
        // marks it for re-initialization on the next InitializeAsync call.
        if (sender == this.Device && (RequiredDeviceFeatures.Union(OptionalDeviceFeatures)).Contains(e))
        {
            IsInitialized = false;
        }
    }
}
