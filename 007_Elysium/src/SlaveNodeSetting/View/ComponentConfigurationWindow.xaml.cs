/*
 * Code-behind for a WPF window that edits configuration entries for one component. The constructor
 * puts the component's display name into the reader and writer checkbox captions. On load and on
 * focus requests, the window selects list items and re-selects them so that the bound description
 * refreshes.
 */
using Elysium.SlaveNode;
using SlaveNodeSetting.Properties;
using SlaveNodeSetting.ViewModel;
using System;
using System.Windows;

namespace SlaveNodeSetting.View
{
    /// <summary>
    /// ComponentConfigurationWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ComponentConfigurationWindow : Window
    {
        public ComponentConfigurationWindow(AsfalisComponent asfalisComponent)
        {
            InitializeComponent();
            checkBoxUseWriter.Content = string.Format(SlaveNodeSetting.Properties.Resources.UseWriter, asfalisComponent.DisplayName);
            checkBoxUseReader.Content = string.Format(SlaveNodeSetting.Properties.Resources.UseReader, asfalisComponent.DisplayName);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // On load each item is re-selected in turn to refresh its description, and then the
            // first item is left selected.
            if (this.listViewCadConfiguration.Items.Count > 0)
            {
                foreach (var item in this.listViewCadConfiguration.Items)
                {
                    var viewModel = item as CadConfigurationViewModel;
                    UpdateDescription(viewModel);
                }
                this.listViewCadConfiguration.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Expects sender to be a boxed int index, as CadConfigurationViewModel.OnFocus sends; any
        /// other sender becomes index 0.
        /// </summary>
        internal void ChangeFocus(object sender, EventArgs e)
        {
            int index = (sender as int?).GetValueOrDefault();
            if (index < listViewCadConfiguration.Items.Count)
            {
                listViewCadConfiguration.SelectedIndex = index;
                var selectedItem = listViewCadConfiguration.SelectedItem as CadConfigurationViewModel;
                UpdateDescription(selectedItem);
            }
        }

        /// <summary>
        /// force refresh so that the description field is also updated,
        /// just by updating the selecteditem, the desccription is not updated because
        /// both the element are bound
        /// </summary>
        /// <param name="selectedItem"></param>
        private void UpdateDescription(CadConfigurationViewModel selectedItem)
        {
            if (selectedItem != null)
            {
                listViewCadConfiguration.SelectedItem = null;
                listViewCadConfiguration.SelectedItem = selectedItem;
            }
        }
    }
}
