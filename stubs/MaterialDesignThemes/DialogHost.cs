// Stand-in for MaterialDesignThemes.Wpf.DialogHost and its session and event types (package MaterialDesignThemes, not served).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);

    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    public class DialogOpenedEventArgs : RoutedEventArgs
    {
        public DialogOpenedEventArgs(DialogSession session)
        {
            this.Session = session;
        }

        public DialogSession Session { get; }
    }

    public class DialogClosingEventArgs : RoutedEventArgs
    {
    }

    public class DialogSession
    {
        private readonly DialogHost owner;

        internal DialogSession(DialogHost owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// This stub offers only a parameterless Close, so the dialog's result is null; the
        /// MaterialDesignThemes DialogSession also has Close(parameter), UpdateContent and IsEnded.
        /// </summary>
        public void Close() => this.owner.Close(this, null);
    }

    /// <summary>
    /// Shows its content and, while a dialog is open, the dialog content (rendered through the
    /// implicit data templates) on a shaded layer over it. Hosts are found by their Identifier
    /// while they are loaded.
    /// </summary>
    public class DialogHost : ContentControl
    {
        /// <summary>
        /// Closes the open dialog of the host the command is raised in; the command parameter is the dialog's result.
        /// </summary>
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand(nameof(CloseDialogCommand), typeof(DialogHost));

        public static readonly DependencyProperty IdentifierProperty = DependencyProperty.Register(
            nameof(Identifier), typeof(object), typeof(DialogHost));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(DialogHost));

        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
            nameof(DialogContent), typeof(object), typeof(DialogHost));

        private static readonly List<WeakReference<DialogHost>> LoadedInstances = new List<WeakReference<DialogHost>>();

        private DialogSession session;
        private TaskCompletionSource<object> completion;
        private DialogClosingEventHandler closingHandler;

        static DialogHost()
        {
            var root = new FrameworkElementFactory(typeof(Grid));

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            root.AppendChild(content);

            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)));
            overlay.SetBinding(UIElement.VisibilityProperty, new System.Windows.Data.Binding(nameof(IsOpen))
            {
                RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter(),
            });
            var card = new FrameworkElementFactory(typeof(Border));
            card.SetValue(Border.BackgroundProperty, Brushes.White);
            card.SetValue(Border.PaddingProperty, new Thickness(16));
            card.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            card.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            var dialog = new FrameworkElementFactory(typeof(ContentPresenter));
            dialog.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding(nameof(DialogContent))
            {
                RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent,
            });
            card.AppendChild(dialog);
            overlay.AppendChild(card);
            root.AppendChild(overlay);

            TemplateProperty.OverrideMetadata(typeof(DialogHost), new FrameworkPropertyMetadata(new ControlTemplate(typeof(DialogHost)) { VisualTree = root }));
            CommandManager.RegisterClassCommandBinding(typeof(DialogHost), new CommandBinding(CloseDialogCommand, (sender, e) =>
            {
                var host = (DialogHost)sender;
                host.Close(host.session, e.Parameter);
            }));
        }

        public DialogHost()
        {
            this.Loaded += (_, _) => LoadedInstances.Add(new WeakReference<DialogHost>(this));
            this.Unloaded += (_, _) => LoadedInstances.RemoveAll(r => !r.TryGetTarget(out var host) || host == this);
        }

        public object Identifier
        {
            get => this.GetValue(IdentifierProperty);
            set => this.SetValue(IdentifierProperty, value);
        }

        /// <summary>
        /// The setter is private in this stub, so binding or setting IsOpen neither opens nor
        /// closes a dialog, unlike MaterialDesignThemes, where IsOpen is public and settable; here
        /// only Show and Close change it.
        /// </summary>
        public bool IsOpen
        {
            get => (bool)this.GetValue(IsOpenProperty);
            private set => this.SetValue(IsOpenProperty, value);
        }

        public object DialogContent
        {
            get => this.GetValue(DialogContentProperty);
            private set => this.SetValue(DialogContentProperty, value);
        }

        public static Task<object> Show(object content, object dialogIdentifier)
            => Show(content, dialogIdentifier, null, null);

        public static Task<object> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler)
            => Show(content, dialogIdentifier, openedEventHandler, null);

        public static Task<object> Show(object content, object dialogIdentifier, DialogClosingEventHandler closingEventHandler)
            => Show(content, dialogIdentifier, null, closingEventHandler);

        private static Task<object> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler, DialogClosingEventHandler closingEventHandler)
        {
            var host = GetInstance(dialogIdentifier);
            if (host.IsOpen)
            {
                throw new InvalidOperationException("DialogHost is already open.");
            }

            host.completion = new TaskCompletionSource<object>();
            host.closingHandler = closingEventHandler;
            host.session = new DialogSession(host);
            host.DialogContent = content;
            host.IsOpen = true;
            var task = host.completion.Task;
            openedEventHandler?.Invoke(host, new DialogOpenedEventArgs(host.session));
            return task;
        }

        public static void Close(object dialogIdentifier)
        {
            var host = GetInstance(dialogIdentifier);
            if (!host.IsOpen)
            {
                throw new InvalidOperationException("DialogHost is not open.");
            }

            host.Close(host.session, null);
        }

        public static bool IsDialogOpen(object dialogIdentifier) => GetInstance(dialogIdentifier).IsOpen;

        internal void Close(DialogSession closingSession, object parameter)
        {
            if (closingSession == null || closingSession != this.session)
            {
                return;
            }

            // The closing handler gets empty event args in this stub, so it cannot cancel the
            // close or read the session and result; in MaterialDesignThemes, calling Cancel on
            // DialogClosingEventArgs keeps the dialog open.
            this.closingHandler?.Invoke(this, new DialogClosingEventArgs());
            var closingCompletion = this.completion;
            this.session = null;
            this.completion = null;
            this.closingHandler = null;
            this.IsOpen = false;
            this.DialogContent = null;
            closingCompletion?.TrySetResult(parameter);
        }

        private static DialogHost GetInstance(object dialogIdentifier)
        {
            LoadedInstances.RemoveAll(r => !r.TryGetTarget(out _));
            var hosts = LoadedInstances
                .Select(r => r.TryGetTarget(out var host) ? host : null)
                .Where(h => h != null && (dialogIdentifier == null || Equals(h.Identifier, dialogIdentifier)))
                .Distinct()
                .ToList();
            if (hosts.Count == 0)
            {
                throw new InvalidOperationException("No loaded DialogHost instances.");
            }

            if (hosts.Count > 1)
            {
                throw new InvalidOperationException("Multiple viable DialogHosts. Specify a unique Identifier on each DialogHost.");
            }

            return hosts[0];
        }
    }
}
