using System.Windows.Input;

namespace SlaveNodeSetting.ViewModel
{
    /// <summary>
    /// Holds fixed text for the About dialog; all values are given at construction and never
    /// change.
    /// </summary>
    public class AboutDialogViewModel
    {
        public AboutDialogViewModel(string productName, string build, int copyrightYear, ICommand onClickLicenseNotation)
        {
            ProductName = productName;
            Build = build;
            CopyrightYear = copyrightYear;
            OnClickLicenseNotation = onClickLicenseNotation;
        }

        public string ProductName { get; }
        public string BuildText => "Build: " + Build;
        public string CopyrightText
        {
            // For example, year 2020 gives "© 2020 Elysium".
            get { return string.Format("© {0} Elysium", this.CopyrightYear); }
        }
        public ICommand OnClickLicenseNotation { get; }

        public string Build { get; }
        public int CopyrightYear { get; }
    }
}
