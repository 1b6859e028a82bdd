/*
 * Builds the WPF editors for CadConfiguration entries: the string editor keeps a TextBox in
 * ValueContent, and the directory and file editors add a '...' button in EditMethod bound to a
 * selection command whose callback writes the chosen path into Value. Value reads and writes the
 * TextBox text directly, so the box holds the only copy of the value. A mandatory entry with empty
 * text turns the box red, rechecked on every key release and every write to Value. Leaving the box
 * or choosing a path calls OnValueModified; focusing the box or clicking the button calls OnFocus.
 */
using Elysium.ApplicationBase;
using Elysium.ApplicationBase.ViewModel;
using Elysium.WorkerNodeSetting.Model;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Elysium.WorkerNodeSetting.ViewModel
{
    public class StringCadConfigurationViewModel : CadConfigurationViewModel
    {
        public StringCadConfigurationViewModel(CadConfiguration config, string lang) : base(config, lang)
        {
            TextBox textBox = new TextBox();
            textBox.KeyUp += (s, e) => UpdateBackground();
            textBox.LostFocus += (s, e) => OnValueModified();
            textBox.GotFocus += (s, e) => OnFocus();
            ValueContent = textBox;
            // Value is assigned only after ValueContent holds the TextBox, because the property
            // reads the box through it; this also sets the first background.
            Value = config.Value;
        }
        override public string Value
        {
            get => (ValueContent as TextBox).Text;
            set
            {
                (ValueContent as TextBox).Text = value;
                UpdateBackground();
            }
        }

        private void UpdateBackground()
        {
            // Both null and empty text count as missing; setting Background to null removes the
            // local red.
            if (Mandatory && string.IsNullOrEmpty(Value))
            {
                (ValueContent as TextBox).Background = Brushes.Red;
            }
            else
            {
                (ValueContent as TextBox).Background = null;
            }
        }
    }

    public class DirectoryCadConfigurationViewModel : StringCadConfigurationViewModel
    {
        public DirectoryCadConfigurationViewModel(CadConfiguration config, string lang) : base(config, lang)
        {
            DirectorySelectionCommandViewModel selectDirectory
                = new DirectorySelectionCommandViewModel("...", new UserInteraction(),
                () => Value, directory => 
                {
                    Value = directory;
                    // Writing Value in code raises no LostFocus, so OnValueModified is called
                    // explicitly after a path is chosen.
                    OnValueModified();
                }, null);
            Button button = new Button()
            {
                Content = selectDirectory.DisplayName,
                Command = selectDirectory.Command,
                MaxWidth = EditMethodWidth,
                MinWidth = EditMethodWidth,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            button.Click += (s, e) => OnFocus();
            EditMethod = button;
        }
    }
    public class FileCadConfigurationViewModel : StringCadConfigurationViewModel
    {
        public FileCadConfigurationViewModel(CadConfiguration config, string lang) : base(config, lang)
        {
            FileSelectionCommandViewModel selectFile
                = new FileSelectionCommandViewModel("...", new UserInteraction(),
                () => Value, (filePath, index) =>
                {
                    Value = filePath;
                    OnValueModified();
                }, false, true);
            Button button = new Button()
            {
                Content = selectFile.DisplayName,
                Command = selectFile.Command,
                MaxWidth = EditMethodWidth,
                MinWidth = EditMethodWidth,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            button.Click += (s, e) => OnFocus();
            EditMethod = button;
        }
    }
}
