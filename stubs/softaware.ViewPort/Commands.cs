// Stand-in for softaware.ViewPort.Commands (package softaware.ViewPort, not served).
using System.Windows.Input;

namespace softaware.ViewPort.Commands
{
    public class Command : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public Command(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute() => this.canExecute?.Invoke() ?? true;

        public void Execute() => this.execute();

        public void RaiseCanExecuteChanged() => this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        bool ICommand.CanExecute(object parameter) => this.CanExecute();

        void ICommand.Execute(object parameter) => this.Execute();
    }

    public class Command<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public Command(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter) => this.canExecute?.Invoke(parameter) ?? true;

        public void Execute(T parameter) => this.execute(parameter);

        public void RaiseCanExecuteChanged() => this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        bool ICommand.CanExecute(object parameter) => this.CanExecute(parameter is T p ? p : default);

        void ICommand.Execute(object parameter) => this.Execute(parameter is T p ? p : default);
    }

    public class AsyncCommand : ICommand
    {
        private readonly Func<Task> execute;
        private readonly Func<bool> canExecute;

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute() => this.canExecute?.Invoke() ?? true;

        public Task ExecuteAsync() => this.execute();

        public void RaiseCanExecuteChanged() => this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        bool ICommand.CanExecute(object parameter) => this.CanExecute();

        async void ICommand.Execute(object parameter) => await this.ExecuteAsync();
    }

    public class AsyncCommand<T> : ICommand
    {
        private readonly Func<T, Task> execute;
        private readonly Func<T, bool> canExecute;

        public AsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter) => this.canExecute?.Invoke(parameter) ?? true;

        public Task ExecuteAsync(T parameter) => this.execute(parameter);

        public void RaiseCanExecuteChanged() => this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        bool ICommand.CanExecute(object parameter) => this.CanExecute(parameter is T p ? p : default);

        async void ICommand.Execute(object parameter) => await this.ExecuteAsync(parameter is T p ? p : default);
    }
}
