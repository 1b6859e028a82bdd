/*
 * ICommand built from delegates: Execute calls the required action, CanExecute calls the optional
 * predicate, and change notifications are tied to WPF's global requery event.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Elysium.ApplicationBase.Model;

namespace Elysium.ApplicationBase
{
  public class RelayCommand : ICommand
  {
    private readonly Action<object> _execute;
    private readonly Predicate<object> _canExecute;

    public RelayCommand(Action<object> execute)
      : this(execute, null)
    {
    }

    public RelayCommand(Action<object> execute, Predicate<object> canExecute)
    {
      if (execute == null)
      {
        throw new ArgumentNullException("execute");
      }
      _execute = execute;
      _canExecute = canExecute;
    }

    [DebuggerStepThrough]
    public bool CanExecute(object parameter)
    {
      // With no predicate, the command is always enabled.
      return _canExecute == null || _canExecute(parameter);
    }

    public event EventHandler CanExecuteChanged
    {
      add
      {
        // Handlers are hooked to CommandManager.RequerySuggested, so WPF re-evaluates CanExecute
        // on its own triggers; this class has no way to raise the event itself.
        CommandManager.RequerySuggested += value;
      }
      remove
      {
        CommandManager.RequerySuggested -= value;
      }
    }

    public void Execute(object parameter)
    {
      _execute(parameter);
    }
  }
}
