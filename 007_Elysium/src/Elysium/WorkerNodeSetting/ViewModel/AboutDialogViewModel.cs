using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using Elysium.ApplicationBase;

namespace Elysium.WorkerNodeSetting.ViewModel
{
    public class AboutDialogViewModel
    {
        private readonly string _build;
        private readonly string _thirdPartyNoticesPath;

        public string ProductName { get; }

        public string CopyrightText { get; }

        public string BuildText
        {
            get { return "Build: " + _build; }
        }

        public ICommand OnClickLicenseNotation { get; }

        public AboutDialogViewModel(string productName, string build, string copyrightText, string thirdPartyNoticesPath, Action actionOnFail)
        {
            ProductName = productName;
            CopyrightText = copyrightText;
            _build = build;
            _thirdPartyNoticesPath = thirdPartyNoticesPath;
            OnClickLicenseNotation = new RelayCommand(_ =>
            {
                if (!OpenThirdPartyNotices())
                {
                    actionOnFail();
                }
            });
        }

        /// <summary>
        /// Returns false without starting anything when the file is absent. Otherwise the shell
        /// opens the file with its associated program, so the path does not have to be an
        /// executable.
        /// </summary>
        private bool OpenThirdPartyNotices()
        {
            if (!File.Exists(_thirdPartyNoticesPath))
            {
                return false;
            }

            try
            {
                using (var process = new Process())
                {
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.FileName = _thirdPartyNoticesPath;
                    process.Start();
                }
            }
            catch (Exception e)
            {
                // Start failures are only written to the console; the false result is what
                // triggers the failure callback.
                Console.WriteLine(e.Message);
                return false;
            }

            return true;
        }
    }
}
