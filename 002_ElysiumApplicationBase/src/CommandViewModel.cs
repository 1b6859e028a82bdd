/*
 * Pairs a display name with a command for binding; the command must not be null, but the display
 * name may be.
 */
using System;
using System.Windows.Input;

namespace Elysium.ApplicationBase
{
  public class CommandViewModel : ViewModelBase
  {
    public CommandViewModel(string displayName, ICommand command)
    {
      if (command == null)
        throw new ArgumentNullException("command");

      DisplayName = displayName;
      Command = command;
    }

    public ICommand Command { get; protected set; }
  }
}
