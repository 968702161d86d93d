/*
 * Wraps an Action as an ICommand that is always enabled, so Execute just calls the action.
 */
using System;
using System.Windows.Input;

namespace HBUI.Commands
{
    /// <summary>
    /// A command that runs an action, always enabled.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action execute;

        public RelayCommand(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            // CanExecute never changes, so subscribers are discarded and the event is never
            // raised.
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }
}
