using QuaviTra.DeviceConfigurator.WpfClient.Internal;

namespace QuaviTra.DeviceConfigurator.WpfClient.Messages;

/// <summary>
/// Tells the application whether closing the main window is allowed.
/// </summary>
public class SetApplicationCloseBehaviorMessage
{
    public SetApplicationCloseBehaviorMessage(ApplicationCloseBehavior closeBehavior)
    {
        CloseBehavior = closeBehavior;
    }

    public ApplicationCloseBehavior CloseBehavior { get; }
}
