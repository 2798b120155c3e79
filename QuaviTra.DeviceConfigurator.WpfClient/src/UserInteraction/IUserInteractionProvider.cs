/*
 * Extends the softaware.ViewPort user interaction provider with three things: a help window shown
 * for any IHelpText, a settable flag named IsTrackingDisabledByDevice, and an async save-file
 * prompt.
 */
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using softaware.ViewPort.UserInteraction;

namespace QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;

public interface IUserInteractionProvider : softaware.ViewPort.UserInteraction.IUserInteractionProvider
{
    #region Methods

    public void ShowHelpWindow(IHelpText helpText);

    public bool IsTrackingDisabledByDevice { get; set; }
    
    /// <summary>
    /// The file types are a params array, so callers may pass none, and the result may be null.
    /// </summary>
    public Task<UserFile?> GetFileToWriteAsync(string suggestedFileName,
        string? selectedPath,
        params FileType[] fileTypes);

    #endregion Methods
}
