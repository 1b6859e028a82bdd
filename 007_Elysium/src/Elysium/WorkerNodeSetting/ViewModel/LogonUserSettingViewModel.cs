/*
 * Holds the logon user for the service registration dialog and checks the two password entries
 * before passing the user and the first password to the service controller's Register. OK and
 * Cancel set IsCanceled and then call OnRequestClose; the caller reads IsCanceled to decide
 * whether to keep this instance. Results and errors are reported only through the injected
 * showInfo and showError callbacks.
 */
using Elysium.ApplicationBase;
using System;
using System.Security;

namespace Elysium.WorkerNodeSetting.ViewModel
{
    public class LogonUserSettingViewModel : WorkspaceViewModel
    {
        private string _logonUser;
        private readonly IWindowsServiceController serviceController;
        private readonly Action<string> showInfo;
        private readonly Action<string> showError;
        public string LogonUser
        {
            get => _logonUser;
            set
            {
                if (_logonUser != value)
                {
                    _logonUser = value;
                    OnPropertyChanged("LogonUser");
                }
            }
        }

        public LogonUserSettingViewModel(IWindowsServiceController sc, Action<string> showInfo, Action<string> showError, LogonUserSettingViewModel viewModel = null)
        {
            serviceController = sc;
            this.showInfo = showInfo;
            this.showError = showError;
            // Starts as canceled, so closing by any path other than the OK command reads as
            // canceled.
            IsCanceled = true;

            // Only the user name carries over from a previous instance.
            if (viewModel is object)
            {
                _logonUser = viewModel.LogonUser;
            }
            else
            {
                _logonUser = "";
            }
            // The copied name may be null; this leaves _logonUser non-null whichever branch ran.
            if (string.IsNullOrEmpty(_logonUser))
            {
                _logonUser = "";
            }
        }

        public bool IsCanceled { get; private set; }

        #region Command
        private CommandViewModel _okCommandViewModel;
        public CommandViewModel OkCommandViewModel
        {
            get
            {
                if (_okCommandViewModel is null)
                {
                    _okCommandViewModel = new CommandViewModel(
                        "OK",
                        new RelayCommand(param =>
                        {
                            IsCanceled = false;
                            OnRequestClose();
                        }));
                }
                return _okCommandViewModel;
            }
        }
        #endregion

        /// <summary>
        /// Returns true only when validation passes and Register succeeds; a validation failure
        /// returns before the controller is called, and every false result has already shown its
        /// own error.
        /// </summary>
        public bool ValidateAndRegister(string password1, string password2)
        {
            if(!Validate(password1, password2))
            {
                return false;
            }

            if (serviceController.Register(LogonUser, password1))
            {
                showInfo(Properties.Resources.SucceededRegisteringService);
                return true;
            }
            else
            {
                showError(Properties.Resources.FailedToRegisterService);
                return false;
            }
        }

        /// <summary>
        /// The presence check applies only when a user is set, while the match check always runs: a
        /// user set with 'a' and 'b' fails on mismatch, a user set with 'a' and an empty second
        /// entry fails on presence, and no user with both entries empty passes.
        /// </summary>
        private bool Validate(string password1, string password2)
        {
            if (!string.IsNullOrEmpty(LogonUser))
            {
                if (string.IsNullOrEmpty(password1) || string.IsNullOrEmpty(password2))
                {
                    showError(Properties.Resources.MappedUserPasswordNotInput);
                    return false;
                }
            }
            if (password1 != password2)
            {
                showError(Properties.Resources.MappedUserPasswordNotMatched);
                return false;
            }
            return true;
        }

        #region Command
        private CommandViewModel _cancelCommandViewModel;
        public CommandViewModel CancelCommandViewModel
        {
            get
            {
                if (_cancelCommandViewModel is null)
                {
                    _cancelCommandViewModel = new CommandViewModel(
                        Properties.Resources.Cancel,
                        new RelayCommand(param =>
                        {
                            IsCanceled = true;
                            OnRequestClose();
                        }));
                }
                return _cancelCommandViewModel;
            }
        }
        #endregion
    }
}
