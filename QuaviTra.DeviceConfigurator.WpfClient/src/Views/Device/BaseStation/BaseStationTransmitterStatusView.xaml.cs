/*
 * Code-behind that plots each transmitter's status history as a coloured line in one chart, with a
 * legend entry per transmitter named after it. A new data context of type
 * BaseStationDeviceProbesViewModel triggers a full rebuild, while other values leave the chart
 * unchanged. The view attaches its data-context and Unloaded handlers in the constructor and
 * detaches them on unload. It re-attaches them on each Loaded event, so a reloaded view resumes
 * reacting to data context changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Live;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.BaseStation.Transmitters;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.Legend;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device.BaseStation;

public partial class BaseStationTransmitterStatusView
{
    private readonly SolidColorBrush[] chartColors;

    public BaseStationTransmitterStatusView()
    {
        // The five chart brushes are read from application resources once, when the view is
        // created.
        chartColors = new SolidColorBrush[]
        {
            Application.Current.Resources["ChartColorBrush1"] as SolidColorBrush,
            Application.Current.Resources["ChartColorBrush2"] as SolidColorBrush,
            Application.Current.Resources["ChartColorBrush3"] as SolidColorBrush,
            Application.Current.Resources["ChartColorBrush4"] as SolidColorBrush,
            Application.Current.Resources["ChartColorBrush5"] as SolidColorBrush,
        };
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
        Unloaded += OnUnload;
        Loaded += OnLoad;
    }

    private void OnLoad(object sender, RoutedEventArgs e)
    {
        // Detaching first means the handler is never attached twice, which would otherwise happen
        // on the first load after the constructor's subscription.
        DataContextChanged -= OnDataContextChanged;
        DataContextChanged += OnDataContextChanged;
        Unloaded -= OnUnload;
        Unloaded += OnUnload;
    }

    private void OnUnload(object sender, RoutedEventArgs e)
    {
        DataContextChanged -= OnDataContextChanged;
        // Unsubscribing on unload is undone when the view is loaded again.
        Unloaded -= OnUnload;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is BaseStationDeviceProbesViewModel vm)
        {
            CreateChart(vm);
        }
    }
    private void CreateChart(BaseStationDeviceProbesViewModel vm)
    {
        // Clearing happens before the early return, so an empty or missing transmitter list leaves
        // an empty chart and legend rather than stale lines.
        chart.Series.Clear();
        legend.Items = new LegendItemCollection();
        // For a null vm the null-conditional gives null, the comparison is false and the second
        // test returns; a list with zero entries returns through the first test.
        if (vm?.TransmittersStatus.Count <= 0 || vm?.TransmittersStatus == null)
        {
            return;
        }

        for (int i = 0; i < vm.TransmittersStatus.Count; i++)
        {
            TransmitterStatusChartViewModel tempTxBVm = vm.TransmittersStatus[i];

            var tempAxis = new LinearAxis()
                            {
                                Title = tempTxBVm.Name,
                                Margin = new Thickness(0, 10, 0, 0),
                                Foreground = new SolidColorBrush(Colors.Black),
                            };
            // With five brushes, transmitter i uses brush i % 5, so transmitters 0 and 5 share a
            // colour.
            SolidColorBrush chartColor = chartColors[i % chartColors.Length];

            var lineSeries = new LineSeries();
            var textBlockStyle = new System.Windows.Style(typeof(TextBlock));
            textBlockStyle.Setters.Add(new System.Windows.Setter()
                                       {
                                           Property = TextBlock.ForegroundProperty,
                                           Value = chartColor
                                       });
            tempAxis.LabelStyle = textBlockStyle;
            lineSeries.CategoryBinding = new PropertyNameDataPointBinding()
                                         {
                                             PropertyName = nameof(ChartData<long>.TimeStamp)
                                         };
            lineSeries.ValueBinding = new PropertyNameDataPointBinding()
                                      {
                                          PropertyName = nameof(ChartData<long>.Value)
                                      };
            lineSeries.ItemsSource = tempTxBVm.LiveData;
            lineSeries.Stroke = chartColor;
            chart.Series.Add(lineSeries);

            // The legend marker gets its own brush built from the series colour, so it matches the
            // line.
            var legendItem = new LegendItem
                             {
                                 Title = tempTxBVm.Name,
                                 MarkerFill = new SolidColorBrush(chartColor.Color),
                             };
            legend.Items.Add(legendItem);
        }
    }
}
