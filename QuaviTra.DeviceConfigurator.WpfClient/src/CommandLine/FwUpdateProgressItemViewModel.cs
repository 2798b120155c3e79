/*
 * Holds one port's row in the firmware update progress window. The update task writes the display
 * fields as it goes, and the user's Run or Cancel buttons set flags that the task polls.
 */
using softaware.ViewPort.Commands;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.CommandLine;

class FwUpdateProgressItemViewModel : NotifyPropertyChanged
{
  /// <summary>
  /// These are plain properties with no change notification, read by FwUpdateCmd's polling loop.
  /// </summary>
  public bool Cancel { get; set; }
  public bool Run { get; set; }
  private string device;
  private string fwCurrent;
  private string fwNew;
  private string hwCode;
  private string port;
  private int progress;
  private string status;

  public string Device
  {
    get => device;
    set => SetProperty(ref device, value);
  }

  public string FwCurrent
  {
    get => fwCurrent;
    set => SetProperty(ref fwCurrent, value);
  }

  public string FwNew
  {
    get => fwNew;
    set => SetProperty(ref fwNew, value);
  }

  public string HwCode
  {
    get => hwCode;
    set => SetProperty(ref hwCode, value);
  }

  public string Port
  {
    get => port;
    set => SetProperty(ref port, value);
  }

  public int Progress
  {
    get => progress;
    set => SetProperty(ref progress, value);
  }

  public string Status
  {
    get => status;
    set => SetProperty(ref status, value);
  }

  public Command CancelCommand { get; }
  public Command RunCommand { get; }

  /// <summary>
  /// The two commands share one can-execute rule, so each is enabled only until either is pressed.
  /// Each one raises both so the buttons disable together.
  /// </summary>
  public FwUpdateProgressItemViewModel()
  {
    CancelCommand = new Command(() =>
    {
      Cancel = true;
      RunCommand.RaiseCanExecuteChanged();
      CancelCommand.RaiseCanExecuteChanged();
    }, () => !Cancel && !Run);

    RunCommand = new Command(() =>
    {
      Run = true;
      RunCommand.RaiseCanExecuteChanged();
      CancelCommand.RaiseCanExecuteChanged();
    }, () => !Cancel && !Run);
  }
}
