/*
 * Builds a combo box for a CAD configuration item whose choices come from a dictionary, with each
 * key stored as the value and each dictionary value shown as the text. Value reads back the
 * selected key, and focusing the box calls OnFocus.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Elysium.SlaveNode;
using Elysium.SlaveNode.AsfalisConfigSetting;

namespace Elysium.WorkerNodeSetting.ViewModel
{
    public class ComboBoxCadConfigurationViewModel : CadConfigurationViewModel
    {
        public ComboBoxCadConfigurationViewModel(CadConfiguration config, ServiceDefinition service, string lang, Dictionary<string, string> options, string defaultOption) : base(config, lang)
        {
            var cb = new ComboBox() { DisplayMemberPath = "Value", SelectedValuePath = "Key" };
            cb.GotFocus += (s, e) => { this.OnFocus(); };

            foreach (var option in options)
            {
                cb.Items.Add(option);
            }
            cb.SelectedValue = defaultOption;
            ValueContent = cb;
        }


        public override string Value
        {
            get
            {
                // Returns null when nothing is selected.
                return (ValueContent as ComboBox).SelectedValue as string;
            }
        }
    }
}
