using System;
using System.ComponentModel;
using System.Threading.Tasks;
using softaware.ViewPort.Core;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Ports;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels;

/// <summary>
/// Menu entry for one attached device. It loads the serial number and user text on demand and shows
/// the name as "Name (user text)" when a user text exists.
/// </summary>
public class DeviceMenuItemViewModel : NotifyPropertyChanged, IAsyncDisposable
{
    private readonly IComDeviceManager comDeviceManager;

    private string deviceName;
    private string userText;
    private string serialNumber;

    private bool isInitialized;
    private bool isInitializing;
    private bool isSelected;

    /// <summary>
    /// Creates an instance of <see cref="DeviceMenuItemViewModel"/>.
    /// </summary>
    /// <param name="comDeviceManager">The device manager used for device initialization.</param>
    /// <param name="device">The device to display as menu item.</param>
    public DeviceMenuItemViewModel(IComDeviceManager comDeviceManager, IEEDevice device, IDevicePort port)
    {
        this.comDeviceManager = comDeviceManager ?? throw new ArgumentNullException(nameof(comDeviceManager));
        Device = device ?? throw new ArgumentNullException(nameof(device));
        DeviceName = device.DeviceName;
        Port = port;
        // Both device events are subscribed, but DisposeAsync detaches only PropertyChanged.
        Device.PropertyChanged += DevicePropertyChanged;
        Device.UserTextChangedEvent += UserTextChanged;
    }

    /// <summary>
    /// Gets the device.
    /// </summary>
    public IEEDevice Device { get; private set; }

    /// <summary>
    /// Gets the id of the device.
    /// </summary>
    public string Id => Device.UniqueID;

    /// <summary>
    /// Gets or sets the name of the device.
    /// </summary>
    public string DeviceName
    {
        get => deviceName;
        set => SetProperty(ref deviceName, value);
    }

    /// <summary>
    /// Gets or sets the user text of the device.
    /// </summary>
    public string UserText
    {
        get => userText;
        set => SetProperty(ref userText, value);
    }

    /// <summary>
    /// Gets or sets the serial number of the device.
    /// </summary>
    public string SerialNumber
    {
        get => serialNumber;
        set => SetProperty(ref serialNumber, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the device has been initialized.
    /// </summary>
    public bool IsInitialized
    {
        get => isInitialized;
        set => SetProperty(ref isInitialized, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the device is currently initializing.
    /// </summary>
    public bool IsInitializing
    {
        get => isInitializing;
        set => SetProperty(ref isInitializing, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether this item is selected among other device menu items.
    /// </summary>
    public bool IsSelected
    {
        get => isSelected;
        set => SetProperty(ref isSelected, value);
    }

    public async Task InitializeAsync()
    {
        try
        {
            // IsInitializing is reset in every case; exceptions other than cancellation
            // propagate.
            IsInitializing = true;
            await comDeviceManager.InitializeDeviceAsync(Device);
            SerialNumber = Device.SerialNumber.Value;
            UserText = await Device.GetUserTextAsync();
            // Runs after UserText is set so the displayed name includes the loaded text.
            UpdateDeviceName();
            IsInitialized = true;
            IsInitializing = false;
        }
        catch (OperationCanceledException)
        {
            IsInitializing = false;
        }
        finally
        {
            IsInitializing = false;
        }
    }

    /// <inheritdoc />
    public async ValueTask DisposeAsync()
    {
        if (Device != null)
        {
            Device.PropertyChanged -= DevicePropertyChanged;
            // The device is disposed here, so this item owns it; Device is null afterwards and the
            // name helpers must not run.
            await Device.DisposeAsync();
        }

        Device = null;
    }

    private void DevicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Compares against this class's own property name; this works because the device property
        // has the same name.
        if (e.PropertyName == nameof(DeviceName))
        {
            UpdateDeviceName();
        }
    }

    private void UserTextChanged(object sender, string userText)
    {
        UserText = userText;
        UpdateDeviceName();
    }

    private void UpdateDeviceName()
    {
        // Reads the backing field; an empty or null user text shows the bare device name, e.g.
        // "Probe" versus "Probe (Lab 2)".
        DeviceName = string.IsNullOrEmpty(userText)
            ? Device.DeviceName
            : Device.DeviceName + " (" + userText + ")";
    }

    public IDevicePort Port { get; set; }

    public bool IsExpanded { get; set; }
}
