using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Chart of the measurement being adjusted; it records while the adjustment stabilises.
    /// </summary>
    public class AdjustmentChartViewModel : NotifyPropertyChanged, IDisposable
    {
        private LiveMeasurementValueViewModel selectedMeasurement;

        /// <summary>
        /// Gets or sets the measurement shown; a replaced one is disposed.
        /// </summary>
        public LiveMeasurementValueViewModel SelectedMeasurement
        {
            get => selectedMeasurement;
            set
            {
                var previous = selectedMeasurement;
                if (SetProperty(ref selectedMeasurement, value))
                {
                    previous?.Dispose();
                }
            }
        }

        /// <summary>
        /// Starts recording a new chart.
        /// </summary>
        public void Start()
        {
            if (SelectedMeasurement != null)
            {
                SelectedMeasurement.ToggleChart(true, DateTime.UtcNow.Ticks);
                // The view rebuilds the chart on this notification.
                RaisePropertyChanged(nameof(SelectedMeasurement));
            }
        }

        /// <summary>
        /// Stops recording; the recorded points stay visible.
        /// </summary>
        public void Stop()
        {
            if (SelectedMeasurement != null)
            {
                SelectedMeasurement.ShowChart = false;
            }
        }

        public void Dispose()
        {
            SelectedMeasurement = null;
        }
    }
}
