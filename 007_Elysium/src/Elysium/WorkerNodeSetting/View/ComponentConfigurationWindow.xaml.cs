/*
 * Code-behind for a window that lists CAD configuration items. On load and on ChangeFocus it
 * reselects items so the bound description text refreshes, then leaves one item selected.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Elysium.WorkerNodeSetting.ViewModel;
using Prop = Elysium.WorkerNodeSetting.Properties;

namespace Elysium.WorkerNodeSetting.View
{
    /// <summary>
    /// Interaction logic for ComponentConfigurationWindow.xaml
    /// </summary>
    public partial class ComponentConfigurationWindow
    {
        public ComponentConfigurationWindow()
        {
            InitializeComponent();
            // ReaderとWriterの文字列をここで直に挿入
            checkBoxUseWriter.Content = string.Format(Prop.Resources.UseWriter);
            checkBoxUseReader.Content = string.Format(Prop.Resources.UseReader);
        }

        /// <summary>
        /// Runs each item through UpdateDescription so every description is refreshed once, then
        /// selects the first item. An empty list is left untouched.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (listViewCadConfiguration.Items.Count > 0)
            {
                foreach (var item in listViewCadConfiguration.Items)
                {
                    var selectedItem = item as CadConfigurationViewModel;
                    UpdateDescription(selectedItem);
                }
                listViewCadConfiguration.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The sender carries the row index to select. A sender that is not an int falls back to 0,
        /// and an index past the end of the list is ignored.
        /// </summary>
        internal void ChangeFocus(object sender, System.EventArgs e)
        {
            var index = (sender as int?) ?? 0;
            if (index < listViewCadConfiguration.Items.Count)
            {
                listViewCadConfiguration.SelectedIndex = index;
                var selectedItem = listViewCadConfiguration.SelectedItem as CadConfigurationViewModel;
                UpdateDescription(selectedItem);
            }
        }

        private void UpdateDescription(CadConfigurationViewModel selectedItem)
        {
            if (selectedItem != null)
            {
                // Description 文字列を更新
                listViewCadConfiguration.SelectedItem = null;
                // Setting the selection to null first and then to this item forces a selection
                // change even when the item was already selected, and that change is what
                // refreshes the description.
                listViewCadConfiguration.SelectedItem = selectedItem;
            }
        }
    }
}
