/*
 * Builds the menu entry for an Ethernet port: it creates the scan, save, reset and enter commands
 * and loads the editable list of IP addresses from the stored application settings. Saving stores
 * the list, turns it into the port's scan URLs and starts a scan. A scan first syncs any selected
 * device. It then removes the current devices and lets the device manager rescan the port. Finally
 * it asks the UI to initialize the new entries and reselects the previously selected device if its
 * Id comes back.
 */
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Messages;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using QuaviTra.NetStd.Devices.Ports;
using Microsoft.Extensions.Logging;
using softaware.ViewPort.Commands;
using softaware.ViewPort.Messaging;
using System.Collections.Concurrent;
using System.Timers;
using QuaviTra.DeviceConfigurator.WpfClient.Services;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels;

internal class EthernetDeviceMenuPortViewModel : DeviceMenuPortViewModel
{
    #region Fields

    private readonly ApplicationSettings applicationSettings;
    private IEthernetPort ethernetPort;
    #endregion

    #region Constructors

    public EthernetDeviceMenuPortViewModel(IComDeviceManager deviceManager, IMessenger messenger,
        IDialogService dialogService, IDevicePort port, DeviceService deviceService,
        ApplicationSettings applicationSettings, ILogger logger)
        : base(deviceManager, messenger, dialogService, port, deviceService, applicationSettings, logger)
    {
        // A port that is not an IEthernetPort throws here, so ethernetPort is never null
        // afterwards.
        ethernetPort = port as IEthernetPort ?? throw new ArgumentNullException(nameof(port));
        // The CanExecute check disables the scan command while IsScanning is true, so one port
        // cannot start overlapping scans through the command.
        ScanDevicesCommand = new AsyncCommand(ScanDevicesAsync, () => !IsScanning);
        SaveSettingsCommand = new AsyncCommand(SaveSettingsCommandHandler);
        ResetSettingsCommand = new Command(ResetSettings);
        HitEnterCommand = new AsyncCommand(HitEnterCommandHandler);

        // Must be assigned before InitEthernetSettings, which reads this field.
        this.applicationSettings = applicationSettings;

        InitEthernetSettings();
    }

    #endregion

    #region Properties

    public IEthernetPort EthernetPort => ethernetPort;

    public AsyncCommand HitEnterCommand { get; set; }

    /// <inheritdoc />
    public bool ShowEthernetSettings => true;

    /// <inheritdoc />
    public override IEnumerable<HelpTextLine> HelpTextLines => new HelpTextLine[]
    {
        new()
        {
            TextResourceKey = nameof(Strings.MainMenu_PortSettings_Ethernet_Description)
        }
    };


    /// <summary>
    /// Replaced with a new instance by every InitEthernetSettings call.
    /// </summary>
    public MenuEthernetSettings EthernetSettings { get; set; }

    #endregion

    #region Methods
    #region Public methods

    #endregion

    #region Private methods

