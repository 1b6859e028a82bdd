/*
 * Creates the launcher view model as the window's data context and wires the two together: its
 * close request closes the window, loading runs its command-line action, and closing with a
 * positive ErrorCode shuts the application down with that value as exit code.
 */
using System.ComponentModel;
using System.Windows;

using Elysium.WorkerLauncher.ViewModel;

namespace Elysium.WorkerLauncher
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            var viewModel = new LauncherViewModel();
            this.DataContext = viewModel;
            viewModel.RequestClose += delegate { this.Close(); };
            this.Loaded += delegate { viewModel.OnLoaded(); };
            this.Closing += delegate(object s, CancelEventArgs e) 
            {
                if (viewModel.ErrorCode > 0)
                {
                    Application.Current.Shutdown(viewModel.ErrorCode);
                }
            };
        }
    }
}
