// Stand-in for softaware.ViewPort.UserInteraction (package softaware.ViewPort, not served).
using System.IO;

namespace softaware.ViewPort.UserInteraction
{
    public class FileType
    {
        public FileType(string displayName, params string[] extensions)
        {
            this.DisplayName = displayName;
            this.Extensions = extensions.ToList();
        }

        public string DisplayName { get; }

        public List<string> Extensions { get; }

        /// <summary>
        /// "Name|*.ext;*.ext", the filter format of the file dialogs; extensions may be given with or without the dot.
        /// </summary>
        public string ToFilter() => $"{this.DisplayName}|{string.Join(";", this.Extensions.Select(e => "*." + e.TrimStart('.')))}";
    }

    public class UserFile
    {
        public UserFile(string path, Func<Task<Stream>> openStream)
        {
            this.Path = path;
        }

        public string Path { get; }
    }

    public interface IUserInteractionProvider
    {
        Task<UserFile> GetFileToReadAsync(params FileType[] fileTypes);

        Task<UserFile> GetFileToWriteAsync(string suggestedFileName, params FileType[] fileTypes);

        Task<string> GetFolderAsync();
    }
}
