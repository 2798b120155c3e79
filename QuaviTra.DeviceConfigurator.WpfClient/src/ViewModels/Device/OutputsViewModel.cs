/*
 * Lets the user edit a device's analog and relay outputs, with an optional communication mode and
 * an optional output simulation. InitializeViewModelAsync reads the relay and analog
 * configurations from the device and wraps each one in a child view model. It then builds the
 * optional parts and listens for device property changes. Change handlers keep the children
 * consistent: shared output modes, shared data points, and analog override versus simulation.
 * SyncConfigurationAsync writes the communication mode, then the analog and relay configurations,
 * back to the device, clears change flags and saves expander states, while a one-second timer
 * polls relay states when the view is selected.
 */
using Microsoft.Extensions.Logging;
using MoreLinq;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class OutputsViewModel
        : DeviceDetailViewModelBase
    {
        #region Fields

        /// <summary>
        /// Passed to every child view model created here, and used after a successful sync to save
        /// which expanders are open.
        /// </summary>
        private readonly ApplicationSettings applicationSettings;

        #endregion

        #region Constructors

        public OutputsViewModel(
            IComDeviceManager deviceManager,
            ApplicationSettings applicationSettings)
            : base(deviceManager)
        {
            // A null settings object fails at construction, so later code can use the field
            // without checks.
            this.applicationSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds a new array on each get. Most lines decide visibility lazily through
        /// IsAvailableFunc, checked against the current Device and configurations. The second NAMUR
        /// line's ImageSource is chosen by device-name prefix when this getter runs, not later; a
        /// null Device or name falls to the default image.
        /// </summary>
        public override IEnumerable<HelpTextLine> HelpTextLines
        {
            get
            {
                return new[]
                {
                    new HelpTextHeaderLine {TextResourceKey = LabelKey},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_ScaleWarning_Description", Warning = true,
                        IsAvailableFunc = () => (Device?.IsFeatureAvailable(DeviceFeature.AnalogOutputs) ?? false)
                        && ((Device?.DeviceName.StartsWith("HTS401") ?? false) || (Device?.DeviceName.StartsWith("AVS701") ?? false))},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_Probe_Description",
                        IsAvailableFunc = () => Device?.IsFeatureAvailable(DeviceFeature.Probes) ?? false},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_EE872_Description",
                        IsAvailableFunc = () => (Device?.IsFeatureAvailable(DeviceFeature.CommunicationMode) ?? false) && (Device?.DeviceName.StartsWith("EE872") ?? false)},
                    new HelpTextLine {ImageSource = "/Assets/DeviceOutputs_EE872_Description.jpg", ImageAlign = System.Windows.HorizontalAlignment.Left, ImageHeight = 100,
                        IsAvailableFunc = () => (Device?.IsFeatureAvailable(DeviceFeature.CommunicationMode) ?? false) && (Device?.DeviceName.StartsWith("EE872") ?? false)},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_EE872_ProtocolSwitch_Description",
                        IsAvailableFunc = () => (Device?.IsFeatureAvailable(DeviceFeature.CommunicationMode) ?? false) && (Device?.DeviceName.StartsWith("EE872") ?? false)},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_EE680_Description",
                        IsAvailableFunc = () => (Device?.IsFeatureAvailable(DeviceFeature.CommunicationMode) ?? false) && (Device?.DeviceName.StartsWith("EE680") ?? false)},
                    new HelpTextLine {ImageSource = "/Assets/DeviceOutputs_EE680_Description.png", ImageAlign = System.Windows.HorizontalAlignment.Left, ImageHeight = 100,
                        IsAvailableFunc = () => (Device?.IsFeatureAvailable(DeviceFeature.CommunicationMode) ?? false) && (Device?.DeviceName.StartsWith("EE680") ?? false)},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_EE680_ProtocolSwitch_Description",
                        IsAvailableFunc = () => (Device?.IsFeatureAvailable(DeviceFeature.CommunicationMode) ?? false) && (Device?.DeviceName.StartsWith("EE680") ?? false)},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_EE820_HybridAnalog",
                        IsAvailableFunc = () => (Device?.IsFeatureAvailable(DeviceFeature.AnalogOutputs) ?? false) && ((Device?.DeviceName.StartsWith("EE820") ?? false) || (Device?.DeviceName.StartsWith("EE850-M10") ?? false))},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_Namur_Description",
                        IsAvailableFunc = () => AnalogOutputConfigurations?.Any(x => x.SupportsErrorIndication) ?? false},
                    new HelpTextLine
                    {
                        TextResourceKey = "DeviceOutputs_Namur_Description2",
                        ImageSource = Device?.DeviceName switch
                        {
                            string devName when devName.StartsWith("EE600") => "/Assets/namur_EE600.png",
                            string devName when devName.StartsWith("EE610") => "/Assets/namur_EE600.png",
                            string devName when devName.StartsWith("AVS701") => "/Assets/namur_AVS701.png",
                            string devName when devName.StartsWith("TDS501") => "/Assets/namur_TDS501.png",
                            _ => "/Assets/namur.png"
                        },
                        ImageAlign = System.Windows.HorizontalAlignment.Left, ImageWidth = 400,
                        IsAvailableFunc = () => AnalogOutputConfigurations?.Any(x => x.SupportsErrorIndication) ?? false
                    },
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_AnalogOutCombined",
                        IsAvailableFunc = () => AnalogOutputConfigurations?.Any(x => x.CombinedAnalogOutput != null) ?? false},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_ConstValue_Description",
                        IsAvailableFunc = () => (AnalogOutputConfigurations?.Any(x => x.SupportsConstValueOutput) ?? false)
                        && !(Device?.DeviceName.StartsWith("AVS701") ?? false)},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_ConstValue_AVS701_Description",
                        IsAvailableFunc = () => (AnalogOutputConfigurations?.Any(x => x.SupportsConstValueOutput) ?? false)
                        && (Device?.DeviceName.StartsWith("AVS701") ?? false)},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_Simulation_Description",
                        IsAvailableFunc = () => OutputSimulationViewModel != null},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_AlarmModule_Description",
                        IsAvailableFunc = () => (Device?.ModelText.StartsWith("EE310") ?? false) || (Device?.ModelText.StartsWith("EE360") ?? false) || (Device?.ModelText.StartsWith("HTS801") ?? false)},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_AlarmModule_AVS701_Description",
                        IsAvailableFunc = () => Device?.ModelText.StartsWith("AVS701") ?? false},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_H50_RENVENIA_AlarmModule_Description",
                        IsAvailableFunc = () => Device?.ModelText.StartsWith("H50_RENVENIA") ?? false},
                    new HelpTextLine {TextResourceKey = "DeviceOutputs_EE660_Description",
                        IsAvailableFunc = () => (Device?.IsFeatureAvailable(DeviceFeature.AnalogOutputs) ?? false) && (Device?.DeviceName.StartsWith("EE660") ?? false)}
                };
            }
        }

        /// <summary>
        /// Starts empty rather than null, so IsReadOnly, HasValidationErrors, HasChangedData and
        /// SelectDetailView can enumerate before initialization.
        /// </summary>
        public IEnumerable<AnalogOutputViewModel> AnalogOutputViewModels { get; set; } = Array.Empty<AnalogOutputViewModel>();

        /// <summary>
        /// Starts empty for the same reason; SelectDetailView uses its emptiness to decide whether
        /// relay polling runs.
        /// </summary>
        public IEnumerable<RelayOutputViewModel> RelayOutputViewModels { get; set; } = Array.Empty<RelayOutputViewModel>();

        /// <summary>
        /// Null until InitializeOutputsAsync assigns it from the device; this collection, not the
        /// child view models, is what SyncConfigurationAsync sends.
        /// </summary>
        public IReadOnlyCollection<IAnalogOutputConfiguration> AnalogOutputConfigurations { get; set; }

        /// <summary>
        /// Null until InitializeOutputsAsync reads it from the device; it is written back as a
        /// whole during sync.
        /// </summary>
        public IReadOnlyCollection<IRelayOutputConfiguration> RelayOutputConfigurations { get; set; }

        /// <summary>
        /// Created only when the device has the CommunicationMode feature, so every use checks for
        /// null.
        /// </summary>
        public CommunicationModeViewModel CommunicationModeViewModel { get; set; }

        /// <summary>
        /// Created only when the device has the OutputSimulation feature; this view model owns it
        /// and disposes it.
        /// </summary>
        public OutputSimulationViewModel OutputSimulationViewModel { get; set; }

        /// <summary>
        /// No communication-mode view model gives false. Otherwise it is true for any selected mode
        /// other than Analogue, for example a digital mode.
        /// </summary>
        public bool AnalogOutHiddenByCommunicationMode => CommunicationModeViewModel == null ? false : CommunicationModeViewModel?.SelectedCommunicationMode != CommunicationMode.Analogue;

        /// <summary>
        /// True as soon as a single analog or relay configuration reports read-only.
        /// </summary>
        public bool IsReadOnly => AnalogOutputViewModels.Any(x => x.AnalogOutputConfiguration.IsReadOnly)
            || RelayOutputViewModels.Any(x => x.RelayOutputConfiguration.IsReadOnly);

        /// <summary>
        /// Any non-empty Error string on an analog or relay child, or on the simulation when
        /// present, counts as a validation error.
        /// </summary>
        public override bool HasValidationErrors =>
            AnalogOutputViewModels.Any(x => !string.IsNullOrEmpty(x.Error)) ||
            RelayOutputViewModels.Any(x => !string.IsNullOrEmpty(x.Error)) ||
            !string.IsNullOrEmpty(OutputSimulationViewModel?.Error);

        /// <summary>
        /// Combines the base flag with every child; absent optional children count as unchanged.
        /// </summary>
        public override bool HasChangedData =>
            base.HasChangedData ||

            AnalogOutputViewModels.Any(analog => analog.HasChangedData) ||
            RelayOutputViewModels.Any(alarm => alarm.HasChangedData) ||
            (OutputSimulationViewModel?.HasChangedData ?? false) ||
            (CommunicationModeViewModel?.HasChangedData ?? false);

        protected override string LabelKey => "DeviceMenu_Outputs";

        /// <summary>
        /// IsSupported passes these to the device manager's AnyFeatureAvailable check.
        /// </summary>
        protected override DeviceFeature[] RequiredDeviceFeatures => [
            DeviceFeature.AnalogOutputs,
            DeviceFeature.RelayOutputs];

        /// <summary>
        /// These never decide support. Their sub-view-models are only built when the device reports
        /// the feature.
        /// </summary>
        protected override DeviceFeature[] OptionalDeviceFeatures => [
            DeviceFeature.CommunicationMode,
            DeviceFeature.OutputSimulation];

        #endregion

        #region Methods

        public override void InitializeViewModel()
        {
            // Sets the polling interval only; SelectDetailView and SyncConfigurationAsync switch
            // the timer on and off.
            UpdateTimerIntervalMs = 1000;
        }

        public override async Task InitializeViewModelAsync()
        {
            // Outputs must exist first, because InitializeOutputSimulationAsync reads
            // AnalogOutputViewModels to set the simulation's initial IsEnabled.
            await InitializeOutputsAsync();

            await InitializeCommunicationModeAsync();

            await InitializeOutputSimulationAsync();

            // Subscribed last, after all children exist; Dispose removes this handler.
            Device.PropertyChanged += DevicePropertyChanged;
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            // Nothing is written before initialization, because the configuration collections
            // would still be null.
            if (!IsInitialized)
            {
                return;
            }

            try
            {
                // Polling stops during the writes. It is switched back on only on the success
                // path, so after an exception the timer stays off.
                UpdateTimerEnabled = false;

                logger.LogInformation($"Sync {nameof(OutputsViewModel)} started ...");

                if (CommunicationModeViewModel != null)
                {
                    logger.LogInformation($"Sync {nameof(ICommunicationMode)} started ...");

                    // The communication mode is written before the outputs.
                    await Device.SetCommunicationModeAsync(CommunicationModeViewModel.CommunicationMode);

                    logger.LogInformation($"Sync {nameof(ICommunicationMode)} successfully completed");
                }

                logger.LogInformation($"Sync {nameof(AnalogOutputConfigurations)}:");

                // Logs each configuration using MoreLinq's ForEach, which runs the action for
                // every element immediately.
                AnalogOutputConfigurations.ForEach(config =>
                    logger.LogInformation("{name}: {conf}", nameof(IAnalogOutputConfiguration), config)
                );

                await Device.SetAnalogOutputsAsync(AnalogOutputConfigurations);

                logger.LogInformation($"Sync {nameof(RelayOutputConfigurations)}:");

                RelayOutputConfigurations.ForEach(config =>
                    logger.LogInformation("{name}: {conf}", nameof(IRelayOutputConfiguration), config)
                );

                await Device.SetRelayOutputsAsync(RelayOutputConfigurations);

                logger.LogInformation($"Sync {nameof(OutputsViewModel)} successfully completed");

                // Runs only after every device write has succeeded. A failed write leaves
                // HasChangedData true, so the edits can be retried.
                ClearChanges();

                if (OutputSimulationViewModel != null)
                {
                    // Open/closed state of the simulation expander is saved only when the
                    // simulation view model exists.
                    await applicationSettings.SetExpanderStateAsync(
                        OutputSimulationViewModel.ExpanderId,
                        OutputSimulationViewModel.Expanded);
                }

                // Analog expander states are saved as one batch of (id, expanded) tuples.
                await applicationSettings.SetExpanderStateAsync(AnalogOutputViewModels
                    .Select(x => (x.ExpanderId, x.Expanded))
                    .ToArray());

                await applicationSettings.SetExpanderStateAsync(RelayOutputViewModels
                    .Select(x => (x.ExpanderId, x.Expanded))
                    .ToArray());

                UpdateTimerEnabled = true;
            }
            catch (Exception exp)
            {
                // The error is logged, then rethrown with its original stack, so the caller still
                // sees the failure.
                logger.LogError(exp, $"Sync {nameof(OutputsViewModel)} aborted");
                throw;
            }
        }

        /// <summary>
        /// Resets this view model's flags through the base class, then every child's, so
        /// HasChangedData becomes false afterwards.
        /// </summary>
        public override void ClearChanges()
        {
            base.ClearChanges();

            CommunicationModeViewModel?.ClearChanges();
            OutputSimulationViewModel?.ClearChanges();

            AnalogOutputViewModels.ForEach(model => model.ClearChanges());
            RelayOutputViewModels.ForEach(model => model.ClearChanges());
        }

        public override bool IsSupported(IEEDevice device)
        {
            // Support depends only on the required features, passed to the device manager's
            // AnyFeatureAvailable check.
            return deviceManager.AnyFeatureAvailable(device, RequiredDeviceFeatures);
        }

        protected override void DeselectDetailView()
        {
            // The timer is stopped before the base deselect and before the simulation view is
            // deselected.
            UpdateTimerEnabled = false;

            base.DeselectDetailView();

            OutputSimulationViewModel?.DeselectView();
        }

        protected override void SelectDetailView()
        {
            base.SelectDetailView();

            OutputSimulationViewModel?.SelectView();

            // The timer only refreshes relay states, so it runs only when there is at least one
            // relay output.
            UpdateTimerEnabled = RelayOutputViewModels.Any();
        }

        protected override async Task UpdateTimerElapsedAsync()
        {
            // Reads the current relay states from the device. Each state is copied into the child
            // view model with the matching PortId.
            if (Device != null)
            {
                var alarms = await Device.GetRelayOutputsAsync();

                foreach (var rel in alarms)
                {
                    // SingleOrDefault throws if two relay children share a PortId. A relay with no
                    // matching child is skipped.
                    var outputStateViewModel = RelayOutputViewModels.SingleOrDefault(x => x.RelayOutputConfiguration.PortId == rel.PortId)?.OutputStateViewModel;

                    if (outputStateViewModel != null)
                    {
                        outputStateViewModel.CurrentState = rel.CurrentState;
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Managed cleanup happens only when disposing is true. It detaches the handlers
            // attached during initialization; relay children were never subscribed, so none are
            // detached here.
            if (disposing)
            {
                if (Device != null)
                {
                    Device.PropertyChanged -= DevicePropertyChanged;
                }

                if (CommunicationModeViewModel != null)
                {
                    CommunicationModeViewModel.PropertyChanged -= CommunicationModeViewModel_PropertyChanged;
                }

                foreach (var aovm in AnalogOutputViewModels)
                {
                    aovm.PropertyChanged -= AnalogOutputVM_PropertyChanged;
                }

                if (OutputSimulationViewModel != null)
                {
                    OutputSimulationViewModel.PropertyChanged -= OutputSimulationViewModel_PropertyChanged;
                    // Disposed after its handler is removed, so its last notifications no longer
                    // reach this view model.
                    OutputSimulationViewModel.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private async Task InitializeCommunicationModeAsync()
        {
            // Reads the current mode from the device only when the feature exists; otherwise the
            // property stays null.
            if (Device.IsFeatureAvailable(DeviceFeature.CommunicationMode))
            {
                var comMode = await Device.GetCommunicationModeAsync();

                CommunicationModeViewModel = new CommunicationModeViewModel(comMode);
                // Lets mode changes refresh AnalogOutHiddenByCommunicationMode.
                CommunicationModeViewModel.PropertyChanged += CommunicationModeViewModel_PropertyChanged;
            }
        }

        private async Task InitializeOutputSimulationAsync()
        {
            if (Device.IsFeatureAvailable(DeviceFeature.OutputSimulation))
            {
                // Target-typed new creates the simulation view model for the same device and
                // settings.
                OutputSimulationViewModel = new(Device, applicationSettings);

                await OutputSimulationViewModel.InitializeViewModelAsync();

                OutputSimulationViewModel.PropertyChanged += OutputSimulationViewModel_PropertyChanged;
                // If any analog output already has its override checked at load time, the
                // simulation starts disabled.
                OutputSimulationViewModel.IsEnabled = !AnalogOutputViewModels.Any(x => x.IsAnalogOutOverrideChecked);
            }
        }

        private async Task InitializeOutputsAsync()
        {
            // Relay configurations are read before analog ones, and each list replaces the
            // previous child view models entirely.
            RelayOutputConfigurations = await Device.GetRelayOutputsAsync();

            RelayOutputViewModels = RelayOutputConfigurations
                .Select(aoc => new RelayOutputViewModel(aoc, applicationSettings))
                .ToList();

            AnalogOutputConfigurations = await Device.GetAnalogOutputsAsync();

            AnalogOutputViewModels = AnalogOutputConfigurations
                .Select(aoc => new AnalogOutputViewModel(aoc, applicationSettings))
                .ToList();

            // Subscribes each analog child and links dependent outputs. If A's configuration has
            // OutputNeedsDifferentMeasurand set, A.DifferentMVClassNeeded becomes the first child
            // B whose OutputNeedsDifferentMeasurand is A's configuration, or null if there is
            // none.
            foreach (var vm in AnalogOutputViewModels)
            {
                vm.PropertyChanged += AnalogOutputVM_PropertyChanged;

                if (vm.AnalogOutputConfiguration.OutputNeedsDifferentMeasurand != null)
                {
                    vm.DifferentMVClassNeeded = AnalogOutputViewModels
                        .FirstOrDefault(x => x.AnalogOutputConfiguration.OutputNeedsDifferentMeasurand == vm.AnalogOutputConfiguration);
                }
            }
        }

        private void AnalogOutputVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is AnalogOutputViewModel analogOutVM)
            {
                // A mode change on a ShareMode output is copied to every other ShareMode output;
                // outputs without ShareMode keep their own mode.
                if (e.PropertyName == nameof(AnalogOutputViewModel.SelectedAnalogOutputMode) && analogOutVM.AnalogOutputConfiguration.ShareMode)
                {
                    var sharedVMs = AnalogOutputViewModels.Where(x => x != analogOutVM && x.AnalogOutputConfiguration.ShareMode);

                    foreach (var vm in sharedVMs)
                    {
                        vm.SelectedAnalogOutputMode = analogOutVM.SelectedAnalogOutputMode;
                    }
                }
                else if (e.PropertyName == nameof(AnalogOutputViewModel.SelectedDataPoint))
                {
                    // Selects every analog output other than the sender. Each one gets the data
                    // point returned by GetDataPointOfSharedMeasurandOrUnitSystem for its
                    // configuration.
                    var sharedVMs = AnalogOutputViewModels.Where(x => x != analogOutVM && !(x == analogOutVM));

                    foreach (var vm in sharedVMs)
                    {
                        vm.SelectDataPoint(analogOutVM.AnalogOutputConfiguration.GetDataPointOfSharedMeasurandOrUnitSystem(vm.AnalogOutputConfiguration));
                    }
                }
                else if (e.PropertyName == nameof(AnalogOutputViewModel.IsAnalogOutOverrideChecked) && OutputSimulationViewModel != null)
                {
                    // Only the sender's override flag decides this. Checking an override disables
                    // the simulation, and unchecking it re-enables the simulation.
                    OutputSimulationViewModel.IsEnabled = !analogOutVM.IsAnalogOutOverrideChecked;
                }
            }
        }

        private void OutputSimulationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // While the simulation runs, override is disabled on every output that supports it,
            // and it is enabled again when the simulation stops. Together with the override
            // handler, this keeps simulation and override from being used at once.
            if (sender is OutputSimulationViewModel && e.PropertyName == nameof(OutputSimulationViewModel.IsRunning))
            {
                foreach (var aoOverride in AnalogOutputViewModels.Where(x => x.AnalogOutputConfiguration.SupportsAnalogOutOverride))
                {
                    aoOverride.IsAnalogOutOverrideEnabled = !OutputSimulationViewModel.IsRunning;
                }
            }
        }

        private async void DevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Device.MeasurementValues))
            {
                // Dispatcher.Invoke runs the lambda on the UI thread and returns the Task, which
                // is then awaited. The outputs are rebuilt whenever the device reports new
                // MeasurementValues.
                await System.Windows.Application.Current.Dispatcher.Invoke(() => InitializeOutputsAsync());
            }
        }

        private void CommunicationModeViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the selected mode raises the computed
            // AnalogOutHiddenByCommunicationMode, so bindings to it refresh.
            if (e.PropertyName == nameof(CommunicationModeViewModel.SelectedCommunicationMode))
            {
                RaisePropertyChanged(() => AnalogOutHiddenByCommunicationMode);
            }
        }

        #endregion
    }
}
