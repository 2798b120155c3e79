namespace QuaviTra.DeviceConfigurator.WpfClient.Messages;

/// <summary>
/// Asks for the pending changes of the open device to be written; the receiver completes the
/// task with <c>true</c> when the sender may go on.
/// </summary>
public class SyncDeviceMessage
{
    public SyncDeviceMessage(TaskCompletionSource<bool> completionSource)
    {
        CompletionSource = completionSource;
    }

    public TaskCompletionSource<bool> CompletionSource { get; }
}
