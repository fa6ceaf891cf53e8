/*
 * Wraps a delegate as an ICommand. Execute runs the delegate only when the optional guard allows
 * it.
 */
using System;

namespace Gravity.DataBinding
{
    /// <summary>
    /// Command that runs an action, optionally guarded by a condition.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute()
        {
            // With no guard, the command can always run.
            return canExecute == null || canExecute();
        }

        public void Execute()
        {
            // A null action makes Execute do nothing, and the guard is checked again on every
            // call, so callers need not call CanExecute first.
            if (execute != null && CanExecute())
            {
                execute();
            }
        }
    }
}
