using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using softaware.ViewPort.Commands;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Choice of the calibration, the point type and the reference value of a customer adjustment,
    /// with a chart of the measurement being adjusted. The reference value is entered in the unit of
    /// the measurement and handed to the device in the unit of the calibration.
    /// </summary>
    public class AdjustmentMeasurandValueSelectionViewModel : NotifyPropertyChanged, IDisposable
    {
        private IReadOnlyCollection<IMeasurementValue> measurementValues = [];
        private IReadOnlyCollection<ICalibrationData> calibrations = [];
        private ICalibrationData selectedCalibration;
        private CalibrationPointType selectedPointType;
        private double? referenceValue;
        private bool isEnabled = true;
        private bool pointTypeSelectionAvailable;

        public AdjustmentMeasurandValueSelectionViewModel()
        {
            StartAdjustmentCommand = new Command(
                () => StartAdjustmentClicked?.Invoke(this, EventArgs.Empty),
                () => IsEnabled && SelectedCalibration != null);
        }

        /// <summary>
        /// Raised when the user starts the adjustment of the selected calibration.
        /// </summary>
        public event EventHandler StartAdjustmentClicked;

        public Command StartAdjustmentCommand { get; }

        public AdjustmentChartViewModel AdjustmentChart { get; } = new();

        public IReadOnlyCollection<ICalibrationData> Calibrations
        {
            get => calibrations;
            private set => SetProperty(ref calibrations, value);
        }

        public ICalibrationData SelectedCalibration
        {
            get => selectedCalibration;
            set
            {
                if (SetProperty(ref selectedCalibration, value))
                {
                    AdjustmentChart.SelectedMeasurement = value == null
                        ? null
                        : new LiveMeasurementValueViewModel(
                            measurementValues.Where(m => m.DataPoint.Id == value.DataPoint.Id).ToList(),
                            value.DataPoint.Measurand);
                    StartAdjustmentCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public IReadOnlyCollection<CalibrationPointType> PointTypes { get; } = Enum.GetValues<CalibrationPointType>();

        public CalibrationPointType SelectedPointType
        {
            get => selectedPointType;
            set => SetProperty(ref selectedPointType, value);
        }

        public bool PointTypeSelectionAvailable
        {
            get => pointTypeSelectionAvailable;
            set => SetProperty(ref pointTypeSelectionAvailable, value);
        }

        /// <summary>
        /// Gets or sets the reference value in the unit of the measurement; null while none is entered.
        /// </summary>
        public double? ReferenceValue
        {
            get => referenceValue;
            set => SetProperty(ref referenceValue, value);
        }

        /// <summary>
        /// Gets the reference value in the unit of the selected calibration.
        /// </summary>
        public double ReferenceValueOfCalibrationUnit
        {
            get
            {
                var measurand = SelectedCalibration.DataPoint.Measurand;
                var calibrationUnit = SelectedCalibration.CalibrationMVCode;
                return measurand == calibrationUnit
                    ? ReferenceValue.Value
                    : MVConverter.ConvertMeasurement(measurand, calibrationUnit, ReferenceValue.Value);
            }
        }

        /// <summary>
        /// Gets or sets whether the selection may be changed; it is locked while an adjustment runs.
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                if (SetProperty(ref isEnabled, value))
                {
                    StartAdjustmentCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Sets the calibrations offered: those of the measurement values the adjustment can use.
        /// The selection is kept when its data point is still offered.
        /// </summary>
        public void InitCalibrations(IReadOnlyCollection<IMeasurementValue> measurementValues, IReadOnlyCollection<ICalibrationData> calibrations)
        {
            this.measurementValues = measurementValues ?? [];
            var previousId = SelectedCalibration?.DataPoint.Id;

            Calibrations = (calibrations ?? [])
                .Where(c => c.DataPoint != null && this.measurementValues.Any(m => m.DataPoint.Id == c.DataPoint.Id))
                .ToList();

            selectedCalibration = null;
            SelectedCalibration = Calibrations.FirstOrDefault(c => c.DataPoint.Id == previousId) ?? Calibrations.FirstOrDefault();
        }

        /// <summary>
        /// Unlocks the selection and forgets the reference value and point type.
        /// </summary>
        public void Reset()
        {
            IsEnabled = true;
            SelectedPointType = CalibrationPointType.Auto;
            ReferenceValue = null;
            AdjustmentChart.Stop();
        }

        /// <summary>
        /// Forgets only the reference value, e.g. before the next point.
        /// </summary>
        public void ResetToReferenceValueOnly()
        {
            ReferenceValue = null;
        }

        public void Dispose()
        {
            AdjustmentChart.Dispose();
        }
    }
}
