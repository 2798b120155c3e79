/*
 * Builds and maintains the port list of a device-selection menu and opens a device when one of its
 * menu items is chosen. Ports come from the device manager's AvailablePorts, either in PortScan or
 * whenever AvailableComPortsUpdated fires, and CreatePortViewModel wraps each port in a plain,
 * emulated or ethernet port view model. DeviceFound events add a menu item under the matching port
 * and create that port entry first if it is missing. Choosing an item, through InitializeCommand
 * or an InitializeDeviceMenuItemMessage, deselects the other items, initializes the device and
 * sends OpenDeviceMessage. The emulated port variant lets the user add emulated devices, but not a
 * model that is already present.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QuaviTra.DeviceConfigurator.Services;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Messages;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Ports;
using Microsoft.Extensions.Logging;
using MoreLinq;
using softaware.ViewPort.Commands;
using softaware.ViewPort.Messaging;
using IComDeviceManager = QuaviTra.DeviceConfigurator.Services.Interfaces.IComDeviceManager;
using IEEDevice = QuaviTra.NetStd.Devices.IEEDevice;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels
{
    /// <summary>
    /// Also receives InitializeDeviceMenuItemMessage through the messenger, which registers it in
    /// the constructor and deregisters it in Dispose.
    /// </summary>
    public class DeviceSelectionViewModel : LocalizationViewModelBase,
        IReceiver<InitializeDeviceMenuItemMessage>
    {
        private readonly IComDeviceManager deviceManager;
        private readonly IMessenger messenger;
        private readonly IDialogService dialogService;
        private readonly DeviceService deviceService;
        private readonly ApplicationSettings applicationSettings;
        private readonly ILogger<DeviceSelectionViewModel> logger;

        /// <summary>
        /// True only while PortScan runs; the finally block resets it even if reading the ports
        /// fails.
        /// </summary>
        private bool isScanning;
        private ObservableCollection<DeviceMenuPortViewModel> availablePorts;
        /// <summary>
        /// The last non-null menu item passed to InitializeDeviceAsync; a close request with a null
        /// item uses it to decide whether the open device belongs to the port being asked about.
        /// </summary>
        private DeviceMenuItemViewModel selectedMenuItemViewModel;


        /// <summary>
        /// Every dependency is required. The messenger registration and the two device manager
        /// subscriptions made here are undone in Dispose.
        /// </summary>
        public DeviceSelectionViewModel(IComDeviceManager deviceManager, IMessenger messenger
            , IDialogService dialogService, DeviceService deviceService, ApplicationSettings applicationSettings
            , ILogger<DeviceSelectionViewModel> logger)
        {
            this.deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
            this.messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            this.deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));
            this.applicationSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));

            messenger.Register<InitializeDeviceMenuItemMessage>(this);

            this.deviceManager.AvailableComPortsUpdated += DeviceManager_AvailableComPortsUpdated;

            // Uses the item's own port and leaves keepMenuOpen at its default of false.
            InitializeCommand = new AsyncCommand<DeviceMenuItemViewModel>
                (vm => InitializeDeviceAsync(vm.Port, vm));

            ShowHelpCommand = new Command<LocalizationViewModelBase>(vm => messenger.Send(new ShowHelpMessage(vm)));

            this.deviceManager.DeviceFound += AddNewDevice;
        }

        public override IEnumerable<HelpTextLine> HelpTextLines
        {
            get
            {
                yield return new HelpTextLine { TextResourceKey = "DeviceSelection_Description" };
            }
        }


        public bool IsScanning
        {
            get => isScanning;
            set => SetProperty(ref isScanning, value);
        }

        public ObservableCollection<DeviceMenuPortViewModel> AvailablePorts
        {
            get => availablePorts;
            set => SetProperty(ref availablePorts, value);
        }

        public AsyncCommand<DeviceMenuItemViewModel> InitializeCommand { get; set; }

        public Command<LocalizationViewModelBase> ShowHelpCommand { get; private set; }

        /// <summary>
        /// Marshals the request onto the UI dispatcher, because the handler reads and changes the
        /// bound collections. A null DeviceMenuItemVm means "close the device on this port".
        /// </summary>
        public void Receive(InitializeDeviceMenuItemMessage message)
        {
            Application.Current.Dispatcher.Invoke(async () => await InitializeDeviceAsync((message.Port)
                , message.DeviceMenuItemVm, message.DeviceMenuItemVm == null));
        }

        /// <summary>
        /// Replaces the whole collection rather than merging into it. If the device manager throws,
        /// the error is logged and the previous AvailablePorts stays in place.
        /// </summary>
        public void PortScan()
        {
            IsScanning = true;
            try
            {
                // Convert all available ports to device-menu view models and store in local list.
                var currentPortVms = deviceManager.AvailablePorts
                    .Select(p => CreatePortViewModel(p)).ToList();

                AvailablePorts = new ObservableCollection<DeviceMenuPortViewModel>(currentPortVms);
            }
            catch (Exception exc)
            {
                this.logger.LogError(exc, "Error on retrieving availableComPorts from deviceManager");
            }
            finally
            {
                IsScanning = false;
            }
        }

        /// <summary>
        /// Detaches from the device manager and the messenger before disposing the port view
        /// models, so later events no longer reach a disposed list.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                deviceManager.DeviceFound -= AddNewDevice;
                this.deviceManager.AvailableComPortsUpdated -= DeviceManager_AvailableComPortsUpdated;
                messenger.Deregister<InitializeDeviceMenuItemMessage>(this);
                AvailablePorts.ForEach(x => x.Dispose());
                AvailablePorts.Clear();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// With a null menuItem this only closes the open device. For example, if the selected item
        /// sits on COM3, a request for COM3 sends DisposeOpenDeviceMessage and a request for COM4
        /// does nothing; if nothing has been selected yet, the message is always sent.
        /// </summary>
        private async Task InitializeDeviceAsync(IDevicePort port, DeviceMenuItemViewModel menuItem
            , bool keepMenuOpen = false)
        {
            if (menuItem == null)
            {
                // Close current device if the menuItem is null (e.g. when the sort order changes and
                // there is no device connected through the deviceSelectionViewModel anymore)
                if (selectedMenuItemViewModel == null || selectedMenuItemViewModel.Port == port)
                {
                    messenger.Send(new DisposeOpenDeviceMessage());
                }
            }
            else
            {
                // Only one initialization runs at a time: a request made while any item on any
                // port is initializing is dropped, not queued.
                if (this.availablePorts.SelectMany(x => x.Devices).Any(x => x.IsInitializing))
                {
                    // return if a device is already initializing.
                    return;
                }

                selectedMenuItemViewModel = menuItem;

                // Deselect all other devices.
                foreach (var item in AvailablePorts.SelectMany(p => p.Devices).Where(p => p != menuItem && p.IsSelected))
                {
                    // Disconnect device (free all ports).
                    if (item.IsInitialized && item.Port == menuItem.Port)
                    {
                        item.Device.UnInitialize();
                        item.IsInitialized = false;
                    }
                    item.IsSelected = false;
                }

                menuItem.IsSelected = true;

                // These are applied on every selection, including to devices that are already
                // initialized, so the current culture and unit system hold before the device is
                // opened.
                menuItem.Device.SetCulture(LocalizationProvider.CurrentCulture);
                menuItem.Device.UnitSystem = this.applicationSettings.UnitSystem;
                if (!menuItem.IsInitialized && !menuItem.IsInitializing)
                {
                    await menuItem.InitializeAsync();
                }

                // After the await, the device is opened only if initialization actually left it
                // initialized; otherwise no OpenDeviceMessage is sent and the item stays selected.
                if (menuItem.IsInitialized && !menuItem.IsInitializing)
                {
                    messenger.Send(new OpenDeviceMessage(menuItem.Device, keepMenuOpen));
                }
            }
        }

        /// <summary>
        /// DeviceFound may be raised off the UI thread, so the changes to the bound collection run
        /// through the dispatcher.
        /// </summary>
        private void AddNewDevice(object sender, ComDeviceEventArgs e)
        {
            (Application.Current).Dispatcher.Invoke(() =>
            {
                var portVm = AvailablePorts.FirstOrDefault(p => p.Port == e.Port);
                if (portVm == null)
                {
                    // Port not yet added (e.g. ethernet port, virtual com port or emulated port) - add it:
                    portVm = CreatePortViewModel(e.Port);
                    AvailablePorts.Add(portVm);
                }

                //Create menu item and add it to the currently selected port.
                portVm.AddDevice(new DeviceMenuItemViewModel
                    (this.deviceManager, e.IEEDevice, e.Port));
            });
        }

        /// <summary>
        /// Updates the existing collection in place, so port view models that stay, and their
        /// device items, are kept. The list is rebuilt only when it is null or empty.
        /// </summary>
        private void DeviceManager_AvailableComPortsUpdated(object sender, EventArgs e)
        {
            App.CultureAwareDispatcherInvoke(async () =>
            {
                if (this.AvailablePorts?.Any() == true)
                {
                    // Modify existing lists of devices - do not replace the current list by a new one.

                    // remove all ports not existing any more:
                    var currentAvailableComPorts = this.deviceManager.AvailablePorts;
                    // Iterates over a snapshot, because items are removed from AvailablePorts
                    // inside the loop. Each vanished port's devices are removed and awaited before
                    // the port entry itself goes.
                    foreach (var vm in AvailablePorts.ToArray())
                    {
                        if (!currentAvailableComPorts.Any(x => x == vm.Port))
                        {
                            await vm.RemoveCurrentDevicesAsync();
                            AvailablePorts.Remove(vm);
                        }
                    }

                    // The index follows the manager's order. For example, with manager ports [A,
                    // B, C] and current [A, C], B is missing at index 1 and is inserted there,
                    // giving [A, B, C]. Order is kept only as far as the existing entries already
                    // follow the manager's order.
                    int index = 0;
                    foreach (var port in currentAvailableComPorts)
                    {
                        // add all ports not existing so far
                        if (!AvailablePorts.Any(x => x.Port == port))
                        {
                            AvailablePorts.Insert(index, CreatePortViewModel(port));
                        }
                        index++;
                    }
                }
                else
                {
                    // List is not yet initialized - do it:
                    AvailablePorts = new ObservableCollection<DeviceMenuPortViewModel>(deviceManager.AvailablePorts
                        .Select(p => CreatePortViewModel(p)));
                }
            });
        }

        /// <summary>
        /// The cases are checked in order, so a port that implements both IDevicePortEmulation and
        /// IEthernetPort gets the emulated view model. Any other port gets the base view model.
        /// </summary>
        private DeviceMenuPortViewModel CreatePortViewModel(IDevicePort port)
        {
            var result = port switch
            {
                IDevicePortEmulation _ => new EmulatedDeviceMenuPortViewModel(this.deviceManager, this.messenger
                    , this.dialogService, port, this.deviceService, this.applicationSettings, this.logger),
                IEthernetPort _ => new EthernetDeviceMenuPortViewModel(this.deviceManager, this.messenger
                    , this.dialogService, port, this.deviceService, this.applicationSettings, this.logger),
                _ => new DeviceMenuPortViewModel(this.deviceManager, this.messenger
                    , this.dialogService, port, this.deviceService, this.applicationSettings, this.logger),
            };
            return result;
        }
    }


    /// <summary>
    /// Typed subclass of the menu item, so that RemoveDeviceCommand accepts only emulated items.
    /// </summary>
    public class EmulatedDeviceMenuItemViewModel : DeviceMenuItemViewModel
    {
        public EmulatedDeviceMenuItemViewModel(IComDeviceManager comDeviceManager, IEEDevice device, IDevicePort port)
            : base(comDeviceManager, device, port) { }


    }


    /// <summary>
    /// Port entry that holds emulated devices; the user picks a device name to create one and can
    /// remove emulated devices again.
    /// </summary>
    public class EmulatedDeviceMenuPortViewModel : DeviceMenuPortViewModel
    {
        /// <summary>
        /// Names offered for creation; UpdateEmulatedDevicesToSelect recomputes it whenever Devices
        /// changes here.
        /// </summary>
        private IEnumerable<string> emulatedDevicesToSelect;


        public EmulatedDeviceMenuPortViewModel(IComDeviceManager deviceManager, IMessenger messenger
            , IDialogService dialogService, IDevicePort port, DeviceService deviceService
            , ApplicationSettings applicationSettings, ILogger logger)
            : base(deviceManager, messenger, dialogService, port, deviceService, applicationSettings, logger)
        {
            RemoveDeviceCommand = new Command<EmulatedDeviceMenuItemViewModel>(RemoveDevice);

            UpdateEmulatedDevicesToSelect();
        }


        public ICommand RemoveDeviceCommand { get; private set; }

        public IEnumerable<string> EmulatedDevicesToSelect
        {
            get => emulatedDevicesToSelect;
            set => SetProperty(ref emulatedDevicesToSelect, value);
        }

        /// <summary>
        /// Acts as a write-only trigger: the getter always returns null, so a bound selector never
        /// keeps a selection, and setting a name starts creation of that device.
        /// </summary>
        public string SelectedEmulatedDevice
        {
            get => null;
            set
            {
                if (value != null)
                {
                    // An unknown name does nothing. SingleOrDefault throws if two definitions
                    // share the same DeviceName.
                    var deviceDefinition = EmulationDeviceFactory.DeviceDefinitions(true, false)
                        .SingleOrDefault(d => d.DeviceName == value);
                    if (deviceDefinition != null)
                    {
                        // Captured on the setter's thread, so the continuation that adds to
                        // Devices runs on that same context. The third argument is true when the
                        // port already has at least one device.
                        var uiThreadScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                        EEDeviceFactory.CreateEmulationDeviceAsync(deviceDefinition, true
                            , this.Devices.Any()).ContinueWith((Task<IEEDevice> createTask) =>
                            {
                                var emVm = new EmulatedDeviceMenuItemViewModel
                                    (this.deviceManager, createTask.Result, this.Port);

                                emVm.Device.ComPortSettingsChangedEvent += Device_ComPortSettingsChangedEvent;

                                AddDevice(emVm);

                                // Refreshes the choices so the model just created drops out of
                                // EmulatedDevicesToSelect.
                                UpdateEmulatedDevicesToSelect();
                            }, uiThreadScheduler);
                    }
                }
            }
        }

        private void Device_ComPortSettingsChangedEvent(object sender, (ComPortSettings OldSettings, ComPortSettings NewSettings) e)
        {
        }

        /// <summary>
        /// If the removed item is selected, sends a message with a null item, which reaches Receive
        /// and closes the open device for this port. The handler is then detached, the base removes
        /// the item, and the model becomes selectable again.
        /// </summary>
        private void RemoveDevice(EmulatedDeviceMenuItemViewModel deviceMenuItemViewModel)
        {
            if (deviceMenuItemViewModel.IsSelected)
            {
                // close opened emulated device view if it is corresponding to the emulated device that is being removed
                messenger.Send(new InitializeDeviceMenuItemMessage(this.Port, null));
            }

            if (deviceMenuItemViewModel.Device != null)
            {
                deviceMenuItemViewModel.Device.ComPortSettingsChangedEvent -= Device_ComPortSettingsChangedEvent;
            }
            base.RemoveDevice(deviceMenuItemViewModel);

            UpdateEmulatedDevicesToSelect();
        }

        /// <summary>
        /// Sets the list of emulated devices that can be chosen (<see cref="EmulatedDevicesToSelect"/>)
        /// to be filtered by already selected device (<see cref="DeviceMenuPortViewModel.Devices"/>), since this Port contains
        /// all emulated devices.
        /// So every emulated device can only be selected once because it needs to get an other slave address
        /// in the emulation connection anyways.
        /// </summary>
        private void UpdateEmulatedDevicesToSelect()
        {
            // Two filters apply in turn: the model must pass DeviceFilter.IsSupported, and no
            // existing device may have the same ModelText. Matching uses ModelText, while the list
            // shows DeviceName.
            EmulatedDevicesToSelect = EmulationDeviceFactory
                .DeviceDefinitions(true, false)
                .Where(def => QuaviTra.DeviceConfigurator.Services.OEM.DeviceFilter.IsSupported(def.ModelText))
                .Where(def => !Devices.Any(d => d.Device.ModelText == def.ModelText))
                .Select(vm => vm.DeviceName).ToList();
        }
    }
}
