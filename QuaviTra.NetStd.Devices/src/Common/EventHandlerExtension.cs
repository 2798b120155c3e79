using System.ComponentModel;

namespace QuaviTra.NetStd.Devices.Common
{
    /// <summary>
    /// Raises an event on each subscriber on its own. The 'InvokeRequired' property of a subscriber's
    /// target tells whether the call must be marshalled to that control's thread, where 'Invoke' runs it.
    /// </summary>
    static class EventHandlerExtension
    {
        public static void RaiseEach<T>(this EventHandler<T>? handlers, object sender, T args)
        {
            foreach (EventHandler<T> handler in handlers?.GetInvocationList() ?? [])
            {
                if (handler.Target is ISynchronizeInvoke syncInvoke && syncInvoke.InvokeRequired)
                    syncInvoke.Invoke(handler, new object[] { sender, args });
                else
                    handler(sender, args);
            }
        }

        public static void RaiseEach(this PropertyChangedEventHandler? handlers, object sender, PropertyChangedEventArgs args)
        {
            foreach (PropertyChangedEventHandler handler in handlers?.GetInvocationList() ?? [])
            {
                if (handler.Target is ISynchronizeInvoke syncInvoke && syncInvoke.InvokeRequired)
                    syncInvoke.Invoke(handler, new object[] { sender, args });
                else
                    handler(sender, args);
            }
        }
    }
}
