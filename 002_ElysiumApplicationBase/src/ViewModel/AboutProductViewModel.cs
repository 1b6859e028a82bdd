using System.Windows.Input;

namespace Elysium.ApplicationBase.ViewModel
{
    /// <summary>
    /// about product view model
    /// </summary>
    public sealed class AboutProductViewModel : WorkspaceViewModel
    {
        #region property.


        /// <summary>
        /// product display name
        /// </summary>
        public string ProductDisplayName { get; set; }


        /// <summary>
        /// product version name
        /// </summary>
        public string ProductVersion { get; set; }


        /// <summary>
        /// copyright
        /// </summary>
        public string Copyright { get; set; }


        /// <summary>
        /// license command.
        /// </summary>
        public ICommand LicenseCommand { get; set; }


        #endregion

        #region ok command view model.


        /// <summary>
        /// ok command view model
        /// </summary>
        public CommandViewModel OkCommandViewModel
        {
            // Created lazily on first read, so every binding to this property gets the same
            // instance.
            get
            {
                if (_okCommandViewModel == null)
                {
                    _okCommandViewModel = new CommandViewModel(
                        Properties.Resources.Ok,
                        new RelayCommand(param =>
                        {
                            // Raises the close request for whoever hosts this view model; the view
                            // model does not close a window itself.
                            OnRequestClose();
                        }));
                }
                return _okCommandViewModel;
            }
        }

        /// <summary>
        /// ok command view model
        /// </summary>
        private CommandViewModel _okCommandViewModel;


        #endregion

        #region constructor.


        /// <summary>
        /// constructor.
        /// </summary>
        public AboutProductViewModel()
        {
        }

        #endregion
    }
}
