using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using QuaviTra.NetStd.Devices.Omniport.Features;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

public partial class OmniportDataCollectingView : UserControl {
    /// <summary>
    /// Columns are built in code because the number of measurand columns is only known once data
    /// arrives.
    /// </summary>
    public OmniportDataCollectingView() {
        InitializeComponent();

        DataContextChanged += OnDataContextChanged;
        Unloaded += OnUnloaded;
        Loaded += OnLoaded;
    }

    /// <summary>
    /// Subscribes the control's own handlers again after the view has been unloaded.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e) {
        DataContextChanged -= OnDataContextChanged;
        DataContextChanged += OnDataContextChanged;
        Unloaded -= OnUnloaded;
        Unloaded += OnUnloaded;
    }

    /// <summary>
    /// Unsubscribes the control's own handlers; a view model that is still attached keeps its
    /// PropertyChanged handler.
    /// </summary>
    private void OnUnloaded(object sender, RoutedEventArgs e) {
        DataContextChanged -= OnDataContextChanged;
        Unloaded -= OnUnloaded;
    }

    /// <summary>
    /// collect data is not available. hide details.
    /// </summary>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {

        //remove old event handler in case if there was one.
        if (e.OldValue is QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.OmniportDataCollectingViewModel oldVM) {
            // Detaching from the old view model stops it rebuilding this grid after the
            // DataContext has moved on.
            oldVM.PropertyChanged -= OnViewModelPropertyChanged;
        }

        //subscribe for updates
        if (e.NewValue is QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.OmniportDataCollectingViewModel newVM) {

            newVM.PropertyChanged += OnViewModelPropertyChanged;

            //direct update - viewmodel already provided with data
            if (newVM.CollectedData is not null) {
                // A view model that already holds data raises no change event, so the table is
                // built right away.
                CreateChart();
            }
        }
    }

    /// <summary>
    /// collect data has been changed. show details.
    /// </summary>
    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
        // Only a change of CollectedData rebuilds the table; other properties leave it untouched.
        if (e.PropertyName == nameof(QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.OmniportDataCollectingViewModel.CollectedData)) {
            CreateChart();
        }
    }

    /// <summary>
    /// Clears and re-adds every column each time, so repeated calls never duplicate columns.
    /// Without data the grid keeps no columns, and ItemsSource is left unchanged.
    /// </summary>
    private void CreateChart() {
        //empty grid
        CollectedDataGrid.Columns.Clear();

        //is data available?
        if (DataContext is QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.OmniportDataCollectingViewModel vm && vm.CollectedData is not null) {

            //--- table columns ---

            //header.location
            CollectedDataGrid.Columns.Add(new DataGridTextColumn() {
                Header = vm.CollectedData.Header["Location"],

                Binding = new Binding(nameof(DataCollectingFileDataItemDto.Location))
            });

            //header.timestamp
            CollectedDataGrid.Columns.Add(new DataGridTextColumn() {
                Header = vm.CollectedData.Header["Timestamp"],

                Binding = new Binding(nameof(DataCollectingFileDataItemDto.Timestamp))
            });

            //header.sensor
            CollectedDataGrid.Columns.Add(new DataGridTextColumn() {
                Header = vm.CollectedData.Header["Sensor"],

                Binding = new Binding(nameof(DataCollectingFileDataItemDto.Sensor))
            });

            //0026330D:DATA COLLECTING
            //Measurands;Location;Timestamp;Sensor;Temperature in °C;Dewpoint in °C;Relative humidity in % RH
            //x/7D6CF86C/Env1/8;x;2026-03-26T13:27:33.000Z;x;x;x;x;x
            //x/7D6CF86C/Env1/8;x;2026-03-26T13:27:34.000Z;x;x;x;x;x
            //measurands

            //use first data item as reference for ammount of columns, neglect other items.
            //as we don't expect sudden variations in the amount of measurands during data collecting, this is acceptable.
            if (vm.CollectedData.Items.FirstOrDefault() is DataCollectingFileDataItemDto firstDataItem) {

                //header.name + unit
                foreach (var item in firstDataItem.Measurands.Select((x, i) => new { Index = i, Value = x.NameAndUnit })) {

                    // Header looks up the name-and-unit text, and the binding uses the measurand
                    // index, e.g. "Measurands[1].Value" for the second measurand. Header lookups
                    // assume the dictionary holds every key used, including the three fixed ones.
                    CollectedDataGrid.Columns.Add(new DataGridTextColumn() {
                        Header = vm.CollectedData.Header[item.Value],

                        Binding = new Binding($"{nameof(DataCollectingFileDataItemDto.Measurands)}[{item.Index}].{nameof(DataCollectingMeasurandDto.Value)}"),
                    });
                }
            }

            // Set after the columns so the grid shows rows against the new column layout.
            CollectedDataGrid.ItemsSource = vm.CollectedData.Items;
        }
    }
}
