/*
 * A view model that collects timestamped chart points for one probe measurand. TryAddValue moves
 * each append onto the WPF dispatcher thread, because the bound ObservableCollection must be
 * changed there. The collection is created on first read of Values, and only Dispose removes
 * points. After Dispose a later read of Values creates a new empty collection.
 */
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Live;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using softaware.ViewPort.Core;
using System.Collections.ObjectModel;
using System.Windows;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.BaseStation.Probes
{
    public class ProbeLiveChartViewModel : NotifyPropertyChanged, IDisposable
    {
        #region Private Properties
        private ObservableCollection<ChartData<double>> values;
        private bool disposedValue;
        #endregion

        public ProbeLiveChartViewModel(MVCode mVCode)
        {
            MeasurandType = mVCode;
        }

        #region Public Properties
        public MVCode MeasurandType { get; set; }

        public string MeasureandLabel
        {
            get { return StringLoader.MVCodeString(MeasurandType); }
        }

        public ObservableCollection<ChartData<double>> Values
        {
            get
            {
                if (values == null)
                {
                    values = new ObservableCollection<ChartData<double>>();
                }
                return values;
            }
        }
        #endregion

        #region Public Methods

        public bool TryAddValue(MeasVal value)
        {
            bool ok = false;
            // A null value returns false without using the dispatcher.
            if (value is null) return ok;
            try
            {
                // Ensure modifications to ObservableCollection are on UI thread
                Application.Current?.Dispatcher?.Invoke(() =>
                {
                    AddValue(value);
                    ok = true;
                });
            }
            catch(Exception ex)
            {
                // Any failure from the dispatcher or the append is rethrown, wrapped with this
                // method's name, rather than reported as false.
                throw new Exception("Error on ProbeLiveChartViewModel.TryAddValue()",ex);
            }
            return ok;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Protected Methods

        protected virtual void Dispose(bool disposing)
        {
            // The flag turns repeated Dispose calls into no-ops; the collection is cleared only
            // when disposing is true.
            if (!disposedValue)
            {
                if (disposing)
                {
                    values?.Clear();
                    values = null;
                }
                disposedValue = true;
            }
        }

        #endregion

        #region Private Methods

        private void AddValue(MeasVal value)
        {
            if (value is null) return;
            // The timestamp is the local time the point is appended, not a time carried by the
            // measured value.
            ChartData<double> chartData = new ChartData<double>(value.Value, DateTime.Now);
            this.Values.Add(chartData);
        }

        #endregion
    }
}
