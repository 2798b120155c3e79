/*
 * Holds the PIN typed into a dialog, raising a change notice on each edit, with an OK command that
 * only closes the dialog so the caller then reads DevicePin.
 */
using System;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using softaware.ViewPort.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog
{
  internal class DevicePinDialogViewModel : LocalizationViewModelBase, IDialogViewModel
  {
    private string devicePin;

    public DevicePinDialogViewModel(Action closeDialog)
    {
      this.OkCommand = new Command(() => closeDialog());
    }

    public string DevicePin
    {
      get => this.devicePin;
      set => SetProperty(ref this.devicePin, value);
    }

    public Command OkCommand { get; set; }

    public string Title => string.Empty;
  }
}
