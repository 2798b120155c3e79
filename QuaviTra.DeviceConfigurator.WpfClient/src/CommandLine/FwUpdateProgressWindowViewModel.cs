/*
 * Window data: one progress row per port, plus the unattended flag.
 */
using System.Collections.ObjectModel;

namespace QuaviTra.DeviceConfigurator.WpfClient.CommandLine;

class FwUpdateProgressWindowViewModel : ViewModels.Util.DisposableViewModelBase
{
  public ObservableCollection<FwUpdateProgressItemViewModel> ProgressItems
  {
    get;
    init;
  }

  public bool Unattended { get; init; }
}
