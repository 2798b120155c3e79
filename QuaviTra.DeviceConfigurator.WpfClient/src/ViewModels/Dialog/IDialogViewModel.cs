/*
 * Minimum contract for a dialog view model: a title string.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog;

public interface IDialogViewModel
{
    public string Title { get; }
}
