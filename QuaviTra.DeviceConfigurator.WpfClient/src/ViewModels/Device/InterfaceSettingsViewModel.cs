/*
 * Backs a device's interface-settings page: the bus address, COM port parameters and, when
 * supported, the custom Modbus map. InitializeViewModelAsync reads the customer interface settings
 * and then the Modbus map from the device, each only when the matching feature is available, and
 * builds a child view model for each. Edits are written straight into the objects read from the
 * device. SyncConfigurationAsync therefore only sends those objects back, then clears the dirty
 * state of the page and its children.
 */
using System.IO.Ports;

using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Resources;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

using Microsoft.Extensions.Logging;

using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public class InterfaceSettingsViewModel : DeviceDetailViewModelBase<InterfaceSettingsViewModel>
{
    private string busAddressLabelTranlationKey;

    public InterfaceSettingsViewModel(IComDeviceManager comDeviceManager) : base(comDeviceManager)
    {
    }

    /// <summary>
    /// The Modbus map help line is available only while the device has the CustomModbusMap feature;
    /// without a device it counts as unavailable.
    /// </summary>
    public override IEnumerable<HelpTextLine>? HelpTextLines =>
    [
        new HelpTextLine
        {
            TextResourceKey = HelpTextResources.InterfaceSettings_ModbusMap_Description,
            IsAvailableFunc = () => this.Device?.IsFeatureAvailable(DeviceFeature.CustomModbusMap) ?? false
        }
    ];

    public ICustomerInterfaceSettings? CustomerInterfaceSettings { get; set; }

    public CustomModbusMapViewModel? CustomModbusMapViewModel { get; set; }
    public ComSettingsViewModel? ComSettingsViewModel { get; set; }

    /// <summary>
    /// True only when settings exist and are not read-only. The lifted negation gives null when the
    /// settings are null, and ?? turns that into false, so range checks are off for read-only or
    /// missing settings.
    /// </summary>
    public bool CheckRange => !this.CustomerInterfaceSettings?.IsReadOnly ?? false;

    [DynamicRangeValidation
        (
            nameof(BusAddressLowerBound),
            nameof(BusAddressUpperBound),
            nameof(CheckRange),
            ErrorMessageResourceType = typeof(Resources.Strings.Strings),
            ErrorMessageResourceName = nameof(Resources.Strings.Strings.Common_Value_Validation)
        )]
    public int BusAddress
    {
        // Reads 0 while no settings are loaded.
        get => this.CustomerInterfaceSettings?.BusAddress ?? 0;
        set
        {
            // Dirty tracking gets the old and new value before the write. The setter needs
            // CustomerInterfaceSettings to be set, and the ushort cast keeps only the low 16 bits,
            // so 70000 would be stored as 4464.
            this.HandleDirtyInfo(nameof(BusAddress), BusAddress, value);
            this.CustomerInterfaceSettings!.BusAddress = (ushort)value;
            RaisePropertyChanged(() => BusAddress);
        }
    }

    public string BusAddressLabel => this.FromTranslation(busAddressLabelTranlationKey);

    public int BusAddressLowerBound => this.CustomerInterfaceSettings?.BusAddressRange.Lower ?? 0;

    /// <summary>
    /// Without settings, the allowed range falls back to 0 through 0xff.
    /// </summary>
    public int BusAddressUpperBound => this.CustomerInterfaceSettings?.BusAddressRange.Upper ?? 0xff;

    /// <summary>
    /// The page counts as changed when its own tracked properties or either child view model has
    /// changes.
    /// </summary>
    public override bool HasChangedData => base.HasChangedData || (this.ComSettingsViewModel?.HasChangedData ?? false) || (this.CustomModbusMapViewModel?.HasChangedData ?? false);

    public override bool HasValidationErrors => !string.IsNullOrEmpty(this.Error);
    protected override string LabelKey => TranslationKeys.DeviceMenu_InterfaceSettings;

    protected override DeviceFeature[] RequiredDeviceFeatures => [DeviceFeature.CustomerInterfaceSettings, DeviceFeature.CustomModbusMap];

    /// <summary>
    /// Supported when the device has at least one of the two features, not necessarily both.
    /// </summary>
    public override bool IsSupported(IEEDevice device) => deviceManager.AnyFeatureAvailable(device, this.RequiredDeviceFeatures);
    public override void ClearChanges()
    {
        base.ClearChanges();
        this.ComSettingsViewModel?.ClearChanges();
        this.CustomModbusMapViewModel?.ClearChanges();
    }

    /// <summary>
    /// Intentionally empty; all loading happens in InitializeViewModelAsync, which reads from the
    /// device.
    /// </summary>
    public override void InitializeViewModel()
    {
    }

    public override async Task InitializeViewModelAsync()
    {
        // Settings are read before the Modbus map, and each step runs only if its feature is
        // available, so either child may stay null.
        this.InitializeCustomerInterfaceSettings();

        await this.InitializeCustomModbusMapAsync();
    }

    public override async Task SyncConfigurationAsync(ILogger logger)
    {
        // Nothing is sent before initialization, because the settings and map objects have not
        // been read yet.
        if (!this.IsInitialized)
        {
            return;
        }

        try
        {
            logger.LogInformation($"Sync {nameof(InterfaceSettingsViewModel)} started ...");

            if (this.CustomerInterfaceSettings != null)
            {
                logger.LogInformation($"Set SetCustomerInterfaceSettingsAsync: {this.CustomerInterfaceSettings}");
                await this.Device!.SetCustomerInterfaceSettingsAsync(this.CustomerInterfaceSettings);
            }

            if (this.CustomModbusMapViewModel != null)
            {
                logger.LogInformation($"Set SetCustomModbusMapAsync: {this.CustomModbusMapViewModel}");
                // GetCustomModbusMap rebuilds the map's configured entries from the rows just
                // before sending.
                await this.Device!.SetCustomModbusMapAsync(this.CustomModbusMapViewModel.GetCustomModbusMap());
            }

            logger.LogInformation($"Sync {nameof(InterfaceSettingsViewModel)} successfully completed");

            // Dirty state is cleared only after both writes succeed. On an exception it is kept,
            // the error is logged, and the exception is rethrown to the caller.
            this.ClearChanges();
        }
        catch (Exception e)
        {
            logger.LogError(e, $"Sync {nameof(InterfaceSettingsViewModel)} aborted");
            throw;
        }
    }
    private void InitializeCustomerInterfaceSettings()
    {
        if (this.Device?.IsFeatureAvailable(DeviceFeature.CustomerInterfaceSettings) ?? false)
        {
            this.CustomerInterfaceSettings = this.Device!.GetCustomerInterfaceSettings();

            // The generic bus address label is the default and is replaced for Modbus and
            // EE31Slave as the default bus protocol.
            this.busAddressLabelTranlationKey = TranslationKeys.Common_Bus_Address;
            if (this.Device?.DefaultBusProtocol == NetStd.Communication.Protocol.Commands.BusProtocolType.Modbus)
            {
                this.busAddressLabelTranlationKey = TranslationKeys.Common_Modbus_Address;
            }
            else if (this.Device?.DefaultBusProtocol == NetStd.Communication.Protocol.Commands.BusProtocolType.EE31Slave)
            {
                this.busAddressLabelTranlationKey = TranslationKeys.Common_Node_ID;
            }

            // The COM settings child edits the same settings object, so its changes are included
            // in the settings object that SyncConfigurationAsync sends.
            this.ComSettingsViewModel = new ComSettingsViewModel(this.CustomerInterfaceSettings);
        }
    }

    private async Task InitializeCustomModbusMapAsync()
    {
        if (this.Device?.IsFeatureAvailable(DeviceFeature.CustomModbusMap) ?? false)
        {
            var modbusMap = await this.Device!.GetCustomModbusMapAsync();
            this.CustomModbusMapViewModel = new CustomModbusMapViewModel(modbusMap);
        }
    }
}

