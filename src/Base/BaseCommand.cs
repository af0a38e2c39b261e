/*
 * Abstract ICommand base where subclasses supply Execute(object) and CanExecute, and the
 * parameterless Execute passes null.
 */
using System;
using System.Windows.Input;

namespace SmartProtocol.Base {
  public abstract class BaseCommand : ICommand {
    #region Constructors
    protected BaseCommand() {
    }
    #endregion // Constructors

    #region ICommand Members

    public abstract void Execute(object parameter);
    public abstract bool CanExecute(object parameter);

    public virtual void Execute() {
      Execute(null);
    }

    public event EventHandler CanExecuteChanged {
      // Handlers join CommandManager.RequerySuggested, so WPF calls them whenever it re-queries
      // commands, not only when this command changes.
      add { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }
    #endregion // ICommand Members
  }
}
