/*
 * Debounces an action: each Execute restarts a timer, and the action runs on the WPF dispatcher
 * once the delay passes with no further call, using the last parameter given. In immediate mode it
 * runs at the first call of a burst instead, and the timer only blocks repeats until the delay
 * passes quietly.
 */
using System;
using System.Windows;
using System.Timers;

namespace SmartProtocol.Base {
  public class OneTimeAction {
    private Action<object> _action;
    Timer _timer;
    object _param;
    bool _imadiate;

    public OneTimeAction(Action<object> iAction, double iMilisecondDelay)
        : this(iAction, iMilisecondDelay, false) {
    }

    public OneTimeAction(Action<object> iAction, double iMilisecondDelay, bool iRaiseActionImediate) {
      _imadiate = iRaiseActionImediate;
      _action = iAction;
      _timer = new Timer(iMilisecondDelay);
    }

    public Action<object> Action {
      get {
        return _action;
      }
    }

    public void Execute() {
      Execute(null);
    }

    public void Execute(object iParameter) {
      _param = iParameter;

      if (_timer.Enabled) {
        _timer.Stop();
      }
      else {
        if (_imadiate) {
          Application.Current.Dispatcher.Invoke(_action, _param);
        }

        // The handler is attached only when the timer is idle and is removed when it fires, so it
        // is never attached twice.
        _timer.Elapsed += Timer_Elapsed;
      }

      _timer.Start();
      _timer.Enabled = true;
    }

    private void Timer_Elapsed(object sender, ElapsedEventArgs e) {
      _timer.Elapsed -= Timer_Elapsed;
      _timer.Enabled = false;
      _timer.Stop();

      if (!_imadiate) {
        // Elapsed is raised on a pool thread, so the action is marshalled to the UI thread.
        Application.Current.Dispatcher.Invoke(_action, _param);
      }
    }
  }
}
