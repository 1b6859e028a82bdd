/*
 * Code-behind for a plain about window; its OK button handler closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace Elysium.WorkerNodeSetting.View
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
