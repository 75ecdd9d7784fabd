// Stand-in for Prism 5's commands: DelegateCommand<T> and CompositeCommand.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(T parameter) => _executeMethod(parameter);

        void ICommand.Execute(object parameter) => Execute((T)parameter);
    }

    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> _registeredCommands = new List<ICommand>();

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public void RegisterCommand(ICommand command) => _registeredCommands.Add(command);

        /// <summary>
        /// Always true here; Prism's CompositeCommand gives false with no registered command, and
        /// otherwise true only if each one can execute.
        /// </summary>
        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            foreach (ICommand command in _registeredCommands.ToArray())
                command.Execute(parameter);
        }
    }
}
