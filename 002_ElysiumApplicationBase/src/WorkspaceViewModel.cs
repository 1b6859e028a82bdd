using System;
using System.Windows.Input;

namespace Elysium.ApplicationBase
{
  public abstract class WorkspaceViewModel : ViewModelBase
  {
    #region CloseCommand
    RelayCommand _closeCommand;
    #endregion

    protected WorkspaceViewModel() {}

    #region CloseCommand
    
    /// <summary>
    /// Returns the command that, when invoked, attempts
    /// to remove this workspace from the user interface.
    /// </summary>
    public ICommand CloseCommand
    {
      get
      {
        // Created on first access and reused, so bindings always see the same command, which is
        // always enabled.
        if (_closeCommand == null)
        {
          _closeCommand = new RelayCommand(param => OnRequestClose());
        }

        return _closeCommand;
      }
    }
    #endregion

    #region RequestClose [event]

    /// <summary>
    /// Raised when this workspace should be removed from the UI.
    /// </summary>
    public event EventHandler RequestClose;

    /// <summary>
    /// With no subscribers, the close request is silently ignored.
    /// </summary>
    protected void OnRequestClose()
    {
      var handler = RequestClose;
      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }
    }
    #endregion

  
  }
}
