/*
 * Wraps delegates as a WPF command: Execute calls the action with the parameter, and CanExecute
 * returns true when no predicate was given, otherwise the predicate's result.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace SmartProtocol.Base {
  public class RelayCommand : BaseCommand {
    #region Fields

    Action<object> _execute;
    Predicate<object> _canExecute;

    #endregion // Fields

    #region Constructors

    public RelayCommand(Action<object> iExecute)
        : this(iExecute, null) {
    }

    public RelayCommand(Action<object> iExecute, Predicate<object> iCanExecute) {
      if (iExecute == null) {
        throw new ArgumentNullException("execute");
      }

      _execute = iExecute;
      _canExecute = iCanExecute;
    }
    #endregion // Constructors

    public Action<object> ExecuteMethods {
      get {
        return _execute;
      }
    }


    #region ICommand Members

    [DebuggerStepThrough]
    public override bool CanExecute(object iParameter) {
      return _canExecute == null ? true : _canExecute(iParameter);
    }

    /// <summary>
    /// Calls the action with null directly instead of going through the base overload.
    /// </summary>
    public override void Execute() {
      _execute(null);
    }

    public override void Execute(object iParameter) {
      _execute(iParameter);
    }

    /// <summary>
    /// After Clean, CanExecute returns true, and Execute throws NullReferenceException because the
    /// action is null.
    /// </summary>
    public void Clean()
    {
      _execute = null;
      _canExecute = null;
    }
    #endregion // ICommand Members
  }
}
