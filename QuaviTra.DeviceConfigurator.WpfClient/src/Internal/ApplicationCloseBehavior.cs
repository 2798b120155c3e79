/*
 * Two choices for how closing the application is treated: Default or Block.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.Internal;

public enum ApplicationCloseBehavior
{
    Default,
    Block
}
