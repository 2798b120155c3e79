/*
 * Builds a parameters page for a connected device and keeps it in step with the device.
 * InitializeViewModel creates one sub view for each reported parameter feature.
 * InitializeViewModelAsync then loads them one at a time, and SyncConfigurationAsync writes them
 * back in the same order. The page's changed and error state is the combination of its sub views'
 * states. A timer is switched on or off when the page is selected, deselected or synced; on each
 * tick it reads the device errors once and hands the list to every sub view that implements
 * IDeviceErrorUpdate.
 */
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.NetStd.Devices;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Parameters page that gathers one sub view for each parameter feature the connected device
    /// reports, and loads, writes and refreshes them as a group.
    /// </summary>
    public class ParametersViewModel : DeviceDetailViewModelBase
    {
        private readonly IUserInteractionProvider userInteractionProvider;
        private readonly ApplicationSettings applicationSettings;
        private readonly IDialogService dialogService;

        /// <summary>
        /// Stays null until InitializeViewModel assigns it; HasChangedData, HasValidationErrors and
        /// Dispose are the members that accept a null list here.
        /// </summary>
        private IEnumerable<DeviceSubDetailViewModelBase> subViewModels;

        /// <summary>
        /// deviceManager goes to the base class, which is where IsSupported later reads it from.
        /// </summary>
        public ParametersViewModel(IUserInteractionProvider userInteractionProvider,
                                   IComDeviceManager deviceManager,
                                   ApplicationSettings applicationSettings,
                                   IDialogService dialogService)
            : base(deviceManager)
        {
            // Each dependency is checked once here, so the sub view constructors and later members
            // use these fields without further null checks.
            this.userInteractionProvider = userInteractionProvider ?? throw new ArgumentNullException(nameof(userInteractionProvider));
            this.applicationSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        }

        /// <summary>
        /// Holds the sub views in creation order, and every loop below (load, sync, polling,
        /// dispose) walks them in that order.
        /// </summary>
        public IEnumerable<DeviceSubDetailViewModelBase> SubViewModels
        {
            get => subViewModels;
            // Going through SetProperty lets bindings see the list that InitializeViewModel
            // assigns.
            set => SetProperty(ref subViewModels, value);
        }

        /// <summary>
        /// Null sub views, meaning the page is not initialized, count as having no changes and no
        /// validation errors.
        /// </summary>
        public override bool HasChangedData => SubViewModels?.Any(s => s.HasChangedData) == true;

        /// <summary>
        /// Only sub views that implement IDataErrorInfo are checked, and one counts as invalid as
        /// soon as its Error value is non-null, whatever its content.
        /// </summary>
        public override bool HasValidationErrors => SubViewModels?.OfType<System.ComponentModel.IDataErrorInfo>().Any(s => s.Error != null) == true;

        protected override string LabelKey => "DeviceMenu_Parameters";

        /// <summary>
        /// The features of all sub views; the page is offered when the device has any of them.
        /// </summary>
        protected override NetStd.Devices.Features.DeviceFeature[] RequiredDeviceFeatures =>
        [
            NetStd.Devices.Features.DeviceFeature.ARC,
            NetStd.Devices.Features.DeviceFeature.CondensationGuard,
            NetStd.Devices.Features.DeviceFeature.MeasurementInterval,
            NetStd.Devices.Features.DeviceFeature.HeatingModeSettings,
            NetStd.Devices.Features.DeviceFeature.LowHumidityOperation,
            NetStd.Devices.Features.DeviceFeature.WorkingPressure,
            NetStd.Devices.Features.DeviceFeature.AutoAdjustment2,
            NetStd.Devices.Features.DeviceFeature.SensingElementExchangeCounter,
            NetStd.Devices.Features.DeviceFeature.WaterContentParams,
            NetStd.Devices.Features.DeviceFeature.PressureCompensation,
            NetStd.Devices.Features.DeviceFeature.VolFlowCrossSection,
            NetStd.Devices.Features.DeviceFeature.GasLibrary,
            NetStd.Devices.Features.DeviceFeature.MediumCorrection,
            NetStd.Devices.Features.DeviceFeature.StandardReferenceValues,
            NetStd.Devices.Features.DeviceFeature.Averaging,
            NetStd.Devices.Features.DeviceFeature.ResponseTime,
            NetStd.Devices.Features.DeviceFeature.LowFlowCutOff,
            NetStd.Devices.Features.DeviceFeature.OpticalStatusIndication,
            NetStd.Devices.Features.DeviceFeature.AutoZero,
            NetStd.Devices.Features.DeviceFeature.I2CChangeMeasurementMode,
            NetStd.Devices.Features.DeviceFeature.I2CChangeMeasurementComplexMode,
            NetStd.Devices.Features.DeviceFeature.I2CConstantCurrentHeater,
            NetStd.Devices.Features.DeviceFeature.Mcp2221SensorSettings,
            NetStd.Devices.Features.DeviceFeature.AutoAdjustmentBehavior,
            NetStd.Devices.Features.DeviceFeature.HumidityNoiseReduction,
        ];

        /// <summary>
        /// Asks the device manager for any of the listed features, while InitializeViewModel asks
        /// Device.IsFeatureAvailable for each feature one by one.
        /// </summary>
        public override bool IsSupported(IEEDevice device) => deviceManager.AnyFeatureAvailable(device, RequiredDeviceFeatures);

        /// <summary>
        /// Sub views are built only for features the device reports, and they appear in the order
        /// of these checks.
        /// </summary>
        public override void InitializeViewModel()
        {
            // Built fresh on each call, so a repeated call replaces the previous list instead of
            // appending to it.
            var subViews = new List<DeviceSubDetailViewModelBase>();

            // Each block below pairs one feature with one sub view type. A new feature needs both
            // a block here and an entry in RequiredDeviceFeatures; otherwise a device that has
            // only that feature is not offered this page.
            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.ARC))
            {
                subViews.Add(new AutomaticReCoveryViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.CondensationGuard))
            {
                subViews.Add(new CondensationGuardViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.MeasurementInterval))
            {
                subViews.Add(new MeasurementIntervalsViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.HeatingModeSettings))
            {
                subViews.Add(new HeatingModesViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.LowHumidityOperation))
            {
                subViews.Add(new LowHumidityOperationViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.WorkingPressure))
            {
                subViews.Add(new WorkingPressureViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.AutoAdjustment2))
            {
                subViews.Add(new AutoAdjustment2ViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.SensingElementExchangeCounter))
            {
                subViews.Add(new SensingElementExchangeCounterViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.WaterContentParams))
            {
                // Unlike most sub views, this one and the auto zero view also receive the
                // application settings; the page itself reads nothing from them.
                subViews.Add(new WaterContentParamsViewModel(Device, userInteractionProvider, applicationSettings));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.PressureCompensation))
            {
                subViews.Add(new PressureCompensationViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.VolFlowCrossSection))
            {
                subViews.Add(new CrossSectionViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.GasLibrary))
            {
                subViews.Add(new GasLibraryViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.MediumCorrection))
            {
                subViews.Add(new MediumCorrectionViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.StandardReferenceValues))
            {
                subViews.Add(new StandardReferenceValuesViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.Averaging))
            {
                subViews.Add(new MeasurementAveragingViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.ResponseTime))
            {
                subViews.Add(new ResponseTimeViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.LowFlowCutOff))
            {
                subViews.Add(new LowFlowCutOffViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.OpticalStatusIndication))
            {
                subViews.Add(new OpticalStatusIndicationViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.AutoZero))
            {
                subViews.Add(new AutoZeroViewModel(Device, userInteractionProvider, applicationSettings));
            }

            // The plain and the complex measurement mode features are checked separately, so a
            // device that reports both gets both sub views.
            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.I2CChangeMeasurementMode))
            {
                subViews.Add(new MeasurementModesViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.I2CChangeMeasurementComplexMode))
            {
                subViews.Add(new MeasurementModesComplexViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.I2CConstantCurrentHeater))
            {
                subViews.Add(new ConstantCurrentHeatingModesViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.Mcp2221SensorSettings))
            {
                subViews.Add(new SensorSettingsViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.AutoAdjustmentBehavior))
            {
                subViews.Add(new AutoAdjustmentBehaviorViewModel(Device, userInteractionProvider));
            }

            if (Device.IsFeatureAvailable(NetStd.Devices.Features.DeviceFeature.HumidityNoiseReduction))
            {
                subViews.Add(new HumidityNoiseReductionViewModel(Device, userInteractionProvider));
            }

            // Assigned once at the end, so bindings see the finished list in a single change
            // rather than one change for each added sub view.
            SubViewModels = subViews;
        }

        /// <summary>
        /// Sub views are initialized one after another, so device calls never overlap.
        /// InitializeViewModel has to run first, or SubViewModels is null here.
        /// </summary>
        public override async Task InitializeViewModelAsync()
        {
            // There is no try block, so if a sub view throws, the loop stops, the later sub views
            // stay uninitialized and the exception reaches the caller.
            foreach (var subViewModel in SubViewModels)
            {
                await subViewModel.InitializeViewModelAsync();
            }
        }

        /// <summary>
        /// Writes the sub views in the order InitializeViewModel created them, using the shared
        /// logger for both the page and each sub view.
        /// </summary>
        public override async Task SyncConfigurationAsync(Microsoft.Extensions.Logging.ILogger logger)
        {
            // Nothing is written before initialization, because the sub views would not yet hold
            // values read from the device.
            if (!IsInitialized)
            {
                return;
            }

            // The error update timer is stopped during the write, so error polling cannot hit the
            // device while sync is running.
            UpdateTimerEnabled = false;

            try
            {
                logger.LogInformation($"Sync {nameof(ParametersViewModel)} started ...");

                foreach (var subViewModel in SubViewModels)
                {
                    // Each write is awaited before the next one starts, so two sub views never
                    // send to the device at the same time.
                    await subViewModel.SyncConfigurationAsync(logger);
                }

                // Changes are cleared only after every sub view has synced. If one throws, the
                // dirty state stays and the timer remains off.
                ClearChanges();

                // Polling resumes only when at least one sub view reacts to device error updates.
                UpdateTimerEnabled = SubViewModels.Any(x => x is IDeviceErrorUpdate);
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown so the caller still sees that the sync failed.
                logger.LogError(ex, $"Sync {nameof(ParametersViewModel)} aborted");

                throw;
            }
        }

        /// <summary>
        /// Sub views are disposed only when disposing is true. The base class is disposed last in
        /// every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose subViewModels
                foreach (var subViewModel in subViewModels ?? Array.Empty<DeviceSubDetailViewModelBase>())
                {
                    // The null-conditional call skips null entries, and the coalesce above covers
                    // a page that was never initialized.
                    subViewModel?.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        protected override void DeselectDetailView()
        {
            // This is the inverse of SelectDetailView, so leaving the page turns the timer on only
            // when no sub view consumes error updates.
            UpdateTimerEnabled = !SubViewModels.Any(x => x is IDeviceErrorUpdate);
        }

        /// <summary>
        /// Uses the same rule SyncConfigurationAsync applies after a successful write, so selecting
        /// the page and finishing a sync leave the timer in the same state.
        /// </summary>
        protected override void SelectDetailView()
        {
            UpdateTimerEnabled = SubViewModels.Any(x => x is IDeviceErrorUpdate);
        }

        /// <summary>
        /// Runs on each timer tick. When no sub view consumes error updates, the device is not
        /// queried at all. Like SelectDetailView, it relies on InitializeViewModel having run.
        /// </summary>
        protected override async Task UpdateTimerElapsedAsync()
        {
            // Device errors are read once for each tick and passed to every sub view that
            // implements IDeviceErrorUpdate.
            if (subViewModels.Any(x => x is IDeviceErrorUpdate))
            {
                // Read once for each tick: with three consuming sub views, all three receive this
                // same list instead of triggering three device reads.
                var deviceErrorList = await Device.GetDeviceErrorsAsync();

                // Where keeps only the consumers and Cast then exposes DeviceErrorUpdate on them;
                // the sub views are called in their order in SubViewModels.
                foreach (var subViewModel in SubViewModels.Where(x => x is IDeviceErrorUpdate).Cast<IDeviceErrorUpdate>())
                {
                    subViewModel.DeviceErrorUpdate(deviceErrorList);
                }
            }
        }
    }
}
