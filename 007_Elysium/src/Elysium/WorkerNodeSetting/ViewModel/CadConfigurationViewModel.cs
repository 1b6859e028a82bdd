/*
 * Wraps one CAD configuration item for display and editing. Keyword and the flags read straight
 * from the model, while the value, index and editor objects live only on the view model. The
 * description is taken for the requested language, falls back to English, and stays null if
 * neither is present. Two internal events let an owner react to value changes and focus.
 */
using System;
using System.Windows.Interop;
using Elysium.ApplicationBase;
using Elysium.WorkerNodeSetting.Model;
using Microsoft.Win32;
using WinForms = System.Windows.Forms;

namespace Elysium.WorkerNodeSetting.ViewModel
{
    public class CadConfigurationViewModel : ViewModelBase
    {
        protected const int EditMethodWidth = 20;
        private readonly CadConfiguration cadConfiguration;

        public CadConfigurationViewModel(CadConfiguration config, string lang)
        {
            cadConfiguration = config;
            if (config.Description.ContainsKey(lang))
            {
                Description = config.Description[lang];
            }
            else if (config.Description.ContainsKey("en"))
            {
                // Fallback to English
                Description = config.Description["en"];
            }
        }

        public string Keyword => cadConfiguration.Keyword;
        public bool Mandatory => cadConfiguration.Mandatory;
        public bool IsWriter => cadConfiguration.IsWriter;
        public bool IsReader => cadConfiguration.IsReader;
        public int Index { get; set; }
        public string Description { get; internal set; }
        public object ValueContent { get; set; }
        public virtual string Value { get; set; }
        public object EditMethod { get; set; }

        internal event EventHandler ValueModified;
        internal event EventHandler Focused;
        public void OnValueModified()
        {
            ValueModified?.Invoke(this, EventArgs.Empty);
        }

        public void OnFocus()
        {
            // The sender is the boxed Index rather than this object, so handlers identify the item
            // by its position.
            Focused?.Invoke(Index, EventArgs.Empty);
        }
    }
}
