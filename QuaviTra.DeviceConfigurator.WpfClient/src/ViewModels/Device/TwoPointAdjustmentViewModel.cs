/*
 * Hosts the two-point adjustment page, offered only for devices that have both the one-point and
 * two-point calibration features. After InitializeViewModel loads calibration data and subscribes
 * to the start event and device changes, each point runs the same cycle. A start click initializes
 * the device calibration and enters stabilization, then SetAdjustmentCommand sends the reference
 * value with the current point number. Success on point one leads to StartPointTwo for a second
 * cycle, and success on point two finishes. CanExecute, the state object and the selection are
 * synced by hand after each step, and Dispose removes the subscriptions.
 */
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;
using softaware.ViewPort.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    class TwoPointAdjustmentViewModel : DeviceDetailViewModelBase
    {
        private readonly IDialogService dialogService;
        private bool isAdjustmentInProgress;

        public TwoPointAdjustmentViewModel(IComDeviceManager deviceManager, IDialogService dialogService) 
            : base(deviceManager)
        {
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

            CancelAdjustmentCommand = new Command(() => CancelAdjustment());
            AdjustmentState = new TwoPointAdjustmentStateViewModel();
            // The command can run only during either stabilization; state changes don't
            // re-evaluate this on their own, hence the RaiseCanExecuteChanged calls below.
            SetAdjustmentCommand = new AsyncCommand(SetAdjustmentAsync, () => AdjustmentState.IsStabilizationRunning);
            AdjustmentMeasurandValueSelection = new AdjustmentMeasurandValueSelectionViewModel();
        }

        /// <summary>
        /// A new array is built on each read; the probe line is offered only when a device is set
        /// and reports the Probes feature.
        /// </summary>
        public override IEnumerable<HelpTextLine> HelpTextLines =>
            new[] {
                new HelpTextHeaderLine{ TextResourceKey = LabelKey },
                new HelpTextLine { ImageSource = "/Assets/two_point_adjustment_offset.jpg" },
                new HelpTextLine { 
                    TextResourceKey = "Adjustment_Probe_Description", 
                    IsAvailableFunc = () => Device?.IsFeatureAvailable(DeviceFeature.Probes) == true 
                },
                new HelpTextLine { TextResourceKey = "TwoPointAdjustment_Description_Text" }
            };

        public override bool IsSyncAllowed => false;
        
        public AsyncCommand SetAdjustmentCommand { get; private set; }
        public Command CancelAdjustmentCommand { get; private set; }
        protected override string LabelKey => "DeviceMenu_TwoPointAdjustment";
        public TwoPointAdjustmentStateViewModel AdjustmentState { get; }
        public AdjustmentMeasurandValueSelectionViewModel AdjustmentMeasurandValueSelection { get; }
        /// <summary>
        /// IsSupported requires both entries; index 1, the two-point feature, selects the
        /// measurement values. A new array is built on each read.
        /// </summary>
        protected override DeviceFeature[] RequiredDeviceFeatures => new DeviceFeature[]
        {
            DeviceFeature.CustomerCalibrationOnePoint,
            DeviceFeature.CustomerCalibrationTwoPoints
        };

        public bool IsAdjustmentInProgress
        {
            get => isAdjustmentInProgress;
            set
            {
                SetProperty(ref isAdjustmentInProgress, value);
            }
        }

        /// <summary>
        /// Shown only if the device has every one of the required features.
        /// </summary>
        public override bool IsSupported(IEEDevice device)
        {
            return deviceManager.AllFeaturesAvailable(device, RequiredDeviceFeatures);
        }

        public override void InitializeViewModel()
        {
            // This call and the subscription below dereference Device directly, so a device is
            // required here; the ?. on the next statement guards only that one read.
            InitializeAdjustmentMeasurandValueSelectionViewModel();
            AdjustmentMeasurandValueSelection.PointTypeSelectionAvailable =
                Device?.CustomerCalibrationPointTypeSelectionAvailable == true;

            AdjustmentMeasurandValueSelection.StartAdjustmentClicked += AdjustmentMeasurandValueSelection_StartAdjustmentClicked;

            Device.PropertyChanged += DevicePropertyChanged;
        }

        public override Task SyncConfigurationAsync(ILogger logger)
        {
            if (!IsInitialized)
            {
                return Task.CompletedTask;
            }

            try
            {
                logger.LogInformation("Sync TwoPointAdjustmentViewModel started ...");

                logger.LogInformation("Sync TwoPointAdjustmentViewModel successfully completed");
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, @"Sync TwoPointAdjustmentViewModel aborted");
                // The exception is returned as a faulted task rather than thrown, so callers see
                // it when they await.
                return Task.FromException(ex);
            }
        }

        public override async Task<bool> CanDetailViewChangedAsync()
        {
            // Example: at StartPointTwo, after point one was stored, leaving asks for
            // confirmation, and confirming cancels back to point 1 and StartPointOne; finished or
            // untouched adjustments leave without asking.
            if (AdjustmentState.CurrentState != TwoPointAdjustmentState.StartPointOne &&
                !AdjustmentState.IsAdjustmentFinished)
            {
                if (await dialogService.OpenConfirmationDialogAsync(
                    LocalizationProvider.GetLocalizedValue<string>("Adjustment_LeaveView_DialogConfirmationTitle")))
                {
                    CancelAdjustment();
                    return true;
                }

                return false;
            }

            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeAdjustmentMeasurandValueSelectionViewModel();

                // InitializeViewModel subscribed through Device.PropertyChanged; the handler is
                // removed here only when Device implements INotifyPropertyChanged.
                if (Device is INotifyPropertyChanged deviceNotifyPropertyChanged)
                {
                    deviceNotifyPropertyChanged.PropertyChanged -= DevicePropertyChanged;
                }
            }

            base.Dispose(disposing);
        }

        private void DevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to measurement values or customer calibration rebuild the selection;
            // other property names are ignored.
            if (e.PropertyName == nameof(Device.MeasurementValues) ||
                e.PropertyName == nameof(Device.CustomerCalibration))
            {
                // Invoke runs the rebuild on the application's UI dispatcher and blocks the
                // raising thread until it finishes.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    InitializeAdjustmentMeasurandValueSelectionViewModel();
                });
            }
        }

        private void DisposeAdjustmentMeasurandValueSelectionViewModel()
        {
            AdjustmentMeasurandValueSelection.Dispose();
            AdjustmentMeasurandValueSelection.StartAdjustmentClicked -= AdjustmentMeasurandValueSelection_StartAdjustmentClicked;
        }

        private void InitializeAdjustmentMeasurandValueSelectionViewModel()
        {
            AdjustmentMeasurandValueSelection.InitCalibrations(
                Device.GetMeasurementValuesForCalibration(RequiredDeviceFeatures[1]),
                Device.CustomerCalibration);
        }

        private async Task StartAdjustmentAsync()
        {
            // Runs once per point, moving StartPointOne to StabilizationPointOne or StartPointTwo
            // to StabilizationPointTwo; if the device call throws, the state stays unchanged and
            // the click handler shows the error.
            await Device.CustomerCalibrationInitAsync(NetStd.Devices.CalibrationType.Adjustment, AdjustmentMeasurandValueSelection.SelectedCalibration);
            AdjustmentState.TransitionToNextState();
            SetAdjustmentCommand.RaiseCanExecuteChanged();
            AdjustmentMeasurandValueSelection.IsEnabled = false;
            AdjustmentMeasurandValueSelection.AdjustmentChart.Start();
        }

        private void CancelAdjustment()
        {
            // Returns to point 1 and StartPointOne from any state, so a stored first point has to
            // be redone.
            AdjustmentState.Cancel();
            SetAdjustmentCommand.RaiseCanExecuteChanged();
            AdjustmentMeasurandValueSelection.Reset();
        }

        private async Task SetAdjustmentAsync()
        {
            IsAdjustmentInProgress = true;

            // Without a reference value no device call is made and the state stays as it is, but
            // the progress flag is cleared and the chart stopped below.
            if (AdjustmentMeasurandValueSelection.ReferenceValue.HasValue)
            {
                // CurrentPoint is read before the transition, so the device receives 1 for the
                // first point and 2 for the second, although a success then raises it to 2 or 3.
                var result = await Device.CustomerCalibrationSetPointAsync(
                    NetStd.Devices.CalibrationType.Adjustment,
                    AdjustmentMeasurandValueSelection.SelectedCalibration,
                    AdjustmentMeasurandValueSelection.ReferenceValueOfCalibrationUnit,
                    AdjustmentState.CurrentPoint,
                    AdjustmentMeasurandValueSelection.SelectedPointType);

                // On failure the start of the same point is restored, for example
                // StabilizationPointTwo back to StartPointTwo, and the selection is reset.
                if (!result.Ok)
                {
                    await dialogService.OpenErrorDialogAsync(result.Message);
                    AdjustmentState.ResetTransitionToStartPoint();
                    AdjustmentMeasurandValueSelection.Reset();
                }
                else
                {
                    AdjustmentState.TransitionToNextState();
                }

                SetAdjustmentCommand.RaiseCanExecuteChanged();
                // Reached after success on point one or after a failure on point two, since both
                // end in StartPointTwo; on the failure path this follows the full Reset above.
                if (AdjustmentState.CurrentState == TwoPointAdjustmentState.StartPointTwo)
                {
                    AdjustmentMeasurandValueSelection.ResetToReferenceValueOnly();
                }
            }

            IsAdjustmentInProgress = false;
            // The chart started in StartAdjustmentAsync is stopped after each set attempt,
            // successful or not.
            AdjustmentMeasurandValueSelection.AdjustmentChart.Stop();
        }

        private void AdjustmentMeasurandValueSelection_StartAdjustmentClicked(object sender, EventArgs e)
        {
            // Invoke returns once the async lambda reaches its first await, so failures in
            // StartAdjustmentAsync are handled inside the lambda and shown to the user.
            Application.Current.Dispatcher.Invoke(async () =>
            {
                try
                {
                    await StartAdjustmentAsync();
                }
                catch (Exception ex)
                {
                    await dialogService.OpenErrorDialogAsync(ex.Message);
                }
            });
        }
    }
}
