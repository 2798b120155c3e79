/*
 * Draws live probe data as a Telerik line chart, one series per LiveData entry of a ProbeViewModel
 * data context. When the data context changes to a view model whose LiveData is set, CreateChart
 * rebuilds the series and vertical axes from scratch, and the replaced view model is disposed.
 * Unloading disposes the current view model and detaches both handlers, and Loaded attaches them
 * again. Series colors come from five application resource brushes looked up once at construction.
 */
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.ChartView;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device.BaseStation
{
    /// <summary>
    /// Interaction logic for BaseStationProbeChartView.xaml.
    /// </summary>
    public partial class BaseStationProbeChartView : UserControl
    {
        #region Fields
        /// <summary>
        /// Theme brushes indexed by series position; the same brush colors both a series line and
        /// its axis labels.
        /// </summary>
        private readonly SolidColorBrush[] chartColors;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseStationProbeChartView"/> class.
        /// </summary>
        public BaseStationProbeChartView()
        {
            // resolve theme-dependent colors.
            this.chartColors = new SolidColorBrush[]
            {
                Application.Current.Resources["ChartColorBrush1"] as SolidColorBrush,
                Application.Current.Resources["ChartColorBrush2"] as SolidColorBrush,
                Application.Current.Resources["ChartColorBrush3"] as SolidColorBrush,
                Application.Current.Resources["ChartColorBrush4"] as SolidColorBrush,
                Application.Current.Resources["ChartColorBrush5"] as SolidColorBrush
            };

            InitializeComponent();
            this.DataContextChanged += this.OnDataContextChanged;
            this.Unloaded += this.OnUnloaded;
            this.Loaded += this.OnLoaded;
        }
        #endregion

        #region Event handling
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Attaches again what OnUnloaded detached.
            this.DataContextChanged -= this.OnDataContextChanged;
            // Removing before adding keeps a single subscription when Loaded fires while the
            // handlers are still attached, as on the first load after the constructor subscribed
            // them.
            this.DataContextChanged += this.OnDataContextChanged;
            this.Unloaded -= this.OnUnloaded;
            this.Unloaded += this.OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaches both handlers so the view keeps no subscriptions after unload and this
            // handler runs only once per load.
            this.DataContextChanged -= this.OnDataContextChanged;
            this.Unloaded -= this.OnUnloaded;

            // The view model still set as DataContext is disposed on unload, as
            // OnDataContextChanged does for a replaced one.
            if (this.DataContext is ProbeViewModel oldViewModel)
            {
                oldViewModel?.Dispose();
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ProbeViewModel newViewModel)
            {
                // has a live data chart been set?
                if (newViewModel.LiveData != null)
                {
                    // CreateChart reads this.DataContext, which already holds the new value when
                    // this event is raised.
                    this.CreateChart();
                }
            }

            if (e.OldValue is ProbeViewModel oldViewModel)
            {
                // The view model being replaced is disposed even when the new context is not a
                // ProbeViewModel or has no LiveData.
                oldViewModel?.Dispose();
            }
        }

        /// <summary>
        /// creates the things we need for the chart and applies them.
        /// </summary>
        private void CreateChart()
        {
            var viewModel = this.DataContext as ProbeViewModel;

            if (viewModel != null)
            {
                // remove old stuff.
                this.chart.Series.Clear();

                // create axes.
                if (viewModel.LiveData == null)
                {
                    // Returning after Clear leaves an empty chart instead of series from a
                    // previous view model.
                    return;
                }

                List<LinearAxis> axes = new List<LinearAxis>();
                // One vertical axis per distinct measurand type, titled with its MVCodeString
                // text; entries sharing a type share an axis.
                var measurandTypes = viewModel.LiveData.Select(l => l.MeasurandType).Distinct();

                for (var i = 0; i < measurandTypes.Count(); i++)
                {
                    // axis
                    var axis = new LinearAxis();
                    axis.Title = Measurement.StringLoader.MVCodeString(measurandTypes.ElementAt(i));
                    axis.Margin = new Thickness(0, 0, 10, 0);
                    axes.Add(axis);
                }

                // create each line chart series
                for (var i = 0; i < viewModel.LiveData.Count; i++)
                {
                    // Each entry's MeasureandLabel must equal one of the axis titles, otherwise
                    // First throws InvalidOperationException.
                    var vm = viewModel.LiveData[i];
                    // create series
                    var series = new LineSeries();
                    // find axis for this series
                    var axis = axes.Where(a => a.Title.Equals(vm.MeasureandLabel)).First();
                    // Colors cycle through the five brushes: with seven entries, indexes 5 and 6
                    // reuse ChartColorBrush1 and ChartColorBrush2.
                    var color = this.chartColors[i % this.chartColors.Length];

                    // need style for that axis label
                    var style = new Style(typeof(TextBlock));
                    style.Setters.Add(new Setter()
                    {
                        Property = TextBlock.ForegroundProperty, Value = color
                    });
                    // The style is set per series, so when several series share one axis its
                    // labels take the color of the last of them.
                    axis.LabelStyle = style;

                    // configure some series properties
                    series.CategoryBinding = new PropertyNameDataPointBinding()
                    {
                        PropertyName = "TimeStamp"
                    };
                    // Each item in the entry's Values must expose TimeStamp and Value properties,
                    // read by name for each point's category and value.
                    series.ValueBinding = new PropertyNameDataPointBinding()
                    {
                        PropertyName = "Value"
                    };
                    series.VerticalAxis = axis;
                    series.ItemsSource = vm.Values;
                    series.Stroke = color;

                    // add to chart
                    this.chart.Series.Add(series);
                }
            }
        }
        #endregion
    }
}
