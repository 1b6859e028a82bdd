/*
 * Provides the editing controls for CAD configuration entries. Plain strings get a text box,
 * directories and files get the same text box plus a browse button, and fixed key/display pairs
 * get a combo box. Each class builds its WPF control in the constructor and stores it in
 * ValueContent (the button goes in EditMethod), and Value reads straight from that control.
 * Mandatory text entries left empty are painted red.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using Elysium.ApplicationBase;
using Elysium.ApplicationBase.ViewModel;
using Elysium.SlaveNode;

namespace SlaveNodeSetting.ViewModel
{
    public class StringCadConfigurationViewModel : CadConfigurationViewModel
    {
        public StringCadConfigurationViewModel(CadConfiguration config,
                                               ServiceDefinition service,
                                               string lang)
            : base(config, service, lang)
        {
            // KeyUp refreshes the red marker on every keystroke. ValueModified is raised only on
            // LostFocus, so other entries are updated once when editing ends.
            var textBox = new TextBox();

            textBox.KeyUp += (s, e) => UpdateBackground();
            textBox.LostFocus += (s, e) => OnValueModified();
            textBox.GotFocus += (s, e) => OnFocus();

            // ValueContent must hold the text box before Value is assigned, because both accessors
            // cast ValueContent to TextBox and would dereference null otherwise.
            ValueContent = textBox;
            Value = config.Value;
        }

        public override string Value
        {
            get { return (ValueContent as TextBox).Text; }
            set
            {
                (ValueContent as TextBox).Text = value;
                UpdateBackground();
            }
        }

        /// <summary>
        /// The background turns red while the entry is mandatory and empty, and is cleared back to
        /// the default otherwise.
        /// </summary>
        private void UpdateBackground()
        {
            if (Mandatory && string.IsNullOrEmpty(Value))
            {
                (ValueContent as TextBox).Background = Brushes.Red;
                return;
            }

            (ValueContent as TextBox).Background = null;
        }
    }

    public class DirectoryCadConfigurationViewModel : StringCadConfigurationViewModel
    {
        public DirectoryCadConfigurationViewModel(CadConfiguration config,
                                                  ServiceDefinition service,
                                                  string lang)
            : base(config, service, lang)
        {
            // Setting Value from code does not pass through the text box's LostFocus, so the
            // callback calls OnValueModified itself to report the chosen directory.
            var directorySelection                 = new DirectorySelectionCommandViewModel("...", new UserInteraction(), () => Value, directory => { Value = directory; OnValueModified(); });
            var directorySelectionButton           = new Button() { Content = directorySelection.DisplayName, Command = directorySelection.Command, MaxWidth = EditMethodWidth, MinWidth = EditMethodWidth, HorizontalAlignment = HorizontalAlignment.Left };
            // A click on the button counts as focusing the entry, because the text box's GotFocus
            // does not fire for it.
            directorySelectionButton.Click        += (s, e) => OnFocus();
            EditMethod                             = directorySelectionButton;
        }
    }

    public class FileCadConfigurationViewModel : StringCadConfigurationViewModel
    {
        public FileCadConfigurationViewModel(CadConfiguration config,
                                             ServiceDefinition service,
                                             string lang)
            : base(config, service, lang)
        {
            // Works like the directory variant, but for a single file path; the callback's index
            // argument is ignored.
            var fileSelection                      = new FileSelectionCommandViewModel("...", new UserInteraction(), () => Value, (filePath, index) => { Value = filePath; OnValueModified(); }, false);
            var fileSelectionButton                = new Button() { Content = fileSelection.DisplayName, Command = fileSelection.Command, MaxWidth = EditMethodWidth, MinWidth = EditMethodWidth, HorizontalAlignment = HorizontalAlignment.Left };
            fileSelectionButton.Click             += (s, e) => OnFocus();
            EditMethod                             = fileSelectionButton;
        }
    }

    public class ComboBoxCadConfigurationViewModel : CadConfigurationViewModel
    {
        public ComboBoxCadConfigurationViewModel(CadConfiguration config,
                                                 ServiceDefinition service,
                                                 string lang,
                                                 System.Collections.Generic.Dictionary<string, string> options,
                                                 string defaultOption)
            : base(config, service, lang)
        {
            // The option pairs themselves are the items: their Value is displayed, and their Key
            // is what SelectedValue returns.
            ComboBox valuesCombo    = new ComboBox();
            valuesCombo.DisplayMemberPath = "Value";
            valuesCombo.SelectedValuePath = "Key";
            valuesCombo.GotFocus         += (s, e) => OnFocus();

            foreach (var option in options)
            {
                valuesCombo.Items.Add(option);
            }

            // Selects the option whose key equals defaultOption; if none matches, nothing is
            // selected and Value returns null.
            valuesCombo.SelectedValue = defaultOption;
            ValueContent = valuesCombo;
        }

        public override string Value
        {
            get { return (ValueContent as ComboBox).SelectedValue as string; }
        }
    }
}