/// <summary>
/// Edits baud rate, data bits, parity and stop bits. Every selection except the baud reads and
/// writes the device's ComPortSettings directly; the baud is kept as a selected list item and
/// copied into the settings when it changes.
/// </summary>
public class ComSettingsViewModel : DirtyHandlingNotifyPropertyChanged
{
    private BaudWithLabel? selectedBaud;

    public ComSettingsViewModel(ICommunicationSettings customerInterfaceSettings)
    {
        this.CustomerInterfaceSettings = customerInterfaceSettings ?? throw new ArgumentNullException(nameof(customerInterfaceSettings));

        // When no available baud matches the current rate, SelectedBaud stays null.
        this.SelectedBaud = this.CustomerInterfaceSettings.AvailableBaud.SingleOrDefault(x => x.Value == this.CustomerInterfaceSettings.ComPortSettings.Baudrate);
        // Data bits, parity and stop bits are assigned only when the current value appears in the
        // device's list; the assignment writes that same value back through the setter.
        if (this.CustomerInterfaceSettings.AvailableDataBits.Any(x => x == this.CustomerInterfaceSettings.ComPortSettings.Databits))
            this.SelectedDataBit = this.CustomerInterfaceSettings.AvailableDataBits.SingleOrDefault(x => x == this.CustomerInterfaceSettings.ComPortSettings.Databits);
        if (this.CustomerInterfaceSettings.AvailableParity.Any(x => x == this.CustomerInterfaceSettings.ComPortSettings.Parity))
            this.SelectedParity = this.CustomerInterfaceSettings.AvailableParity.SingleOrDefault(x => x == this.CustomerInterfaceSettings.ComPortSettings.Parity);
        if (this.CustomerInterfaceSettings.AvailableStopBits.Any(x => x == this.CustomerInterfaceSettings.ComPortSettings.Stopbits))
            this.SelectedStopBit = this.CustomerInterfaceSettings.AvailableStopBits.SingleOrDefault(x => x == this.CustomerInterfaceSettings.ComPortSettings.Stopbits);
    }

