/*
 * Shows live measurements and draws a chart built from the LiveMeasurementViewModel in the data
 * context. When the context changes, the view moves its PropertyChanged handler from the old
 * measurements to the new ones. A ShowChart or SelectedMeasurand change rebuilds the whole chart,
 * while a SelectedPrecision change only reformats the axis labels. Measurements that share a
 * measurand-and-unit text share one vertical axis, and each series takes a colour from five
 * application brushes by its index. The chart's visibility sets the grid row heights, and Loaded
 * and Unloaded attach and detach the view's own handlers.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Live;

using Telerik.Windows.Controls.ChartView;
namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device
{
    /// <summary>
    /// Interaction logic for LiveMeasurementView.xaml
    /// </summary>
    public partial class LiveMeasurementView : UserControl
    {
        /// <summary>
        /// These brushes are cycled by measurement index; an entry is null when its resource is not
        /// a SolidColorBrush, because of the `as` casts.
        /// </summary>
        private readonly SolidColorBrush[] chartColors;
        public LiveMeasurementView()
        {
            InitializeComponent();
            // The chart stays hidden until CreateChart finds at least one measurement with
            // ShowChart set.
            chart.Visibility = Visibility.Hidden;
            DataContextChanged += LiveMeasurementView_DataContextChanged;
            chartColors = new SolidColorBrush[] {
                Application.Current.Resources["ChartColorBrush1"] as SolidColorBrush,
                Application.Current.Resources["ChartColorBrush2"] as SolidColorBrush,
                Application.Current.Resources["ChartColorBrush3"] as SolidColorBrush,
                Application.Current.Resources["ChartColorBrush4"] as SolidColorBrush,
                Application.Current.Resources["ChartColorBrush5"] as SolidColorBrush
            };
            chart.IsVisibleChanged += Chart_IsVisibleChanged;
            Unloaded += OnUnloaded;
            Loaded += OnLoaded;
        }

        /// <summary>
        /// When the chart is shown, the measurements row is fixed at 365 pixels and the chart row
        /// takes the rest; when it is hidden, the measurements row takes all the space and the
        /// chart row gets zero.
        /// </summary>
        private void Chart_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool isVisible)
            {
                if (isVisible)
                {
                    measurementsRowDe.Height = new GridLength(365, GridUnitType.Pixel);
                    chartRowDe.Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    measurementsRowDe.Height = new GridLength(1, GridUnitType.Star);
                    chartRowDe.Height = new GridLength(0, GridUnitType.Star);
                }
            }
        }

        /// <summary>
        /// Loaded stays attached here, so a later Loaded can restore the three handlers removed
        /// below.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DataContextChanged -= LiveMeasurementView_DataContextChanged;
            chart.IsVisibleChanged -= Chart_IsVisibleChanged;
            Unloaded -= OnUnloaded;
        }

        /// <summary>
        /// Attaches the view's own handlers again when the page re-enters the tree.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Each handler is removed before it is added, so repeated Loaded events never stack
            // duplicates; removing a handler that is not attached does nothing.
            DataContextChanged -= LiveMeasurementView_DataContextChanged;
            DataContextChanged += LiveMeasurementView_DataContextChanged;
            chart.IsVisibleChanged -= Chart_IsVisibleChanged;
            chart.IsVisibleChanged += Chart_IsVisibleChanged;
            Unloaded -= OnUnloaded;
            Unloaded += OnUnloaded;
        }
        
        private void LiveMeasurementView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //alten Datensatz löschen
            if (e.OldValue is LiveMeasurementViewModel oldLmvm && oldLmvm.Measurements != null)
            {
                // Handlers come off whenever the context changes, also when one view model
                // replaces another.
                foreach (var item in oldLmvm.Measurements)
                {
                    item.PropertyChanged -= MeasurementPropertyChanged;
                }
            }
            //neuen Datensatz
            if (e.NewValue is LiveMeasurementViewModel lmvm)
            {
                // The chart is built here only when something is charted; otherwise it keeps its
                // current state, which is hidden on first use.
                if (lmvm.Measurements != null && lmvm.Measurements.Any(m => m.ShowChart))
                {
                    CreateChart();
                }
                if (lmvm.Measurements != null)
                {
                    foreach (var item in lmvm.Measurements)
                    {
                        item.PropertyChanged += MeasurementPropertyChanged;
                    }
                }
            }
        }

        private void MeasurementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LiveMeasurementValueViewModel.ShowChart) || e.PropertyName == nameof(LiveMeasurementValueViewModel.SelectedMeasurand))
            {
                CreateChart();
            }
			else if (e.PropertyName == nameof(LiveMeasurementValueViewModel.SelectedPrecision))
			{
				UpdatePrecisions();
			}
        }
		private void UpdatePrecisions()
		{
			if (DataContext is LiveMeasurementViewModel lmvm)
			{
                foreach (var series in chart.Series)
                {
                    var axis = series.VerticalAxis as LinearAxis;
                    // The first measurement in the list with the axis's measurand text decides the
                    // format, whether or not it is charted. For example, precision 2 gives "F2",
                    // so 12.3456 shows as 12.35.
                    var viewmodel = lmvm.Measurements.First(x => axis!.Title!.Equals(x.SelectedMeasurand!.MeasurandAndUnitText));
                    axis.LabelFormat = $"F{viewmodel.SelectedPrecision}";
                }
			}
		}
        private void CreateChart()
        {
            if (DataContext is LiveMeasurementViewModel lmvm)
            {
                // Old series are cleared first, so that stale lines disappear even when nothing is
                // left to chart.
                chart.Series.Clear();
                if (lmvm.Measurements == null || !lmvm.Measurements.Any(m => m.ShowChart))
                {
                    chart.Visibility = Visibility.Hidden;
                    return;
                }
                List<LinearAxis> axes = new List<LinearAxis>();

                // Distinct makes charted measurements with the same measurand-and-unit text share
                // one axis. For example, two readings in the same unit get a single axis.
                foreach (var measurandname in lmvm.Measurements.Where(m => m.ShowChart).Select(m => m.SelectedMeasurand!.MeasurandAndUnitText).Distinct())
                {
                    LinearAxis va = new LinearAxis
                    {
                        Title = measurandname,
                        Margin=new Thickness(0,0,20,0),
                        SmartLabelsMode = Telerik.Charting.AxisSmartLabelsMode.SmartStep,
                        LabelFormat = "F0"
                    };
                    axes.Add(va);
                }

                // The loop runs over all measurements, not just the charted ones, so a colour is
                // tied to list position. For example, i = 5 takes brush 0, since 5 % 5 = 0.
                for (int i = 0; i < lmvm.Measurements.Count; i++)
                {
                    var measurement = lmvm.Measurements[i];
                    SolidColorBrush brush = chartColors[i % chartColors.Length];
                    if (measurement.ShowChart)
                    {

                        LineSeries lineSeries = new LineSeries();
                        LinearAxis va = axes.First(a => a.Title!.Equals(lmvm.Measurements[i].SelectedMeasurand!.MeasurandAndUnitText));
                        Style style = new Style(typeof(TextBlock));
                        style.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = brush });
                        // On a shared axis each series overwrites the label style, so the label
                        // colour is that of the last charted series on that axis.
                        va.LabelStyle = style;
                        // Items in ChartSeries are plotted with TimeStamp on the category axis and
                        // Value on the vertical axis.
                        lineSeries.CategoryBinding = new PropertyNameDataPointBinding() { PropertyName = nameof(ChartData<double>.TimeStamp) };
                        lineSeries.ValueBinding = new PropertyNameDataPointBinding() { PropertyName = nameof(ChartData<double>.Value) };
                        lineSeries.VerticalAxis = va;
                        lineSeries.ItemsSource = measurement.ChartSeries;
                        lineSeries.Stroke = brush;
                        chart.Series.Add(lineSeries);
                    }
                }
                // New axes start at "F0", and precision can only be applied once the series exist,
                // because UpdatePrecisions walks chart.Series.
                UpdatePrecisions();
                // Making the chart visible raises IsVisibleChanged, which resizes the grid rows.
                chart.Visibility = Visibility.Visible;
            }
        }
    }
}
