/*
 * Coordinates the open device and its screens, driven by messages. Opening a device builds a fresh
 * screen list from the supported types and shows the first one. Closing disposes the screens and
 * breadcrumbs. A sync request asks before writing pending changes and answers through the
 * message's completion source. A reset message marks the other screens for re-reading. Screen
 * switches pass through a one-slot semaphore, and the screen being left may refuse. The screen
 * list is registered with the sync configuration while the device is open. Sign-in changes
 * re-authenticate the device and refresh the login state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Messages;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using QuaviTra.NetStd.Devices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using softaware.ViewPort.Commands;
using softaware.ViewPort.Core;
using softaware.ViewPort.Messaging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels
{
    /// <summary>
    /// Root view model of the main window: the device list, the screens of the open device with
    /// the breadcrumb that shows them, writing pending changes back to the device, and sign-in.
    /// </summary>
    public class MainViewModel : NotifyPropertyChanged,
        IReceiver<OpenDeviceMessage>,
        IReceiver<DisposeOpenDeviceMessage>,
        IReceiver<SyncDeviceMessage>,
        IReceiver<ResetNavigationViewModelsMessage>
    {
        /// <summary>
        /// The device screens in menu order; a device gets those whose IsSupported holds.
        /// </summary>
        private static readonly Type[] NavigationViewModelTypes =
        [
            typeof(DeviceInfoViewModel),
            typeof(LiveMeasurementViewModel),
            typeof(OutputsViewModel),
            typeof(ParametersViewModel),
            typeof(DisplayViewModel),
            typeof(ApplicationsViewModel),
            typeof(InterfaceSettingsViewModel),
            typeof(ModbusMapViewModel),
            typeof(NetworkSettingsViewModel),
            typeof(ProbeListViewModel),
            typeof(ProbeSimulationViewModel),
            typeof(OnePointAdjustmentViewModel),
            typeof(TwoPointAdjustmentViewModel),
            typeof(MultiPointAdjustmentViewModel),
            typeof(FactoryResetViewModel),
            typeof(ImportExportViewModel),
            typeof(LogDataViewModel),
            typeof(CsvDataLoggingViewModel),
            typeof(EventLogViewModel),
            typeof(HistogramsViewModel),
            typeof(OmniportOilDatabaseViewModel),
            typeof(OmniportDataCollectingViewModel),
            typeof(BaseStationDeviceProbesViewModel),
            typeof(BaseStationDeviceTransmittersViewModel),
        ];

        /// <summary>
        /// Builds each screen through ActivatorUtilities, so every opened device gets new screen
        /// instances with their dependencies injected.
        /// </summary>
        private readonly IServiceProvider serviceProvider;
        private readonly IMessenger messenger;
        private readonly IDialogService dialogService;
        private readonly ISyncDeviceConfiguration syncConfiguration;
        private readonly Auth0ClientService auth0ClientService;
        private readonly ILogger<MainViewModel> logger;

        /// <summary>
        /// Screens initialize one at a time: a device initializes one feature set at a time.
        /// </summary>
        private readonly SemaphoreSlim navigationLock = new(1, 1);

        /// <summary>
        /// Null while no device is open; IsDeviceOpen, SyncCommand's CanExecute and the navigation
        /// guard all depend on it.
        /// </summary>
        private IEEDevice openDevice;
        /// <summary>
        /// Written directly by OpenNavigationViewModelAsync and CloseDevice, not by the property
        /// setter, which never stores a value itself.
        /// </summary>
        private DeviceDetailViewModelBase selectedNavigationViewModel;
        private bool isMenuOpen = true;

        public MainViewModel(IServiceProvider serviceProvider, IMessenger messenger, IDialogService dialogService,
            ISyncDeviceConfiguration syncConfiguration, Auth0ClientService auth0ClientService,
            DeviceSelectionViewModel deviceSelectionViewModel, BreadCrumbViewModel breadCrumbViewModel,
            ILogger<MainViewModel> logger)
        {
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            this.messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            this.syncConfiguration = syncConfiguration ?? throw new ArgumentNullException(nameof(syncConfiguration));
            this.auth0ClientService = auth0ClientService ?? throw new ArgumentNullException(nameof(auth0ClientService));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            DeviceSelectionViewModel = deviceSelectionViewModel ?? throw new ArgumentNullException(nameof(deviceSelectionViewModel));
            BreadCrumbViewModel = breadCrumbViewModel ?? throw new ArgumentNullException(nameof(breadCrumbViewModel));

            // Login is possible only with an available service and no signed-in user; Logout needs
            // a signed-in user. Both are re-evaluated in the authentication-changed handler.
            LoginCommand = new AsyncCommand(() => this.auth0ClientService.LoginAsync(), () => LoginAvailable && !IsLoggedIn);
            LogoutCommand = new AsyncCommand(() => this.auth0ClientService.LogoutAsync(), () => LoginAvailable && IsLoggedIn);
            // Enabled only with an open device; OpenDeviceAsync and CloseDevice refresh it.
            SyncCommand = new AsyncCommand(() => SyncOpenDeviceAsync(), () => openDevice != null);
            this.auth0ClientService.AuthenticationChangedEvent += Auth0ClientService_AuthenticationChangedEvent;

            // One registration per message type, each delivered to the matching Receive overload.
            this.messenger.Register<OpenDeviceMessage>(this);
            this.messenger.Register<DisposeOpenDeviceMessage>(this);
            this.messenger.Register<SyncDeviceMessage>(this);
            this.messenger.Register<ResetNavigationViewModelsMessage>(this);
        }

        public DeviceSelectionViewModel DeviceSelectionViewModel { get; }

        public BreadCrumbViewModel BreadCrumbViewModel { get; }

        /// <summary>
        /// The screens of the open device.
        /// </summary>
        public ObservableCollection<DeviceDetailViewModelBase> NavigationViewModels { get; } = [];

        /// <summary>
        /// The screen shown; setting it initializes the screen and opens it in the breadcrumb.
        /// </summary>
        public DeviceDetailViewModelBase SelectedNavigationViewModel
        {
            get => selectedNavigationViewModel;
            set
            {
                // Null and the current screen are ignored. The selection is stored only inside
                // OpenNavigationViewModelAsync, which may still refuse the change.
                if (value != null && value != selectedNavigationViewModel)
                {
                    OpenNavigationViewModel(value);
                }
            }
        }

        public bool IsDeviceOpen => openDevice != null;

        /// <summary>
        /// Whether the device list is shown beside the screens.
        /// </summary>
        public bool IsMenuOpen
        {
            get => isMenuOpen;
            set => SetProperty(ref isMenuOpen, value);
        }

        public bool LoginAvailable => auth0ClientService.Available;

        public bool IsLoggedIn => auth0ClientService.IsAuthenticated;

        public string UserName => auth0ClientService.UserName;

        public AsyncCommand LoginCommand { get; }

        public AsyncCommand LogoutCommand { get; }

        /// <summary>
        /// Writes the pending changes of the open device.
        /// </summary>
        public AsyncCommand SyncCommand { get; }

        /// <summary>
        /// async void because the messenger cannot await; every failure must be caught here.
        /// KeepMenuOpen is applied only after opening succeeded.
        /// </summary>
        public async void Receive(OpenDeviceMessage message)
        {
            try
            {
                await OpenDeviceAsync(message.Device);
                IsMenuOpen = message.KeepMenuOpen;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Opening the device failed");
                await dialogService.OpenExceptionDialogAsync(ex);
            }
        }

        public void Receive(DisposeOpenDeviceMessage message)
        {
            CloseDevice();
        }

        public async void Receive(SyncDeviceMessage message)
        {
            try
            {
                // TrySetResult does not throw if the source was already completed; the sender
                // awaiting the task always gets a bool.
                message.CompletionSource.TrySetResult(await AskAndSyncAsync());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Sync of the open device failed");
                // An exception counts as a failed sync, so the waiting sender is not left hanging.
                message.CompletionSource.TrySetResult(false);
            }
        }

        /// <summary>
        /// The device's configuration was replaced (e.g. imported): every other screen reads it again
        /// when it is shown next.
        /// </summary>
        public void Receive(ResetNavigationViewModelsMessage message)
        {
            // Compared by reference, so the screen that sent the message keeps its state.
            foreach (var viewModel in NavigationViewModels.Where(vm => vm != message.Sender))
            {
                viewModel.IsInitialized = false;
            }
        }

        private async Task OpenDeviceAsync(IEEDevice device)
        {
            // Opening the already open device again keeps its screens and their edits and only
            // shows the current screen, or the first one if none is selected.
            if (device == openDevice && NavigationViewModels.Count > 0)
            {
                await OpenNavigationViewModelAsync(selectedNavigationViewModel ?? NavigationViewModels.First());
                return;
            }

            // Disposes the previous device's screens and unregisters them from syncing before the
            // new device takes over.
            CloseDevice();
            openDevice = device;
            // The screens a device offers depend on the roles of the signed-in user.
            device.Authenticate(auth0ClientService.UserRoles);

            foreach (var type in NavigationViewModelTypes)
            {
                // Each screen must be created before IsSupported can be asked; an unsupported
                // screen is disposed right away instead of being kept.
                var viewModel = (DeviceDetailViewModelBase)ActivatorUtilities.CreateInstance(serviceProvider, type);
                if (viewModel.IsSupported(device))
                {
                    viewModel.SetCustomLabel(device);
                    NavigationViewModels.Add(viewModel);
                }
                else
                {
                    viewModel.Dispose();
                }
            }

            // The sync configuration gets this live collection; CloseDevice replaces it with an
            // empty list before the collection is cleared.
            syncConfiguration.Register(device, NavigationViewModels);
            RaisePropertyChanged(nameof(IsDeviceOpen));
            SyncCommand.RaiseCanExecuteChanged();

            // A device that supports no screen stays open with nothing shown.
            if (NavigationViewModels.Count > 0)
            {
                await OpenNavigationViewModelAsync(NavigationViewModels.First());
            }
        }

        /// <summary>
        /// Wrapper for the property setter, which cannot await; failures are logged and shown
        /// instead of escaping the async void method.
        /// </summary>
        private async void OpenNavigationViewModel(DeviceDetailViewModelBase viewModel)
        {
            try
            {
                await OpenNavigationViewModelAsync(viewModel);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Opening {screen} failed", viewModel.GetType().Name);
                await dialogService.OpenExceptionDialogAsync(ex);
            }
        }

        private async Task OpenNavigationViewModelAsync(DeviceDetailViewModelBase viewModel)
        {
            // The lock is held until the screen is initialized; it is released in finally, so a
            // failing InitializeAsync does not block later switches.
            await navigationLock.WaitAsync();
            try
            {
                // Read after the wait: if the device was closed or replaced meanwhile, the screen
                // is no longer in the list and the request is dropped.
                var device = openDevice;
                if (device == null || !NavigationViewModels.Contains(viewModel))
                {
                    return;
                }

                var previous = selectedNavigationViewModel;
                if (previous != null && previous != viewModel)
                {
                    // The screen being left can veto the switch; raising the property makes the
                    // bound list read back the unchanged selection.
                    if (!await previous.CanDetailViewChangedAsync())
                    {
                        // The view keeps showing the previous screen.
                        RaisePropertyChanged(nameof(SelectedNavigationViewModel));
                        return;
                    }

                    previous.IsSelected = false;
                }

                // Stored and announced before InitializeAsync. If initialization throws, this
                // screen stays selected but IsSelected stays false and no breadcrumb message is
                // sent.
                selectedNavigationViewModel = viewModel;
                RaisePropertyChanged(nameof(SelectedNavigationViewModel));

                await viewModel.InitializeAsync(device);
                viewModel.IsSelected = true;
                // The label is passed as a function, so the breadcrumb can read the label later,
                // after it has changed.
                messenger.Send(new OpenContentViewModelMessage(viewModel, () => viewModel.Label, true));
            }
            finally
            {
                navigationLock.Release();
            }
        }

        private void CloseDevice()
        {
            if (openDevice != null)
            {
                // Detaching the screens from syncing before they are disposed means a later sync
                // cannot reach them.
                syncConfiguration.Register(openDevice, []);
            }

            foreach (var viewModel in NavigationViewModels)
            {
                // IsSelected is cleared before Dispose for every screen, not only the selected
                // one.
                viewModel.IsSelected = false;
                viewModel.Dispose();
            }

            NavigationViewModels.Clear();
            selectedNavigationViewModel = null;
            openDevice = null;

            // Breadcrumbs hold content of the closed device; they are disposed and the current
            // content is reset.
            foreach (var breadCrumb in BreadCrumbViewModel.BreadCrumbs)
            {
                breadCrumb.Dispose();
            }
            BreadCrumbViewModel.BreadCrumbs.Clear();
            BreadCrumbViewModel.CurrentVm = null;

            // Raised after all state is reset, so bindings see no selection, no open device and a
            // disabled SyncCommand.
            RaisePropertyChanged(nameof(SelectedNavigationViewModel));
            RaisePropertyChanged(nameof(IsDeviceOpen));
            SyncCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// With pending changes, asks whether they are written and writes them.
        /// </summary>
        /// <returns><c>true</c> if nothing was pending or everything was written; <c>false</c> if the
        /// user declined or writing failed.</returns>
        private async Task<bool> AskAndSyncAsync()
        {
            // A change counts only if the screen both allows syncing and has changed data. For
            // example, with two changed screens where only one allows syncing, the dialog is still
            // offered; with no such screen the result is true without asking.
            if (openDevice == null || !NavigationViewModels.Any(vm => vm.IsSyncAllowed && vm.HasChangedData))
            {
                return true;
            }

            // Declining the confirmation returns false and writes nothing.
            if (!await dialogService.OpenConfirmationDialogAsync(
                    LocalizationProvider.GetLocalizedValue<string>("Sync_PendingChanges_DialogTitle")))
            {
                return false;
            }

            return await SyncOpenDeviceAsync();
        }

        private async Task<bool> SyncOpenDeviceAsync()
        {
            // Captured once, because the awaits below give other messages time to close or replace
            // the open device.
            var device = openDevice;
            if (device == null)
            {
                return true;
            }

            // The dialog service shows the sync dialog for this device; a failure also opens an
            // error dialog and returns false.
            var success = await dialogService.SyncDeviceAsync(device);
            // After a successful write, only a screen reset by a reset message is initialized
            // again; an already initialized screen is left as it is.
            if (!success)
            {
                await dialogService.OpenErrorDialogAsync(LocalizationProvider.GetLocalizedValue<string>("Sync_Failed"));
            }
            else if (selectedNavigationViewModel != null && !selectedNavigationViewModel.IsInitialized)
            {
                // The screen shown reads the written values back at once.
                await selectedNavigationViewModel.InitializeAsync(device);
            }

            return success;
        }

        /// <summary>
        /// The handler is synchronous and returns a completed task.
        /// </summary>
        private Task Auth0ClientService_AuthenticationChangedEvent(object sender, EventArgs e)
        {
            // The device keeps the set it is given: the new set replaces the old one.
            openDevice?.Authenticate(auth0ClientService.UserRoles);

            // These properties read the service on each access; the notifications make the view
            // read them again.
            RaisePropertyChanged(nameof(IsLoggedIn));
            RaisePropertyChanged(nameof(UserName));
            LoginCommand.RaiseCanExecuteChanged();
            LogoutCommand.RaiseCanExecuteChanged();
            return Task.CompletedTask;
        }
    }
}