    public ICommunicationSettings CustomerInterfaceSettings { get; }
    public BaudWithLabel? SelectedBaud
    {
        get => this.selectedBaud;
        set
        {
            if (this.TrackSetProperty(ref this.selectedBaud, value))
            {
                // The baud rate is written to the port settings only when the selection actually
                // changes.
                this.CustomerInterfaceSettings!.ComPortSettings.Baudrate = value!.Value;
            }
        }
    }
    public int SelectedDataBit
    {
        get => this.CustomerInterfaceSettings!.ComPortSettings.Databits;
        set
        {
            this.HandleDirtyInfo(nameof(SelectedDataBit), this.SelectedDataBit, value);
            this.CustomerInterfaceSettings!.ComPortSettings.Databits = value;
            RaisePropertyChanged(() => SelectedDataBit);
        }
    }

    public Parity SelectedParity
    {
        get => this.CustomerInterfaceSettings!.ComPortSettings.Parity;
        set
        {

            this.HandleDirtyInfo(nameof(SelectedParity), this.SelectedParity, value);
            this.CustomerInterfaceSettings!.ComPortSettings.Parity = value;
            RaisePropertyChanged(() => SelectedParity);
        }
    }

    public StopBits SelectedStopBit
    {
        get => this.CustomerInterfaceSettings!.ComPortSettings.Stopbits;
        set
        {
            this.HandleDirtyInfo(nameof(SelectedStopBit), this.SelectedStopBit, value);
            this.CustomerInterfaceSettings!.ComPortSettings.Stopbits = value;
            RaisePropertyChanged(() => SelectedStopBit);
        }
    }

    /// <summary>
    /// The data bits, parity and stop bits selectors are shown only when the device offers at least
    /// one option for them.
    /// </summary>
    public bool ShowDatabitsSelection => this.CustomerInterfaceSettings!.AvailableDataBits.Count > 0;

    public bool ShowParitySelection => this.CustomerInterfaceSettings!.AvailableParity.Count > 0;

    public bool ShowStopbitsSelection => this.CustomerInterfaceSettings!.AvailableStopBits.Count > 0;
}
