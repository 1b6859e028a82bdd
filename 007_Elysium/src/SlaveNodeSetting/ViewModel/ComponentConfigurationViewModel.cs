/*
 * Turns a component's per-service CAD configuration entries into editable view models and holds
 * the writer/reader flags and help text shown with them. The constructor builds the entry list
 * first, then copies the flags and gathers the legacy adapter help text for the requested
 * language. Entries that share a keyword are grouped together. A non-empty value in one of them
 * fills the mandatory entries with that keyword that are still empty. Focus on any entry is
 * forwarded through OnChanged, and the OK command raises RequestOk before requesting close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Elysium.ApplicationBase;
using Elysium.SlaveNode;
using SlaveNodeSetting.Properties;

namespace SlaveNodeSetting.ViewModel
{
    public class ComponentConfigurationViewModel : WorkspaceViewModel
    {
        private readonly CommandViewModel showHelpMessageCommandViewModel;
        private ICommand okCommand;

        public List<CadConfigurationViewModel> CadConfigurationList { get; set; }

        public bool UseWriter { get; set; }
        public bool UseReader { get; set; }

        public bool WriterSupported { get; set; }
        public bool ReaderSupported { get; set; }

        public bool UseLegacyWriter { get; set; }
        public bool UseLegacyReader { get; set; }

        /// <summary>
        /// Every legacy help text found for the constructor's language, joined with no separator;
        /// empty when none matches.
        /// </summary>
        internal string LegacyAdapterHelpMessage { get; private set; }

        /// <summary>
        /// Raised when any entry in CadConfigurationList reports focus; the sender is that entry,
        /// not this view model.
        /// </summary>
        internal event EventHandler OnChanged;

        public ComponentConfigurationViewModel(AsfalisComponent asfalisComponent, string lang)
        {
            CadConfigurationList = new List<CadConfigurationViewModel>();

            SetCadConfigurationList(asfalisComponent, lang);

            WriterSupported = asfalisComponent.WriterSupported;
            ReaderSupported = asfalisComponent.ReaderSupported;

            UseWriter = asfalisComponent.UseWriter;
            UseReader = asfalisComponent.UseReader;

            // Starts empty so the property is never null; dictionaries with no text for lang are
            // skipped, and the rest are appended in enumeration order.
            LegacyAdapterHelpMessage = "";
            foreach (var dictionary in asfalisComponent.LegacyAdapterHelpMessages)
            {
                string helpMessageForLang;
                if (dictionary.TryGetValue(lang, out helpMessageForLang))
                {
                    LegacyAdapterHelpMessage += helpMessageForLang;
                }
            }

            // The command can execute only while the component reports help messages, and this is
            // re-checked each time WPF queries CanExecute.
            showHelpMessageCommandViewModel = new CommandViewModel(
                Resources.Help,
                new RelayCommand(
                    param =>
                    {
                        ComponentConfigurationHelp.ShowHelpMessages(asfalisComponent, lang);
                    },
                    param => asfalisComponent.HasHelpMessages));
        }

        /// <summary>
        /// Rebuilds CadConfigurationList from the component's service-to-configuration map and
        /// wires each entry's events. Index values are assigned only after every entry has been
        /// placed.
        /// </summary>
        private void SetCadConfigurationList(AsfalisComponent asfalisComponent, string lang)
        {
            CadConfigurationList.Clear();

            foreach (var serviceDefinition_cadConfigurationList in asfalisComponent.ServiceToCadConfigurationList)
            {
                ServiceDefinition service = serviceDefinition_cadConfigurationList.Key;

                foreach (var configuration in serviceDefinition_cadConfigurationList.Value)
                {
                    // This is the position of the first entry that already holds this keyword, or
                    // -1. Inserting there keeps same-keyword entries next to each other: with
                    // [A(k1), B(k2)], a new C(k1) gets index 0 and the list becomes [C, A, B].
                    int index = CadConfigurationList.FindIndex(config => config.Keyword == configuration.Keyword);
                    CadConfigurationViewModel cadConfigVM;
                    // DIRECTORY and FILE entries get a browse button; any other type falls back to
                    // a plain text entry.
                    switch (configuration.CadConfig.ConfigType)
                    {
                        case CadInfo.CadConfig.Type.DIRECTORY :
                            cadConfigVM = new DirectoryCadConfigurationViewModel(configuration, service, lang);
                            break;
                        case CadInfo.CadConfig.Type.FILE :
                            cadConfigVM = new FileCadConfigurationViewModel(configuration, service, lang);
                            break;
                        default :
                            cadConfigVM = new StringCadConfigurationViewModel(configuration, service, lang);
                            break;
                    }

                    if (index < 0)
                    {
                        CadConfigurationList.Add(cadConfigVM);
                    }
                    else
                    {
                        CadConfigurationList.Insert(index, cadConfigVM);
                    }
                }
            }

            // Index is set here, after all inserts, because an insert shifts the positions of
            // later entries.
            for (int i = 0; i < CadConfigurationList.Count(); i++)
            {
                var cadConfig = CadConfigurationList[i];
                cadConfig.Index = i;

                // When an entry raises ValueModified with a non-empty value, that value is copied
                // into every mandatory entry with the same keyword that is still empty. Entries
                // that already hold a value keep it, and an empty edit copies nothing.
                cadConfig.ValueModified += (s, e) =>
                                           {
                                               CadConfigurationViewModel editedConfig = s as CadConfigurationViewModel;

                                               // We update other config. with the same keyword, if their value is empty
                                               if (editedConfig != null && !string.IsNullOrEmpty(editedConfig.Value))
                                               {
                                                   this.CadConfigurationList.ForEach(
                                                       config =>
                                                       {
                                                           if (editedConfig.Keyword == config.Keyword
                                                               && config.Mandatory
                                                               && string.IsNullOrEmpty(config.Value))
                                                           {
                                                               config.Value = editedConfig.Value;
                                                           }
                                                       });
                                               }
                                           };

                cadConfig.Focused += (s, e) =>
                                     {
                                         var handler = this.OnChanged;
                                         if (handler != null)
                                         {
                                             handler(s, e);
                                         }
                                     };
            }
        }

        public CommandViewModel ShowHelpMessageCommandViewModel
        {
            get { return showHelpMessageCommandViewModel; }
        }

        public ICommand OkCommand
        {
            get
            {
                // Created on first access and reused afterwards. RequestOk subscribers run before
                // OnRequestClose, so they see the entries' values before close is requested.
                return okCommand ?? (okCommand = new RelayCommand(param =>
                {
                    OnRequestOk();
                    this.OnRequestClose();
                }));
            }
        }

        public event EventHandler RequestOk;

        protected void OnRequestOk()
        {
            var handler = RequestOk;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
