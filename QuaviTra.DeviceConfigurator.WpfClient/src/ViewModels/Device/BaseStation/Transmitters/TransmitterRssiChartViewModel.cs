/*
 * Keeps a growing series of a transmitter's RSSI percentage for a live chart. The constructor
 * seeds the series with the current RssiPct. Each UpdateData call appends the new model's RssiPct
 * on the UI dispatcher and raises LiveData so bindings refresh.
 */
using System.Collections.ObjectModel;
using System.Windows;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Base;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Live;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.BaseStation.Transmitters;

public class TransmitterRssiChartViewModel : TransmitterViewModel
{
    /// <summary>
    /// Replaced by Init before it is ever read.
    /// </summary>
    private ObservableCollection<ChartData<long>> liveData = new ObservableCollection<ChartData<long>>();

    public TransmitterRssiChartViewModel(string serialNumber, BaseStationTransmitter model)
        : base(serialNumber, model) =>
        Init();

    public ObservableCollection<ChartData<long>> LiveData
    {
        get => liveData;
        private set => SetProperty(ref liveData, value);
    }

    public override void UpdateData(BaseStationTransmitter model)
    {
        base.UpdateData(model);
        // The collection is bound to WPF, so it is changed on the dispatcher thread; Invoke waits
        // until the point is added.
        Application.Current.Dispatcher.Invoke(() =>
        {
            liveData.Add(new ChartData<long>(model.RssiPct));
            RaisePropertyChanged(nameof(LiveData));
        });
    }

    private void Init()
    {
        // The field is set directly, bypassing SetProperty, so the notification is raised by hand.
        liveData = new ObservableCollection<ChartData<long>> { new ChartData<long>(RssiPct) };
        RaisePropertyChanged(nameof(LiveData));
    }
}
