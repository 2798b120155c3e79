using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;

using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

/// <summary>
/// Viewmodel for <see cref="ICommunicationMode"/> instances.
/// </summary>
public class CommunicationModeViewModel : DirtyHandlingNotifyPropertyChanged
{
    private QuaviTra.NetStd.Devices.Features.CommunicationMode selectedCommunicationMode;

    /// <summary>
    /// Initializes a new instance of <see cref="CommunicationModeViewModel"/>.
    /// </summary>
    /// <param name="communicationMode">The <see cref="ICommunicationMode"/> instance.</param>
    public CommunicationModeViewModel(ICommunicationMode communicationMode)
    {
        this.CommunicationMode = communicationMode;
        // Set through the tracked setter, so it writes the same value back to the feature;
        // existing callers clear changes after initializing.
        this.SelectedCommunicationMode = communicationMode.SelectedMode;
    }

    /// <summary>Gets the <see cref="ICommunicationMode"/> instance.</summary>
    /// 
    public ICommunicationMode CommunicationMode { get; }
    /// <summary>
    /// Gets or sets the selected communicationmode. Uses dirty handling to mark
    /// the viewmodel as changed (different to current communicationmode).
    /// </summary>
    public QuaviTra.NetStd.Devices.Features.CommunicationMode SelectedCommunicationMode
    {
        get => selectedCommunicationMode;

        set
        {
            // Writes to the feature only when the value really changed; the change is recorded for
            // dirty tracking first.
            if (TrackSetProperty(ref selectedCommunicationMode, value))
            {
                CommunicationMode.SelectedMode = selectedCommunicationMode;
            }
        }
    }
}
