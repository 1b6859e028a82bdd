/*
 * Base for component configuration dialogs that supplies one OK command, created on first read and
 * then reused, which raises RequestOk and then calls OnRequestClose, so RequestOk handlers run
 * before the close request; subclasses provide the help command and may override OnRequestOk.
 */
using Elysium.ApplicationBase;
using System;
using System.Windows.Input;

namespace Elysium.WorkerNodeSetting.ViewModel
{
    public abstract class ComponentConfigurationViewModel : WorkspaceViewModel
    {
        public abstract CommandViewModel ShowHelpMessageCommandViewModel
        {
            get;
            protected set;
        }

        public event EventHandler RequestOk;

        private ICommand okCommand;

        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new RelayCommand(param =>
                    {
                        OnRequestOk();
                        OnRequestClose();
                    });
                }
                return okCommand;
            }
        }

        protected virtual void OnRequestOk()
        {
            RequestOk?.Invoke(this, EventArgs.Empty);
        }
    }
}
