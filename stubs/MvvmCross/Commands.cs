// Stand-in for MvvmCross 5's commands (MvxCommand, MvxAsyncCommand and their typed forms): only the members this app calls.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Core.ViewModels
{
    public class MvxCommand : ICommand
    {
        readonly Action _execute;

        public MvxCommand(Action execute) { _execute = execute; }

        public void Execute() => _execute();

        void ICommand.Execute(object parameter) => _execute();
        bool ICommand.CanExecute(object parameter) => true;
        event EventHandler ICommand.CanExecuteChanged { add { } remove { } }
    }

    public class MvxCommand<T> : ICommand
    {
        readonly Action<T> _execute;

        public MvxCommand(Action<T> execute) { _execute = execute; }

        public void Execute(object parameter) => _execute(parameter == null ? default(T) : (T)parameter);

        bool ICommand.CanExecute(object parameter) => true;
        event EventHandler ICommand.CanExecuteChanged { add { } remove { } }
    }

    // Like MvvmCross, an async command does not run twice at once: CanExecute is false while it runs.
    public class MvxAsyncCommand : MvxAsyncCommand<object>
    {
        public MvxAsyncCommand(Func<Task> execute) : base(p => execute()) { }
    }

    public class MvxAsyncCommand<T> : ICommand
    {
        readonly Func<T, Task> _execute;
        bool _running;

        public MvxAsyncCommand(Func<T, Task> execute) { _execute = execute; }

        event EventHandler CanExecuteChanged;
        event EventHandler ICommand.CanExecuteChanged { add => CanExecuteChanged += value; remove => CanExecuteChanged -= value; }

        bool ICommand.CanExecute(object parameter) => !_running;

        // Like an event handler: an exception of the task surfaces on the caller's synchronization context.
        async void ICommand.Execute(object parameter)
        {
            if (_running)
                return;
            SetRunning(true);
            try
            {
                await _execute(parameter == null ? default(T) : (T)parameter);
            }
            finally
            {
                SetRunning(false);
            }
        }

        void SetRunning(bool running)
        {
            _running = running;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
