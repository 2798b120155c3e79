// Stand-in for softaware.ViewPort.Wpf.UserInteraction.WpfUserInteractionProvider (package softaware.ViewPort.Wpf, not served).
using System.IO;
using Microsoft.Win32;
using softaware.ViewPort.UserInteraction;

namespace softaware.ViewPort.Wpf.UserInteraction
{
    /// <summary>
    /// Shows the Windows file and folder dialogs; a cancelled dialog gives null.
    /// </summary>
    public class WpfUserInteractionProvider : IUserInteractionProvider
    {
        public virtual Task<UserFile> GetFileToReadAsync(params FileType[] fileTypes)
        {
            var dialog = new OpenFileDialog
            {
                Filter = string.Join("|", fileTypes.Select(f => f.ToFilter())),
            };
            if (dialog.ShowDialog() != true)
            {
                return Task.FromResult<UserFile>(null);
            }

            var fileName = dialog.FileName;
            return Task.FromResult(new UserFile(fileName, () => Task.FromResult<Stream>(File.OpenRead(fileName))));
        }

        public virtual Task<UserFile> GetFileToWriteAsync(string suggestedFileName, params FileType[] fileTypes)
        {
            var dialog = new SaveFileDialog
            {
                AddExtension = true,
                DefaultExt = fileTypes.FirstOrDefault()?.Extensions.FirstOrDefault(),
                FileName = suggestedFileName,
                Filter = string.Join("|", fileTypes.Select(f => f.ToFilter())),
            };
            if (dialog.ShowDialog() != true)
            {
                return Task.FromResult<UserFile>(null);
            }

            var fileName = dialog.FileName;
            return Task.FromResult(new UserFile(fileName, () => Task.FromResult<Stream>(File.Open(fileName, FileMode.Create))));
        }

        public virtual Task<string> GetFolderAsync()
        {
            var dialog = new OpenFolderDialog();
            return Task.FromResult(dialog.ShowDialog() == true ? dialog.FolderName : null);
        }
    }
}
