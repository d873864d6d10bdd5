/*
 * Wraps a pair of F# functions as a WPF ICommand, passing each parameter straight through to them.
 */
using System;
using System.Windows.Input;
using Microsoft.FSharp.Core;

namespace ParasitemiaUI
{
    /// <summary>
    /// A command made of two functions; WPF asks it again whenever the CommandManager suggests.
    /// </summary>
    public class ActionCommand : ICommand
    {
        private readonly FSharpFunc<object, Unit> execute;
        private readonly FSharpFunc<object, bool> canExecute;

        public ActionCommand(FSharpFunc<object, Unit> execute, FSharpFunc<object, bool> canExecute) {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// The command has no event of its own. Handlers attach to CommandManager.RequerySuggested,
        /// so WPF asks CanExecute again whenever it suggests a requery, and removing a handler
        /// detaches it there.
        /// </summary>
        public event EventHandler CanExecuteChanged {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) {
            return canExecute.Invoke(parameter);
        }

        public void Execute(object parameter) {
            execute.Invoke(parameter);
        }
    }
}
