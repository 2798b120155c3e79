/*
 * Hosts the one-point adjustment page for a device. InitializeViewModel fills the measurand
 * selection with the device's calibration data and subscribes to its start event and to device
 * property changes. A start click initializes the calibration on the device and enters
 * stabilization. SetAdjustmentCommand then sends the reference value as point 1 and either
 * finishes or falls back to the start. The state object, the command's CanExecute and the
 * selection view model are kept in step by hand after each transition, and Dispose removes both
 * subscriptions.
 */
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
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
    class OnePointAdjustmentViewModel : DeviceDetailViewModelBase
    {
        private readonly IDialogService dialogService;
        private bool isAdjustmentInProgress;

        public OnePointAdjustmentViewModel(IComDeviceManager deviceManager, IDialogService dialogService) 
            : base(deviceManager)
        {
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

            CancelAdjustmentCommand = new Command(() => CancelAdjustment());
            AdjustmentState = new OnePointAdjustmentStateViewModel();
            // The command can run only while stabilization is running; state changes don't
            // re-evaluate this on their own, so every transition below calls
            // RaiseCanExecuteChanged.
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
                new HelpTextLine { TextResourceKey = "Adjustment_Probe_Description", IsAvailableFunc = () => Device?.IsFeatureAvailable(DeviceFeature.Probes) == true },
                new HelpTextLine { TextResourceKey = "OnePointAdjustment_Description_Text" }
            };

        public override bool IsSyncAllowed => false;
        
        public AsyncCommand SetAdjustmentCommand { get; private set; }
        public Command CancelAdjustmentCommand { get; private set; }
        protected override string LabelKey => "DeviceMenu_OnePointAdjustment";
        public OnePointAdjustmentStateViewModel AdjustmentState { get; }
        public AdjustmentMeasurandValueSelectionViewModel AdjustmentMeasurandValueSelection { get; }
        /// <summary>
        /// A new one-element array is built on each read; index 0 is the feature whose measurement
        /// values feed the selection.
        /// </summary>
        protected override DeviceFeature[] RequiredDeviceFeatures => new DeviceFeature[]
        {
            DeviceFeature.CustomerCalibrationOnePoint
        };

        public bool IsAdjustmentInProgress
        {
            get => isAdjustmentInProgress;
            set
            {
                SetProperty(ref isAdjustmentInProgress, value);
            }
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
                logger.LogInformation("Sync OnePointAdjustmentViewModel started ...");

                logger.LogInformation("Sync OnePointAdjustmentViewModel successfully completed");
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, @"Sync OnePointAdjustmentViewModel aborted");
                // The exception is returned as a faulted task rather than thrown, so callers see
                // it when they await.
                return Task.FromException(ex);
            }
        }

        public override async Task<bool> CanDetailViewChangedAsync()
        {
            // Confirmation is needed only mid-adjustment, past the first start point but not
            // finished. Example: in StabilizationPointOne the dialog appears; confirming cancels
            // and allows leaving, while declining returns false and keeps the view.
            if (AdjustmentState.CurrentState != OnePointAdjustmentState.StartPointOne &&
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
            // Measurement values for the one-point feature are combined with the device's current
            // customer calibration; this runs at initialization and on every matching device
            // change.
            AdjustmentMeasurandValueSelection.InitCalibrations(
                Device.GetMeasurementValuesForCalibration(RequiredDeviceFeatures[0]),
                Device.CustomerCalibration);
        }

        private async Task StartAdjustmentAsync()
        {
            // If this device call throws, the state does not advance and the exception reaches the
            // catch in the click handler. Otherwise the state becomes StabilizationPointOne, the
            // command is re-evaluated, the selection is locked and the chart starts.
            await Device.CustomerCalibrationInitAsync(NetStd.Devices.CalibrationType.Adjustment, AdjustmentMeasurandValueSelection.SelectedCalibration);
            AdjustmentState.TransitionToNextState();
            SetAdjustmentCommand.RaiseCanExecuteChanged();
            AdjustmentMeasurandValueSelection.IsEnabled = false;
            AdjustmentMeasurandValueSelection.AdjustmentChart.Start();
        }

        private void CancelAdjustment()
        {
            // Returns the state to StartPointOne, which disables the set command once CanExecute
            // is re-evaluated, then resets the selection.
            AdjustmentState.Cancel();
            SetAdjustmentCommand.RaiseCanExecuteChanged();
            AdjustmentMeasurandValueSelection.Reset();
        }

        private async Task SetAdjustmentAsync()
        {
            IsAdjustmentInProgress = true;

            // Without a reference value no device call is made and the state stays as it is, but
            // the progress flag is still cleared and the chart stopped below.
            if (AdjustmentMeasurandValueSelection.ReferenceValue.HasValue)
            {
                // The point number passed here is always 1.
                var result = await Device.CustomerCalibrationSetPointAsync(
                    NetStd.Devices.CalibrationType.Adjustment,
                    AdjustmentMeasurandValueSelection.SelectedCalibration,
                    AdjustmentMeasurandValueSelection.ReferenceValueOfCalibrationUnit,
                    1,
                    AdjustmentMeasurandValueSelection.SelectedPointType);

                // On failure the error is shown, stabilization falls back to StartPointOne and the
                // selection is reset; on success StabilizationPointOne moves to
                // AdjustmentFinished.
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
                if (AdjustmentState.CurrentState == OnePointAdjustmentState.StartPointOne &&
                    result.Ok)
                {
                    AdjustmentMeasurandValueSelection.ResetToReferenceValueOnly();
                }
            }

            IsAdjustmentInProgress = false;
            // The chart started in StartAdjustmentAsync is stopped after the call, whether it
            // succeeded or failed, and also when the call was skipped.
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
