/*
 * Base for dialog view models that finish by raising CloseDialog with a result of type T for their
 * owner.
 */
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog
{
  public abstract class
    DialogBaseViewModel<T> : LocalizationViewModelBase
  {
    public delegate void CloseDialogEventHandler(T result);

    public abstract event CloseDialogEventHandler CloseDialog;
  }
}
