/*
 * Shows two kinds of WPF dialog: a save-file dialog whose chosen path is returned as a UserFile,
 * and a modal help window. GetFileToWriteAsync queues the dialog on a scheduler taken from the
 * caller's synchronization context, so it has to be called from a thread that has one, normally
 * the UI thread. The file is opened only later, by the UserFile's stream delegate.
 */
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.DeviceConfigurator.WpfClient.Windows;
using Microsoft.Win32;
using softaware.ViewPort.UserInteraction;
using softaware.ViewPort.Wpf.UserInteraction;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;

public class UserInteractionProvider : WpfUserInteractionProvider, IUserInteractionProvider, softaware.ViewPort.UserInteraction.IUserInteractionProvider
{
    public Task<UserFile?> GetFileToWriteAsync(string suggestedFileName, string? selectedPath, params FileType[] fileTypes)
    {
        TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();

        return Task.Factory.StartNew(() =>
        {
            var saveFileDialog = new SaveFileDialog
            {
                AddExtension = true,
                DefaultExt = fileTypes.First().Extensions.First(),
                FileName = suggestedFileName,
                Filter = string.Join("|", fileTypes.Select(f => f.ToFilter())),
            };
            if (selectedPath != null)
            {
                saveFileDialog.InitialDirectory = selectedPath;
            }
            var result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                var fileName = saveFileDialog.FileName;
                // The file is not touched until the delegate runs; FileMode.Create then creates it
                // or truncates an existing one to zero length.
                return new UserFile(fileName, () => Task.FromResult<Stream?>(File.Open(fileName, FileMode.Create)));
            }
            else
            {
                // ShowDialog returns false or null when the user cancels or closes the dialog, and
                // the caller gets null.
                return null;
            }
        }, CancellationToken.None, TaskCreationOptions.None, scheduler);
    }

    public bool IsTrackingDisabledByDevice { get; set; }
    public void ShowHelpWindow(IHelpText helpText)
    {
        var helpWindow = new HelpWindow
        {
            DataContext = helpText?.HelpTextViewModel,
            Owner = Application.Current.MainWindow
        };
        helpWindow.ShowDialog();
    }
}
