using System;
using System.Windows.Input;

namespace GalreNor.App.Core
{
    /// <summary>
    /// A command that runs one action; it can always execute.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action action;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public RelayCommand(Action action)
        {
            this.action = action;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            action();
        }
    }
}
