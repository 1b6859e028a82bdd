/*
 * Code-behind for the worker configuration window. The button checks the drive letter and the
 * mapped-user password input, showing an error box and stopping at the first failure. The license
 * file box accepts a dropped file path.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Elysium.WorkerNodeSetting.ViewModel;
using Prop = Elysium.WorkerNodeSetting.Properties;

namespace Elysium.WorkerNodeSetting.View
{
    /// <summary>
    /// Interaction logic for WorkerConfigurationWindow.xaml
    /// </summary>
    public partial class WorkerConfigurationWindow
    {
        public WorkerConfigurationWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var driveLetter = DriveLetter.Text;
            var user = MappedUser.Text;
            var password1 = mappedUserPassword.Password;
            var password2 = mappedUserPassword2.Password;
            // An empty drive letter is allowed. Otherwise IsMatch succeeds when an uppercase
            // letter followed by a colon appears anywhere in the text, so "C:" passes and "c:" is
            // rejected.
            if (!string.IsNullOrEmpty(driveLetter) && !Regex.IsMatch(driveLetter, "[A-Z]:"))
            {
                MessageBox.Show(Prop.Resources.DriveLetterInvalid, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }

            // Filling in the user or either password requires both passwords, and they must be
            // equal. When all three are empty these checks are skipped, and the view model's
            // Encrypt still runs with the empty password.
            if (!string.IsNullOrEmpty(user) || !string.IsNullOrEmpty(password1) ||
                !string.IsNullOrEmpty(password2))
            {
                if (string.IsNullOrEmpty(password1) || string.IsNullOrEmpty(password2))
                {
                    MessageBox.Show(Prop.Resources.MappedUserPasswordNotInput, "Error", MessageBoxButton.OK,
                        MessageBoxImage.Stop);
                    return;
                }
                if (password1 != password2)
                {
                    MessageBox.Show(Prop.Resources.MappedUserPasswordNotMatched, "Error", MessageBoxButton.OK,
                        MessageBoxImage.Stop);
                    return;
                }
            }

            (DataContext as WorkerConfigurationViewModel).Encrypt(password1);
        }

        /// <summary>
        /// Shows the copy cursor only for file drops, and marks the event handled so later handlers
        /// do not change the effect.
        /// </summary>
        private void LicenseFile_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void LicenseFile_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // When several files are dropped, only the first one is used.
                if (files.Length > 0)
                {
                    licenseFile.Text = files[0];
                }
            }
        }
    }
}
