/*
 * Shows a device's probes as a list of editable ProbeDetailsViewModel children together with the
 * global probe bus settings, and writes both back to the device on sync. InitializeViewModelAsync
 * reads the settings and probe configurations from the device, builds one child per configuration,
 * and subscribes to the device's probe-list-changed event, which rebuilds the children on the UI
 * dispatcher. Each child's PropertyChanged is relayed into the list-wide selection properties such
 * as IsAllItemsSelected, AnyProbeSelected and ProbeLimitReached. The SensorDiscovery setter and
 * showing or hiding the detail view both switch the device's probe list polling. Sync pauses child
 * update timers and the event subscription while the device is being written, then restores both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Messages;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;
using MoreLinq;
using softaware.ViewPort.Commands;
using softaware.ViewPort.Messaging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class ProbeListViewModel : DeviceDetailViewModelBase
    {
        private readonly IUserInteractionProvider userInteractionProvider;

        private readonly ApplicationSettings applicationSettings;
        private readonly IMessenger messenger;

        private ProbeDetailsViewModel selectedProbe;

        /// <summary>
        /// Last probe configurations received from the device; InitProbeDetailsViewModels rebuilds
        /// from it, and AddProbe counts its data points.
        /// </summary>
        private IReadOnlyCollection<IProbeConfiguration> probeList;
        private bool sensorDiscovery;

        public ProbeListViewModel(
            IUserInteractionProvider userInteractionProvider,
            ApplicationSettings applicationSettings,
            IComDeviceManager deviceManager,
            IMessenger messenger) : base(deviceManager)
        {
            this.userInteractionProvider = userInteractionProvider ?? throw new ArgumentNullException(nameof(userInteractionProvider));
            this.applicationSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));
            this.messenger = messenger;

            // The add command can run only while ProbeLimitReached is false.
            AddProbeCommand = new AsyncCommand(
                () => AddNewProbeAndShowDetail(),
                () => AddProbeAllowed());

            DeleteProbeCommand = new Command(() => DeleteSelectedProbes());

            SelectProbeCommand = new AsyncCommand<ProbeDetailsViewModel>(
                vm => OpenProbeDetails(vm));
        }

        public ObservableCollection<ProbeDetailsViewModel> Probes { get; set; } = [];

        public override IEnumerable<HelpTextLine> HelpTextLines => [
            new HelpTextHeaderLine { TextResourceKey = LabelKey },
            new HelpTextLine { TextResourceKey = "DeviceProbeSettings_DescriptionText", IsAvailableFunc = () => true }
        ];

        public override bool HasValidationErrors =>
            !string.IsNullOrEmpty(ProbeSettingsViewModel?.Error) ||
            Probes.Any(p => p.HasValidationErrors);

        /// <summary>
        /// When ProbeSettings is null the comparison against a null int? is false, so adding stays
        /// allowed. Example: MaxNrOfProbes 4 and 4 probes gives true.
        /// </summary>
        public bool ProbeLimitReached => Probes.Count >= ProbeSettings?.MaxNrOfProbes;

        public ProbeSettingsViewModel ProbeSettingsViewModel { get; private set; }

        public IProbeSettings ProbeSettings { get; set; }

        public bool SensorDiscovery
        {
            get => sensorDiscovery;
            set
            {
                // The flag is copied into ProbeSettings before EnableProbeListUpdate runs, because
                // that method reads SensorDiscoveryOn to decide whether to turn polling on;
                // switching discovery on also clears every probe's selection.
                if (TrackSetProperty(ref sensorDiscovery, value))
                {
                    ProbeSettings.SensorDiscoveryOn = value;
                    if (value)
                    {
                        SelectAllProbes(false);
                        EnableProbeListUpdate();
                    }
                    else
                    {
                        DisableProbeListUpdate();
                    }
                }
            }
        }

        public AsyncCommand AddProbeCommand { get; private set; }

        public Command DeleteProbeCommand { get; private set; }

        public AsyncCommand<ProbeDetailsViewModel> SelectProbeCommand { get; private set; }

        /// <summary>
        /// Example: 3 of 5 probes selected gives "3 " followed by the subset text.
        /// </summary>
        public string ProbeSelectionStateText =>
            IsAllItemsSelected
                ? FromTranslation("DeviceProbeSettings_ProbeSelState_All")
                : $"{Probes.Count(p => p.IsProbeSelected)} {FromTranslation("DeviceProbeSettings_ProbeSelState_Subset")}";

        public bool IsProbeSelected => SelectedProbe != null;

        public bool IsAllItemsSelected
        {
            // The Any check keeps an empty list from reading as all selected, since All is true on
            // an empty sequence.
            get => Probes.Any() && Probes.All(p => p.IsProbeSelected);
            set
            {
                SelectAllProbes(value);
                // The setter stores nothing itself, so the change is raised by hand after the
                // children are updated.
                RaisePropertyChanged(nameof(IsAllItemsSelected));
            }
        }

        public bool AnyProbeSelected => Probes.Any(p => p.IsProbeSelected);

        public ProbeDetailsViewModel SelectedProbe
        {
            get => selectedProbe;
            set
            {
                SetProperty(ref selectedProbe, value);
                RaisePropertyChanged(nameof(IsProbeSelected));
            }
        }

        /// <summary>
        /// Relies on InitializeViewModelAsync having set ProbeSettingsViewModel.
        /// </summary>
        public override bool HasChangedData =>
            base.HasChangedData ||
            Probes.Any(p => p.HasChangedData) ||
            ProbeSettingsViewModel.HasChangedData;

        protected override string LabelKey => "DeviceMenu_ProbeSettings";

        protected override DeviceFeature[] RequiredDeviceFeatures => new[] { DeviceFeature.Probes };

        /// <summary>
        /// Numbered from the current count. Example: 2 probes give the template text followed by "
        /// 3".
        /// </summary>
        private string NewProbeName =>
            $"{FromTranslation("DeviceProbeSettings_ProbeNameTemplate")} {Probes.Count + 1}";

        public override void InitializeViewModel()
        {
            // currently no sync version available
        }

        /// <summary>
        /// Order matters: probeList must be set before the children are built, and SensorDiscovery
        /// is assigned afterwards, since its setter may clear the new children's selection and
        /// start polling.
        /// </summary>
        public override async Task InitializeViewModelAsync()
        {
            (ProbeSettings, probeList) = await Device.GetProbesAsync();

            InitProbeDetailsViewModels();

            SensorDiscovery = ProbeSettings.SensorDiscoveryOn;

            ProbeSettingsViewModel = new ProbeSettingsViewModel(ProbeSettings);

            // Subscribed last, so a list change cannot rebuild the children before initialization
            // has finished.
            Device.ProbeListChangedEvent += ProbeListChanged;
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            // Nothing to sync before initialization, since ProbeSettings and Probes are not loaded
            // yet.
            if (!IsInitialized)
            {
                return;
            }

            try
            {
                // Timers and the list-changed handler are paused so that no device update rebuilds
                // Probes while its configurations are being written.
                Probes.ForEach(vm => vm.UpdateTimerEnabled = false);

                if (Device is not null)
                {
                    Device.ProbeListChangedEvent -= ProbeListChanged;
                }

                logger.LogInformation("Sync ProbeListViewModel started ...");
                logger.LogInformation($"Sync probe settings {ProbeSettings}");

                var probeConfigurationBaseList = Probes
                    .Select(probe => probe.ProbeConfiguration)
                    .ToList();

                logger.LogInformation("Sync probe configuration bases");
                foreach (var probeConfigurationBase in probeConfigurationBaseList)
                {
                    logger.LogInformation($"Probe configuration base: {probeConfigurationBase}");
                }

                // The global settings and every child's configuration are sent in a single call.
                await Device.SetProbesAsync(ProbeSettings, probeConfigurationBaseList);

                logger.LogInformation($"Sync ProbeListViewModel successfully completed");

                // Dirty flags are reset only after the device write succeeded.
                ClearChanges();

                // Water-content parameters are synced in parallel after the probes, and only for
                // probes that have them.
                await Task.WhenAll(
                    Probes
                        .Where(p => p.WaterContentParamsViewModel != null)
                        .Select(p => p.WaterContentParamsViewModel.SyncConfigurationAsync(logger)));
                Probes.ForEach(vm => vm.UpdateTimerEnabled = true);

                if (Device is not null)
                {
                    Device.ProbeListChangedEvent += ProbeListChanged;
                }
            }
            catch (Exception e)
            {
                // The exception is logged and rethrown to the caller.
                logger.LogError(e, "Sync ProbeListViewModel aborted");
                throw;
            }
        }

        public override void ClearChanges()
        {
            base.ClearChanges();

            Probes.ForEach(vm => vm.ClearChanges());
            ProbeSettingsViewModel.ClearChanges();
        }

        /// <summary>
        /// Unhooks and disposes the children, turns off list polling, and drops the device event
        /// subscription.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeProbeViewModels();
                DisableProbeListUpdate();

                if (Device is not null)
                {
                    Device.ProbeListChangedEvent -= ProbeListChanged;
                }
            }

            base.Dispose(disposing);
        }

        protected override void SelectDetailView()
        {
            // Polling is still switched on only when sensor discovery is enabled.
            EnableProbeListUpdate();
            Probes.ForEach(vm => vm.UpdateTimerEnabled = true);
        }

        protected override void DeselectDetailView()
        {
            DisableProbeListUpdate();
            Probes.ForEach(vm => vm.UpdateTimerEnabled = false);
        }

        private void DisposeProbeViewModels()
        {
            foreach (var vm in Probes)
            {
                vm.PropertyChanged -= ProbePropertyChanged;
                vm.Dispose();
            }
        }

        private void EnableProbeListUpdate()
        {
            // Polling is set only when it is not already on and ProbeSettings has sensor discovery
            // on; a null ProbeSettings counts as off.
            if (Device is not null && !Device.ProbeListUpdateEnabled)
            {
                if (ProbeSettings?.SensorDiscoveryOn ?? false)
                {
                    Device.ProbeListUpdateEnabled = true;
                }
            }
        }

        private void DisableProbeListUpdate()
        {
            if (Device?.ProbeListUpdateEnabled ?? false)
            {
                Device.ProbeListUpdateEnabled = false;
            }
        }

        /// <summary>
        /// Each child is told how many data points all other probes use. Example: probes with 2, 3
        /// and 4 data points give 7, 6 and 5. Probes equal to the current one by Equals are also
        /// excluded. NewProbeName is read as the list grows, so the first probe gets number 1.
        /// </summary>
        private void InitProbeDetailsViewModels()
        {
            // The selection is cleared and the old children are unhooked and disposed before the
            // list is emptied, so their handlers do not outlive them.
            SelectedProbe = null;

            DisposeProbeViewModels();

            Probes.Clear();

            foreach (var probe in probeList)
            {
                var dataPointListUsed = probeList
                    .Where(x => !x.Equals(probe))
                    .SelectMany(x => x.DataPointList)
                    .Count();

                AddProbe(new ProbeDetailsViewModel(
                    userInteractionProvider,
                    applicationSettings,
                    Device!,
                    NewProbeName,
                    probe,
                    dataPointListUsed,
                    ProbeSettings));
            }
        }

        /// <summary>
        /// The new child is the last entry because AddProbe appends it.
        /// </summary>
        private async Task AddNewProbeAndShowDetail()
        {
            AddProbe();
            await OpenProbeDetails(Probes.Last());
        }

        /// <summary>
        /// With no view model given, a new probe is built from
        /// ProbeFactory.TryLoadFromProbeConfigDb; its data-point budget counts every probe in
        /// probeList, not in Probes.
        /// </summary>
        private void AddProbe(ProbeDetailsViewModel probeVm = null)
        {
            if (probeVm == null)
            {
                var dataPointListUsed = probeList
                    .SelectMany(x => x.DataPointList)
                    .Count();

                ProbeFactory.TryLoadFromProbeConfigDb(NewProbeName, out var probeConfig);

                probeVm = new ProbeDetailsViewModel(
                    userInteractionProvider,
                    applicationSettings,
                    Device!,
                    NewProbeName,
                    probeConfig,
                    dataPointListUsed,
                    ProbeSettings);
            }

            // Hooked so that selection changes reach the list-wide properties;
            // DisposeProbeViewModels and DeleteSelectedProbes unhook it again.
            probeVm.PropertyChanged += ProbePropertyChanged;
            Probes.Add(probeVm);
            SelectedProbe = probeVm;
            RaiseProbeSelectionPropertiesChanged();
        }

        private bool AddProbeAllowed() => !ProbeLimitReached;

        private void ProbePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ProbeDetailsViewModel.IsProbeSelected))
            {
                RaiseProbeSelectionPropertiesChanged();
            }
        }

        private void DeleteSelectedProbes()
        {
            // ToList takes a snapshot because Probes is changed inside the loop.
            foreach (var probeVm in Probes.Where(p => p.IsProbeSelected).ToList())
            {
                probeVm.PropertyChanged -= ProbePropertyChanged;
                probeVm.Dispose();
                Probes.Remove(probeVm);
            }

            // Marks the list as changed, so base.HasChangedData reports the deletion.
            TrackChangedProperty("Probes");
            RaiseProbeSelectionPropertiesChanged();
        }

        private void SelectAllProbes(bool value)
        {
            foreach (var probeVm in Probes)
            {
                probeVm.IsProbeSelected = value;
            }
        }

        private void RaiseProbeSelectionPropertiesChanged()
        {
            RaisePropertyChanged(() => AnyProbeSelected);
            RaisePropertyChanged(() => ProbeSelectionStateText);
            RaisePropertyChanged(() => IsAllItemsSelected);
            RaisePropertyChanged(() => ProbeLimitReached);
        }

        /// <summary>
        /// With unsaved changes, a SyncDeviceMessage carrying a TaskCompletionSource is sent, and
        /// the method waits until the message's handler completes it; false leaves the detail view
        /// closed.
        /// </summary>
        private async Task OpenProbeDetails(ProbeDetailsViewModel probeDetailsViewModel)
        {
            if (probeDetailsViewModel is null)
            {
                return;
            }

            if (HasChangedData)
            {
                var confirmationTask = new TaskCompletionSource<bool>();
                messenger.Send(new SyncDeviceMessage(confirmationTask));
                var confirmed = await confirmationTask.Task;
                if (!confirmed)
                {
                    return;
                }
            }

            // The title is passed as a delegate, so it follows later renames, with an empty string
            // for a null name.
            messenger.Send(new OpenContentViewModelMessage(probeDetailsViewModel, () => probeDetailsViewModel.ProbeName ?? "", false));
        }

        private void ProbeListChanged(object sender, IReadOnlyCollection<IProbeConfiguration> probeList)
        {
            // Invoke runs synchronously on the WPF dispatcher, so Probes and its change
            // notifications are updated on the UI thread whichever thread raises the event.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.probeList = probeList;
                InitProbeDetailsViewModels();
            });
        }
    }
}
