using System.Windows;

namespace Elysium.ApplicationBase.View
{
    /// <summary>
    /// Interaction logic for AboutProductWindow.xaml
    /// </summary>
    public partial class AboutProductWindow : Window
    {
        /// <summary>
        /// constructor
        /// </summary>
        public AboutProductWindow()
        {
            // Loads the XAML content; named elements are null until this call returns.
            InitializeComponent();
        }
    }
}
