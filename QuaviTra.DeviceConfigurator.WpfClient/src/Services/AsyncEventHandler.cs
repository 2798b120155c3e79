/*
 * Event handler delegate that returns a Task, so the raiser can await the handler's work.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.Services;

public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);
