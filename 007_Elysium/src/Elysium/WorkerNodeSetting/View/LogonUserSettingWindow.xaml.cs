/*
 * Code-behind for the logon user dialog: the view model is bound as DataContext, and the button
 * hands the contents of both password boxes to it for validation and registration.
 */
using System.Windows;
using Elysium.WorkerNodeSetting.ViewModel;

namespace Elysium.WorkerNodeSetting.View
{
    public partial class LogonUserSettingWindow : Window
    {
        private readonly LogonUserSettingViewModel viewModel;

        public LogonUserSettingWindow(LogonUserSettingViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
            this.viewModel = viewModel;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            viewModel.ValidateAndRegister(passwordBox.Password, passwordBox2.Password);
        }
    }
}
