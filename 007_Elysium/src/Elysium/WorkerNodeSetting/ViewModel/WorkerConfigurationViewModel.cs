/*
 * Backs the worker configuration dialog. Each setting is a string property that raises a change
 * notification only when its value actually changes, and the file and folder pickers are created
 * on first use and bound to those properties through getter and setter delegates. State enters
 * through Create from a stored configuration, or through the constructor from another instance of
 * this class. It leaves through IsCanceled and the property getters once the OK or Cancel command
 * asks the view to close. The mapped user's password is held only as an AesPassword, and
 * IDataErrorInfo validation covers the work folder minimum lifetime.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Elysium.ApplicationBase;
using Elysium.ApplicationBase.ViewModel;
using Elysium.JalsatoRemoteWindowsService;
using Elysium.WorkerNode;
using Elysium.WorkerNodeSetting.Model;
using Elysium.WorkerNodeSetting.Properties;

namespace Elysium.WorkerNodeSetting.ViewModel
{
    public class WorkerConfigurationViewModel : WorkspaceViewModel, IDataErrorInfo
    {
        private readonly UserInteraction _userInteraction;
        private string _licenseFile;
        private string _bindAddress;
        private string _logViewerPath;
        private FileSelectionCommandViewModel _selectLogViewerPathCommandViewModel;
        private string _tlsCertificatePath;
        private FileSelectionCommandViewModel _selectTlsCertificatePathCommandViewModel;
        private string _tlsPrivateKeyPath;
        private FileSelectionCommandViewModel _selectTlsPrivateKeyPathCommandViewModel;
        private string _mappedDriveLetter;
        private string _mappedDriveUncPath;
        private string _mappedUserName;
        /// <summary>
        /// Null until Encrypt, Create or the copy constructor sets it, so the three password
        /// properties read null before then.
        /// </summary>
        private AesPassword aesPassword;
        private string _localWorkFolderPath;
        private DirectorySelectionCommandViewModel _selectMappedDriveUncPathCommandViewModel;
        private DirectorySelectionCommandViewModel _selectLocalWorkFolderPathCommandViewModel;
        private bool _enableWorkFolderMinLifeTime;
        private string _workFolderMinLifeTime;

        /// <summary>
        /// Every simple setting follows this pattern, and the notification carries the property
        /// name as a string, so renaming a property means updating that string too or bound views
        /// stop refreshing.
        /// </summary>
        public string LicenseFile
        {
            get
            {
                return _licenseFile;
            }
            set
            {
                if (_licenseFile != value)
                {
                    _licenseFile = value;
                    OnPropertyChanged("LicenseFile");
                }
            }
        }

        public string BindAddress
        {
            get
            {
                return _bindAddress;
            }
            set
            {
                if (_bindAddress != value)
                {
                    _bindAddress = value;
                    OnPropertyChanged("BindAddress");
                }
            }
        }

        public string LogViewerPath
        {
            get
            {
                return _logViewerPath;
            }
            set
            {
                if (_logViewerPath != value)
                {
                    _logViewerPath = value;
                    OnPropertyChanged("LogViewerPath");
                }
            }
        }

        public FileSelectionCommandViewModel SelectLogViewerPathCommandViewModel
        {
            get
            {
                // Created on the first read and then reused. The delegates let the picker show the
                // current path and write a choice back through LogViewerPath, so the change
                // notification still fires.
                return _selectLogViewerPathCommandViewModel ?? (_selectLogViewerPathCommandViewModel = new FileSelectionCommandViewModel("...", _userInteraction, (() => LogViewerPath), ((value, index) => LogViewerPath = value), false, true));
            }
        }

        public string TlsCertificatePath
        {
            get
            {
                return _tlsCertificatePath;
            }
            set
            {
                if (_tlsCertificatePath != value)
                {
                    _tlsCertificatePath = value;
                    OnPropertyChanged("TlsCertificatePath");
                }
            }
        }

        public FileSelectionCommandViewModel SelectTlsCertificatePathCommandViewModel
        {
            get
            {
                return _selectTlsCertificatePathCommandViewModel ?? (_selectTlsCertificatePathCommandViewModel = new FileSelectionCommandViewModel("...", _userInteraction, (() => TlsCertificatePath), ((value, index) => TlsCertificatePath = value), false, true));
            }
        }

        public string TlsPrivateKeyPath
        {
            get
            {
                return _tlsPrivateKeyPath;
            }
            set
            {
                if (_tlsPrivateKeyPath != value)
                {
                    _tlsPrivateKeyPath = value;
                    OnPropertyChanged("TlsPrivateKeyPath");
                }
            }
        }

        public FileSelectionCommandViewModel SelectTlsPrivateKeyPathCommandViewModel
        {
            get
            {
                return _selectTlsPrivateKeyPathCommandViewModel ?? (_selectTlsPrivateKeyPathCommandViewModel = new FileSelectionCommandViewModel("...", _userInteraction, (() => TlsPrivateKeyPath), ((value, index) => TlsPrivateKeyPath = value), false, true));
            }
        }

        public string MappedDriveLetter
        {
            get
            {
                return _mappedDriveLetter;
            }
            set
            {
                if (_mappedDriveLetter != value)
                {
                    _mappedDriveLetter = value;
                    OnPropertyChanged("MappedDriveLetter");
                }
            }
        }

        public string MappedDriveUncPath
        {
            get
            {
                return _mappedDriveUncPath;
            }
            set
            {
                if (_mappedDriveUncPath != value)
                {
                    _mappedDriveUncPath = value;
                    OnPropertyChanged("MappedDriveUncPath");
                }
            }
        }

        public string MappedUserName
        {
            get
            {
                return _mappedUserName;
            }
            set
            {
                if (_mappedUserName != value)
                {
                    _mappedUserName = value;
                    OnPropertyChanged("MappedUserName");
                }
            }
        }

        /// <summary>
        /// Replaces any earlier password; the plain text goes to AesPassword.Encrypt and is not
        /// kept in this object.
        /// </summary>
        public void Encrypt(string plainPassword)
        {
            aesPassword = AesPassword.Encrypt(plainPassword);
        }

        public string MappedUserPassword => aesPassword?.EncryptedPassword;

        public string MappedUserPasswordKey => aesPassword?.Key;

        public string MappedUserPasswordIv => aesPassword?.IV;

        public string LocalWorkFolderPath
        {
            get
            {
                return _localWorkFolderPath;
            }
            set
            {
                if (_localWorkFolderPath != value)
                {
                    _localWorkFolderPath = value;
                    OnPropertyChanged("LocalWorkFolderPath");
                }
            }
        }

        public DirectorySelectionCommandViewModel SelectMappedDriveUncPathCommandViewModel
        {
            get
            {
                // Like the file pickers, created once, and it writes the chosen folder back
                // through MappedDriveUncPath so the notification fires.
                return _selectMappedDriveUncPathCommandViewModel ?? (_selectMappedDriveUncPathCommandViewModel = new DirectorySelectionCommandViewModel("...", _userInteraction, (() => MappedDriveUncPath), (value => MappedDriveUncPath = value), null));
            }
        }

        public DirectorySelectionCommandViewModel SelectLocalWorkFolderPathCommandViewModel
        {
            get
            {
                return _selectLocalWorkFolderPathCommandViewModel ?? (_selectLocalWorkFolderPathCommandViewModel = new DirectorySelectionCommandViewModel("...", _userInteraction, (() => LocalWorkFolderPath), (value => LocalWorkFolderPath = value), null));
            }
        }

        public bool EnableWorkFolderMinLifeTime
        {
            get
            {
                return _enableWorkFolderMinLifeTime;
            }
            set
            {
                // Unlike the other setters, this one notifies on every assignment. When no
                // lifetime is stored, the default is filled in and announced, so the text box
                // shows a value once the option is on.
                _enableWorkFolderMinLifeTime = value;
                if (string.IsNullOrEmpty(_workFolderMinLifeTime))
                {
                    _workFolderMinLifeTime = WorkerConfiguration.DefaultWorkFolderMinLifeTime;
                    OnPropertyChanged("WorkFolderMinLifeTime");
                }
                OnPropertyChanged("EnableWorkFolderMinLifeTime");
            }
        }

        public string WorkFolderMinLifeTime
        {
            get
            {
                // While disabled this reads empty, but the stored value is kept, so switching the
                // option off and back on restores the earlier number.
                return _enableWorkFolderMinLifeTime ? _workFolderMinLifeTime : String.Empty;
            }
            set
            {
                if (_workFolderMinLifeTime != value)
                {
                    _workFolderMinLifeTime = value;
                    OnPropertyChanged("WorkFolderMinLifeTime");
                }
            }
        }

        public WorkerConfigurationViewModel(WorkerConfigurationViewModel viewModel, UserInteraction userInteraction)
        {
            _userInteraction = userInteraction;
            // IsCanceled starts true, so closing the dialog any way other than the OK command
            // reports a cancel.
            IsCanceled = true;

            if (viewModel != null)
            {
                _mappedDriveLetter = viewModel.MappedDriveLetter;
                _mappedDriveUncPath = viewModel.MappedDriveUncPath;
                _mappedUserName = viewModel.MappedUserName;
                _logViewerPath = viewModel.LogViewerPath;
                _licenseFile = viewModel.LicenseFile;
                _bindAddress = viewModel.BindAddress;
                _tlsCertificatePath = viewModel.TlsCertificatePath;
                _tlsPrivateKeyPath = viewModel.TlsPrivateKeyPath;
                _localWorkFolderPath = viewModel.LocalWorkFolderPath;
                // Copied through the getter, so a source with the option disabled passes an empty
                // string, which keeps the option disabled below.
                _workFolderMinLifeTime = viewModel.WorkFolderMinLifeTime;
                aesPassword = viewModel.aesPassword;
            }
            // Only null is replaced by the default; an empty string means the option was turned
            // off and is left as it is.
            if (_workFolderMinLifeTime == null)
            {
                _workFolderMinLifeTime = WorkerConfiguration.DefaultWorkFolderMinLifeTime;
            }

            // Example: a copied value of 30 turns the option on, while an empty one leaves it off.
            _enableWorkFolderMinLifeTime = !string.IsNullOrEmpty(_workFolderMinLifeTime);

            // Falls back to the application setting when the source supplied no viewer path.
            if (string.IsNullOrEmpty(_logViewerPath))
                _logViewerPath = Settings.Default.LogViewer;
        }

        /// <summary>
        /// Builds the dialog state from a stored configuration, its encrypted password included.
        /// </summary>
        public static WorkerConfigurationViewModel Create(IWorkerConfiguration workerConfiguration, string logViewerPath)
        {
            // The object initializer runs after the constructor, so it overwrites the defaults the
            // constructor set for a null source, including the enable flag.
            return new WorkerConfigurationViewModel(null, new UserInteraction { HeadlessMode = false })
            {
                // A stored lifetime of null becomes the default and counts as enabled; only an
                // exact empty string turns the option off. The password fields are copied as
                // stored, still encrypted, without calling Encrypt.
                _logViewerPath = (!string.IsNullOrEmpty(logViewerPath)) ? logViewerPath : Settings.Default.LogViewer,
                _licenseFile = workerConfiguration.LicenseFile,
                _bindAddress = workerConfiguration.BindAddress,
                _tlsCertificatePath = workerConfiguration.TlsCertificatePath,
                _tlsPrivateKeyPath = workerConfiguration.TlsPrivateKeyPath,
                _localWorkFolderPath = workerConfiguration.LocalWorkFolderPath,
                _workFolderMinLifeTime = workerConfiguration.WorkFolderMinLifeTime ?? WorkerConfiguration.DefaultWorkFolderMinLifeTime,
                _enableWorkFolderMinLifeTime = workerConfiguration.WorkFolderMinLifeTime != string.Empty,

                _mappedDriveLetter = workerConfiguration.MappedDriveLetter,
                _mappedDriveUncPath = workerConfiguration.MappedDriveUncPath,
                _mappedUserName = workerConfiguration.MappedUserName,
                aesPassword = new AesPassword { EncryptedPassword = workerConfiguration.MappedUserPassword, Key = workerConfiguration.MappedUserPasswordKey, IV = workerConfiguration.MappedUserPasswordIv },
            };
        }

        /// <summary>
        /// Read by the caller after the view closes; only the constructor and the OK and Cancel
        /// commands change it.
        /// </summary>
        public bool IsCanceled { get; private set; }
        
        private CommandViewModel _okCommandViewModel;

        public CommandViewModel OkCommandViewModel
        {
            get
            {
                return _okCommandViewModel ?? (_okCommandViewModel = new CommandViewModel("OK", new RelayCommand(param =>
                {
                    // Cleared before the close request, so whatever reacts to the close already
                    // sees the dialog as accepted.
                    IsCanceled = false;

                    OnRequestClose();
                })));
            }
        }

        private CommandViewModel _cancelCommandViewModel;

        public CommandViewModel CancelCommandViewModel
        {
            get
            {
                return _cancelCommandViewModel ?? (_cancelCommandViewModel = new CommandViewModel(Resources.Cancel, new RelayCommand(param =>
                {
                    // Set explicitly so the result is a cancel even if OK was pressed earlier on
                    // the same instance.
                    IsCanceled = true;

                    OnRequestClose();
                })));
            }
        }

        /// <summary>
        /// エラーがあるかどうかを取得する
        /// </summary>
        public string Error => string.Empty;

        /// <summary>
        /// 指定した列名のプロパティのエラーメッセージを取得する
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Null means no error for the named property; only the lifetime is checked, and
                // LicenseFile has a case but no check.
                string result = null;
                // 指定した列（プロパティ）のエラーチェック
                switch (columnName)
                {
                    case "LicenseFile":
                        break;

                    case "WorkFolderMinLifeTime":
                        // Checks the stored field rather than the getter, so a non-numeric value
                        // is still reported while the option is disabled.
                        result = ValidateInteger(_workFolderMinLifeTime);
                        break;
                }
                return result;
            }
        }

        public string ValidateInteger(string value)
        {
            // Null or empty passes, which matches the empty text shown while the option is
            // disabled.
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // Anything int.TryParse rejects gets the message: 12 and -3 pass, while 1.5, abc or a
            // number beyond the int range fail.
            if (!int.TryParse(value, out _))
            {
                return Resources.InputValidInteger;
            }

            return null;
        }
    }
}
