/*
 * Shows the transmitters connected to a base station device as a list of TransmitterViewModel
 * items, sorted by serial number and kept in step with live data. InitializeViewModel hooks the
 * device's ConnectedDeviceDataChanged event. Each batch that event raises is merged into
 * Transmitters by serial number. Dispose unhooks the event again. Syncing is switched off and
 * SyncConfigurationAsync does nothing, so the page only reflects what the device reports.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.BaseStation.Probes;
using QuaviTra.NetStd.Devices.Ethernet;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;
using WPFLocalizeExtension.Engine;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
public class BaseStationDeviceTransmittersViewModel : DeviceDetailViewModelBase
{

  #region Private Fields

  private ObservableCollection<TransmitterViewModel> transmitters = [];

  #endregion


  #region Public Constructors

  public BaseStationDeviceTransmittersViewModel(IComDeviceManager deviceManager) : base(deviceManager) { }

  #endregion


  #region Public Properties

  public override bool IsSyncAllowed => false;
  public ObservableCollection<TransmitterViewModel> Transmitters
  {
    get => transmitters;
    private set => SetProperty(ref transmitters, value);
  }

  #endregion


  #region Public Methods
  public override IEnumerable<HelpTextLine> HelpTextLines =>

    [

       new HelpTextLine {

        TextResourceKey = "DeviceMenu_EthernetDevice_Transmitters_Description",

        IsAvailableFunc = () => true

       }

    ];
  protected override string LabelKey => "DeviceMenu_BaseStationTransmitters";

  protected override DeviceFeature[] RequiredDeviceFeatures => [DeviceFeature.BaseStationTransmitters];

  /// <summary>
  /// Device must already be set here; the base InitializeAsync assigns it before calling this
  /// method.
  /// </summary>
  public override void InitializeViewModel()
  {
    Device!.BaseStationConnectedDevices.ConnectedDeviceDataChanged += TransmitterPropertyChanged;


    ClearChanges();
  }
  public override async Task SyncConfigurationAsync(ILogger logger)
  {
    await Task.CompletedTask;
  }

  protected override void Dispose(bool disposing)
  {
    if (Device != null)
      Device.BaseStationConnectedDevices.ConnectedDeviceDataChanged -= TransmitterPropertyChanged;

    base.Dispose(disposing);
  }
  #endregion


  #region Protected Methods

  protected void TransmitterPropertyChanged(object? sender, IEnumerable<ConnectedTransmitter> data)
  {
    UpdateTransmitters(data);
  }
  #endregion


  #region Private Methods



  /// <summary>
  /// An existing item whose serial number matches, ignoring case, is updated in place on the
  /// calling thread. An unmatched entry gets a new view model that is added only on the UI
  /// dispatcher. Example: incoming "A1" and "b2" with Transmitters holding "a1" updates "a1", then
  /// gives [a1, b2] after the sorted rebuild.
  /// </summary>
  private void UpdateTransmitters(IEnumerable<ConnectedTransmitter> transmitters)
  {
    var viewModelToAdd = new ObservableCollection<TransmitterViewModel>();

    foreach (var transmitter in transmitters)
    {
      var vm = Transmitters
          .Where(t => t.SerialNumber.Equals(transmitter.SerialNumber, StringComparison.OrdinalIgnoreCase))
          .FirstOrDefault();

      if (vm != null)
      {
        vm.UpdateData(transmitter);
      }
      else
      {
        vm = new(transmitter.SerialNumber, transmitter);
        viewModelToAdd.Add(vm);
      }
    }

    if (viewModelToAdd.Count > 0)
    {
      // If no WPF Application is running, the null-conditional calls skip adding the new items.
      System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
      {
        var newVms = viewModelToAdd.Where(v => Transmitters?.Contains(v) == false).ToList();
        Transmitters?.AddRange(newVms);

        // The collection is replaced rather than sorted in place, so the view rebinds to a new
        // instance ordered by serial number.
        Transmitters = new ObservableCollection<TransmitterViewModel>(Transmitters.OrderBy(i => i.SerialNumber));
        RaisePropertyChanged(nameof(Transmitters));
      });
    }
  }

  #endregion
}
