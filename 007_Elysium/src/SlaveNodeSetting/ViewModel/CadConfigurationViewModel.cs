/*
 * View model for one component configuration entry. It takes the keyword and the mandatory flag
 * from the configuration. It uses the description in the requested language, falls back to
 * English, and otherwise leaves the description null. ValueModified is raised with this object as
 * sender, while Focused is raised with its Index as sender.
 */
using Elysium.SlaveNode;
using System;
using Elysium.ApplicationBase;

namespace SlaveNodeSetting.ViewModel
{
    public class CadConfigurationViewModel : ViewModelBase
    {
        protected const int EditMethodWidth = 20;
        public int Index { get; set; }
        public string Keyword { get; private set; }
        public bool Mandatory { get; private set; }
        public string Description { get; internal set; }
        public object ValueContent { get; set; }
        public virtual string Value { get; set; }
        public object EditMethod { get; set; }
        public ServiceDefinition Service { get; private set; }
        internal event EventHandler ValueModified;
        internal event EventHandler Focused;

        public CadConfigurationViewModel(CadConfiguration config, ServiceDefinition service, string lang)
        {
            this.Keyword = config.CadConfig.Key;
            this.Service = service;
            // For lang "de" with only "en" present, the English text is used.
            if (config.Description.ContainsKey(lang))
            {
                this.Description = config.Description[lang];
            }
            else if (config.Description.ContainsKey("en"))
            {
                this.Description = config.Description["en"];
            }
            this.Mandatory = config.CadConfig.Mandatory;
        }

        public void OnValueModified()
        {
            this.ValueModified?.Invoke(this, EventArgs.Empty);
        }

        public void OnFocus()
        {
            // The sender is the boxed Index, not this object, so listeners read it as an int.
            this.Focused?.Invoke(this.Index, EventArgs.Empty);
        }
    }
}
