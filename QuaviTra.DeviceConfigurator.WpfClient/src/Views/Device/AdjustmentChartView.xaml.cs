/*
 * Shows a Telerik line chart of the selected measurement of an AdjustmentChartViewModel held in
 * DataContext. When the data context changes, the view unsubscribes from the old view model,
 * builds or collapses the chart for the new one, and subscribes to its PropertyChanged. Any later
 * SelectedMeasurement change calls CreateChart again, which clears all series and adds one new
 * series. Unloading detaches the DataContextChanged and Unloaded handlers, and loading attaches
 * them again.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Live;
using Telerik.Windows.Controls.ChartView;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

/// <summary>
/// Interaction logic for AdjustmentChartView.xaml.
/// </summary>
public partial class AdjustmentChartView : UserControl
{
    /// <summary>
    /// Brushes read from application resources in key order, five in all; `as` leaves null for a
    /// key whose value is not a SolidColorBrush. CreateChart only uses the first one.
    /// </summary>
    private readonly SolidColorBrush[] chartColors;

    public AdjustmentChartView()
    {
        this.InitializeComponent();

        // Hidden keeps the chart's layout space while it has no series; CreateChart makes it
        // visible once a series is added.
        this.chart.Visibility = Visibility.Hidden;

        this.DataContextChanged += this.OffsetAdjustmentView_DataContextChanged;
        this.chartColors = new SolidColorBrush[]
        {
            Application.Current.Resources["ChartColorBrush1"] as SolidColorBrush,
            Application.Current.Resources["ChartColorBrush2"] as SolidColorBrush,
            Application.Current.Resources["ChartColorBrush3"] as SolidColorBrush,
            Application.Current.Resources["ChartColorBrush4"] as SolidColorBrush,
            Application.Current.Resources["ChartColorBrush5"] as SolidColorBrush,
        };

        // Unloading detaches both handlers and loading attaches them again.
        this.Unloaded += this.OnUnloaded;
        this.Loaded += this.OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Removing before adding keeps each handler attached once. The constructor already
        // attached both, so the first load would otherwise subscribe them twice.
        this.DataContextChanged -= this.OffsetAdjustmentView_DataContextChanged;
        this.DataContextChanged += this.OffsetAdjustmentView_DataContextChanged;
        this.Unloaded -= this.OnUnloaded;
        this.Unloaded += this.OnUnloaded;
    }

    /// <summary>
    /// OnUnloaded also removes itself, and OnLoaded attaches it again on the next load.
    /// </summary>
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        this.DataContextChanged -= this.OffsetAdjustmentView_DataContextChanged;
        this.Unloaded -= this.OnUnloaded;
    }

    /// <summary>
    /// Moves the subscription from the old view model to the new one, so the chart rebuilds
    /// whenever the selected measurement changes.
    /// </summary>
    private void OffsetAdjustmentView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Stops the previous view model's changes from rebuilding this chart.
        if (e.OldValue is AdjustmentChartViewModel oldViewModel)
        {
            oldViewModel.PropertyChanged -= this.OffsetAdjustmentViewModelPropertyChanged;
        }

        if (e.NewValue is AdjustmentChartViewModel viewModel)
        {
            // Without a selected measurement, nothing is built and the chart is collapsed rather
            // than hidden.
            if (viewModel.SelectedMeasurement != null)
            {
                this.CreateChart();
            }
            else
            {
                this.chart.Visibility = Visibility.Collapsed;
            }

            viewModel.PropertyChanged += this.OffsetAdjustmentViewModelPropertyChanged;
        }
        else if (e.NewValue == null && e.OldValue is AdjustmentChartViewModel)
        {
            // A context that changes from a view model to null collapses the chart. A change to
            // any other non-view-model value leaves visibility as it was.
            this.chart.Visibility = Visibility.Collapsed;
        }
    }

    private void OffsetAdjustmentViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // This is a literal name match, so renaming the property on the view model would stop all
        // rebuilds.
        if (e.PropertyName == "SelectedMeasurement")
        {
            this.CreateChart();
        }
    }

    private void CreateChart()
    {
        // With any other DataContext, the method does nothing and the existing series stay.
        if (this.DataContext is AdjustmentChartViewModel viewModel)
        {
            // Clear the chart
            this.chart.Series.Clear();

            // If there is no measurement to show, hide the chart
            if (viewModel.SelectedMeasurement is null || !viewModel.SelectedMeasurement.ShowChart)
            {
                // Series were already cleared, so a measurement with ShowChart false leaves an
                // empty, hidden chart.
                this.chart.Visibility = Visibility.Hidden;
                return;
            }

            // Create a vertical axis
            LinearAxis lineVerticalAxis = new()
            {
                Title = viewModel.SelectedMeasurement.SelectedMeasurand.UnitText,
                SmartLabelsMode = Telerik.Charting.AxisSmartLabelsMode.SmartStep,
                LabelFormat = "F1",
            };

            LiveMeasurementValueViewModel seriesInput = viewModel.SelectedMeasurement;
            // A single series always takes the first brush.
            SolidColorBrush brush = this.chartColors.First();

            // Points are read by the property names TimeStamp and Value, so the items in
            // ChartSeries must expose those names. A new vertical axis is created on each rebuild.
            LineSeries lineSeries = new()
            {
                CategoryBinding = new PropertyNameDataPointBinding() { PropertyName = nameof(ChartData<double>.TimeStamp) },
                ValueBinding = new PropertyNameDataPointBinding() { PropertyName = nameof(ChartData<double>.Value) },
                VerticalAxis = lineVerticalAxis,
                ItemsSource = seriesInput.ChartSeries,
                Stroke = brush,
            };

            this.chart.Series.Add(lineSeries);

            this.chart.Visibility = Visibility.Visible;
        }
    }
}
