// Stand-in for Prism.Core's DelegateCommand (the package is not served here): only the members this program calls.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;

        /// <summary>
        /// Unlike Prism, which throws ArgumentNullException for a null action, this stub accepts it
        /// and fails only on Execute.
        /// </summary>
        public DelegateCommand(Action execute) : this(x => execute())
        {
        }

        protected DelegateCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class DelegateCommand<T> : DelegateCommand
    {
        public DelegateCommand(Action<T> execute) : base(x => execute((T)x))
        {
        }
    }
}