    private async Task ScanDevicesAsync()
    {
        // Scanning is skipped silently while any device entry is still initializing; IsScanning is
        // not set in that case.
        if (Devices.Any(device => device.IsInitializing))
        {
            return;
        }

        IsScanning = true;

        //just to make sure the ip addresses are actually updated
        ethernetPort.AddressesToScan = GetIpAddresses();
        // The port stays in PortsInScanMode only for the duration of the scan; the finally block
        // removes it on success or failure.
        deviceService.PortsInScanMode.Add(EthernetPort);

        try
        {
            if (Devices.Any(device => device.IsSelected))
            {
                //sync the selected device and wait for its completion
                var syncCompletion = new TaskCompletionSource<bool>();
                messenger.Send(new SyncDeviceMessage(syncCompletion));
                // Waits until the receiver of SyncDeviceMessage completes the
                // TaskCompletionSource; if no one completes it, the scan does not continue.
                await syncCompletion.Task;
            }

            //save the id of the device that might be there currently
            var portDeviceId = Devices?.FirstOrDefault(d => d.IsSelected)?.Id;

            // The selected Id is captured before removal because the removed entries are gone
            // after this call.
            await RemoveCurrentDevicesAsync();

            //trigger remove-old-add-new in deviceManager that will call back with one message per device that was added
            await deviceManager.ScanPortAsync(Port);

            //let the UI initialize the device menu entries for the port
            DeviceMenuItemViewModel selectedDevice = null;
            if (portDeviceId != null)
            {
                // A device that is found again with the same Id is passed on as the selection;
                // otherwise null is sent and nothing is preselected.
                var deviceMenuItem = Devices.SingleOrDefault(d => d.Id == portDeviceId);
                if (deviceMenuItem != null)
                {
                    //this was the selected one before, select it again
                    selectedDevice = deviceMenuItem;
                }
            }

            messenger.Send(new InitializeDeviceMenuItemMessage(Port, selectedDevice));
        }
        catch (Exception)
        {
        }
        finally
        {
            deviceService.PortsInScanMode.Remove(EthernetPort);

            IsScanning = false;

            // The menu is expanded and Devices is re-announced only when the scan left at least
            // one device.
            if (Devices?.Count > 0)
            {
                IsExpanded = true;
                RaisePropertyChanged(() => Devices);
            }
        }
    }

    private async Task SaveSettingsCommandHandler()
    {
        // Pushes pending edits into the settings object before its IpAddresses are persisted.
        EthernetSettings?.UpdateInternalData();

        await applicationSettings.UpdateMenuEthernetPortSettingsAsync(EthernetSettings.IpAddresses);

        // Recomputed from the edited list so the following scan uses the new addresses.
        ethernetPort.AddressesToScan = GetIpAddresses();

        await ScanDevicesAsync();
    }

    private void ResetSettings()
    {
        EthernetSettings.IpAddresses = applicationSettings?.MenuEthernetSettings?.ToList() ??
                                       new List<IpAddressSetting>();

        // Rebuilds EthernetSettings from the stored application settings, so unsaved edits are
        // discarded.
        InitEthernetSettings();
    }

    /// <summary>
    /// Completes immediately without doing anything.
    /// </summary>
    private Task HitEnterCommandHandler()
    {
        return Task.CompletedTask;
    }

    private List<string> GetIpAddresses()
    {
        return EthernetSettings.AddressesToScan
            .Select(i => "http://" + i.GetIPAddress() + "/")
            .Distinct()
            .ToList();
    }

    private void InitEthernetSettings()
    {
        List<IpAddressSetting> storedIpSettings = applicationSettings.MenuEthernetSettings.ToList();

        if (storedIpSettings != null)
        {
            EthernetSettings = new MenuEthernetSettings();

            if (storedIpSettings.Count < 5)
            {
                List<IpAddressSetting> initEthernetSettings =
                [
                    new IpAddressSetting()
                    {
                        Name = nameof(Strings.MainMenu_PortSettings_Ethernet_DefaultIpName),
                        PartA = 192,
                        PartB = 168,
                        PartC = 0,
                        PartD = 64
                    }
                ];
                for (int i = 1; i < 5; i++)
                {
                    initEthernetSettings.Add(new IpAddressSetting()
                    {
                        Name = $"{Strings.MainMenu_PortSettings_Ethernet_CustomIpName} {i}"
                    });
                }

                storedIpSettings = initEthernetSettings;
            }

            // Position 0 must equal DefaultIpAddress in name and all four octets; any other first
            // entry, stored or generated, is dropped and replaced by a fresh default.
            if (!IpAddressSetting.IsDefaultIpSetting(storedIpSettings.First()))
            {
                storedIpSettings.Remove(storedIpSettings.First());
                storedIpSettings.Insert(0, IpAddressSetting.DefaultIpAddress);
            }

            // A copy is assigned, so later edits to EthernetSettings do not change
            // storedIpSettings.
            EthernetSettings.IpAddresses = storedIpSettings.ToList();

            EthernetSettings.InitAddressViewModels();
        }
    }

    #endregion
    #endregion
}
