// Stand-in for softaware.ViewPort.Messaging (package softaware.ViewPort, not served).
namespace softaware.ViewPort.Messaging
{
    public interface IReceiver<TMessage>
    {
        void Receive(TMessage message);
    }

    public interface IMessenger
    {
        void Send<TMessage>(TMessage message);

        IDisposable Register<TMessage>(IReceiver<TMessage> receiver);

        IDisposable Register<TMessage>(Action<TMessage> action);

        void Deregister<TMessage>(IReceiver<TMessage> receiver);
    }

    /// <summary>
    /// Delivers a message to everything registered for exactly its type. Receivers are held weakly,
    /// actions strongly.
    /// </summary>
    public class Messenger : IMessenger
    {
        private readonly Dictionary<Type, List<Registration>> registrations = new Dictionary<Type, List<Registration>>();

        public void Send<TMessage>(TMessage message)
        {
            List<Registration> targets;
            lock (this.registrations)
            {
                if (!this.registrations.TryGetValue(typeof(TMessage), out var list))
                {
                    return;
                }

                list.RemoveAll(r => r.Target == null);
                targets = list.ToList();
            }

            foreach (var registration in targets)
            {
                switch (registration.Target)
                {
                    case IReceiver<TMessage> receiver:
                        receiver.Receive(message);
                        break;
                    case Action<TMessage> action:
                        action(message);
                        break;
                }
            }
        }

        public IDisposable Register<TMessage>(IReceiver<TMessage> receiver)
        {
            return this.Add(typeof(TMessage), new Registration(new WeakReference(receiver ?? throw new ArgumentNullException(nameof(receiver)))));
        }

        public IDisposable Register<TMessage>(Action<TMessage> action)
        {
            return this.Add(typeof(TMessage), new Registration(action ?? throw new ArgumentNullException(nameof(action))));
        }

        public void Deregister<TMessage>(IReceiver<TMessage> receiver)
        {
            lock (this.registrations)
            {
                if (this.registrations.TryGetValue(typeof(TMessage), out var list))
                {
                    list.RemoveAll(r => r.Target == null || ReferenceEquals(r.Target, receiver));
                }
            }
        }

        private IDisposable Add(Type messageType, Registration registration)
        {
            lock (this.registrations)
            {
                if (!this.registrations.TryGetValue(messageType, out var list))
                {
                    list = new List<Registration>();
                    this.registrations.Add(messageType, list);
                }

                list.Add(registration);
            }

            return new Unregister(() =>
            {
                lock (this.registrations)
                {
                    this.registrations[messageType].Remove(registration);
                }
            });
        }

        private sealed class Registration
        {
            private readonly WeakReference weakTarget;
            private readonly object strongTarget;

            public Registration(WeakReference weakTarget) => this.weakTarget = weakTarget;

            public Registration(object strongTarget) => this.strongTarget = strongTarget;

            public object Target => this.strongTarget ?? this.weakTarget.Target;
        }

        private sealed class Unregister : IDisposable
        {
            private Action action;

            public Unregister(Action action) => this.action = action;

            public void Dispose()
            {
                this.action?.Invoke();
                this.action = null;
            }
        }
    }
}
