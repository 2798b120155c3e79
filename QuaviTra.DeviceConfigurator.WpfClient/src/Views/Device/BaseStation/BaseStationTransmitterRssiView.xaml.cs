/*
 * Code-behind that draws one line per transmitter RSSI series into a single chart with a shared
 * Rssi axis and a matching legend. The chart is rebuilt from scratch each time the data context
 * becomes a BaseStationDeviceProbesViewModel; any other data context leaves the last chart as it
 * was. The data-context handler is attached while the view is loaded and detached on unload. The
 * Loaded handler stays attached for the view's lifetime so it can restore the others.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Live;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.BaseStation.Transmitters;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.Legend;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device.BaseStation;

public partial class BaseStationTransmitterRssiView
{
    private readonly SolidColorBrush[] chartColors;

    public BaseStationTransmitterRssiView()
    {
        // Series colours come from these five application resource brushes, read once per view
        // instance.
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
        // Removing before adding keeps a single subscription, because the constructor already
        // attached both handlers before the first Loaded event.
        DataContextChanged -= OnDataContextChanged;
        DataContextChanged += OnDataContextChanged;
        Unloaded -= OnUnload;
        Unloaded += OnUnload;
    }

    private void OnUnload(object sender, RoutedEventArgs e)
    {
        DataContextChanged -= OnDataContextChanged;
        // Both handlers are detached on unload and attached again when the view is loaded.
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
        // Old series and legend entries are discarded first, so a rebuild never shows lines from a
        // previous view model.
        chart.Series.Clear();
        legend.Items = new LegendItemCollection();
        if (vm == null)
        {
            return;
        }

        var linearAxes = new System.Collections.Generic.List<LinearAxis>();
        var rssiMainAxis = new LinearAxis()
                           {
                               Title = "Rssi",
                               Margin = new Thickness(0, 10, 0, 0),
                           };
        linearAxes.Add(rssiMainAxis);

        for (int i = 0; i < vm.TransmittersRssiValues.Count; i++)
        {
            TransmitterRssiChartViewModel tempTxBVm = vm.TransmittersRssiValues[i];

            // Colours cycle through the palette: the sixth transmitter (i = 5) reuses the first
            // brush.
            SolidColorBrush chartColor = chartColors[i % chartColors.Length];

            var lineSeries = new LineSeries();
            var textBlockStyle = new Style(typeof(TextBlock));
            textBlockStyle.Setters.Add(new Setter()
                                       {
                                           Property = TextBlock.ForegroundProperty,
                                           Value = chartColor
                                       });
            // The axis labels end up in the colour of the last transmitter drawn, since each pass
            // overwrites this style.
            rssiMainAxis.LabelStyle = textBlockStyle;
            // Each point is placed by its TimeStamp on the category axis and its Value on the
            // value axis, read from the transmitter's LiveData items.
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

            var legendItem = new LegendItem
                             {
                                 Title = tempTxBVm.Name,
                                 MarkerFill = new SolidColorBrush(chartColor.Color),
                             };
            legend.Items.Add(legendItem);
        }
    }
}
