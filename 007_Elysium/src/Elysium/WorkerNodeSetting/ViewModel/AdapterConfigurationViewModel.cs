/*
 * Wraps an adapter's settings for editing. The constructor copies the adapter's reader and writer
 * flags and builds one item view model per configuration, choosing the kind by definition type. On
 * OK, the edited values and flags are copied back into the adapter. Edits also spread between
 * items that share a keyword, and a help command is exposed that can run only when the adapter has
 * help messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Elysium.ApplicationBase;
using Elysium.WorkerNodeSetting.Model;
using Elysium.WorkerNodeSetting.View;
using Prop = Elysium.WorkerNodeSetting.Properties;

namespace Elysium.WorkerNodeSetting.ViewModel
{
    public class AdapterConfigurationViewModel : ComponentConfigurationViewModel, IComponentConfigurationViewModel
    {
        private readonly AdapterConfigurable adapter;

        public AdapterConfigurationViewModel(AdapterConfigurable adapter, String lang)
        {
            this.adapter = adapter;
            this.UseWriter = adapter.UseWriter;
            this.UseReader = adapter.UseReader;
            // refrect actual directory/file existance
            CadConfigurationList =
                adapter.ConfigurationList.Select(conf => {
                    // Directory and File definitions get their own view models; every other type
                    // falls back to the string editor.
                    switch(conf.Type){
                    case Elysium.WorkerNode.ComponentConfigurationDefinitionType.Directory:
                        return new DirectoryCadConfigurationViewModel(conf, lang);
                    case Elysium.WorkerNode.ComponentConfigurationDefinitionType.File:
                        return new FileCadConfigurationViewModel(conf, lang);
                    default:
                        return new StringCadConfigurationViewModel(conf, lang);
                    }
                })
                .ToList<CadConfigurationViewModel>();

            // Search keyword that is same as edited configuration and mandatory configuration item, 
            // and set value of configuration item. 
            CadConfigurationList.ForEach(delegate(CadConfigurationViewModel configuration)
            {
                // When an item gets a non-empty value, each mandatory item with the same keyword
                // that is still empty receives that value. For example, entering a folder for a
                // writer item fills an empty mandatory reader item with the same keyword. Items
                // that already hold a value are left alone.
                configuration.ValueModified += delegate(object s, EventArgs e)
                {
                    var editedConfig = s as CadConfigurationViewModel;
                    if (editedConfig != null && !String.IsNullOrEmpty(editedConfig.Value))
                    {
                        CadConfigurationList.ForEach(delegate(CadConfigurationViewModel config)
                        {
                            if (editedConfig.Keyword == config.Keyword 
                                && config.Mandatory 
                                && String.IsNullOrEmpty(config.Value))
                            {
                                config.Value = editedConfig.Value;
                            }
                        });
                    }
                };
            });

            // Help Command
            ShowHelpMessageCommandViewModel = new CommandViewModel(Prop.Resources.Help, new RelayCommand(
                (param) => ComponentConfigurationHelp.ShowHelpMessages(this.adapter.HelpMessages, lang),
                (param) => this.adapter.HasHelpMessages
                ));
        }

        public List<CadConfigurationViewModel> CadConfigurationList { get; private set; }

        public bool UseWriter { get; set; }

        public bool UseReader { get; set; }

        public bool WriterSupported { get { return adapter.WriterSupported; } }

        public bool ReaderSupported { get { return adapter.ReaderSupported; } }

        public override CommandViewModel ShowHelpMessageCommandViewModel { get; protected set; }

        /// <summary>
        /// Each edited item is written back to the first adapter configuration with the same
        /// keyword and writer flag, and items with no match are skipped. The flags are copied
        /// before the base OK handling runs.
        /// </summary>
        protected override void OnRequestOk()
        {
            CadConfigurationList.ForEach(delegate(CadConfigurationViewModel editedConf)
            {
                var conf = adapter.ConfigurationList.FirstOrDefault(delegate(CadConfiguration c)
                {
                    return c.Keyword == editedConf.Keyword && c.IsWriter == editedConf.IsWriter;
                });
                if (conf != null)
                {
                    conf.Value = editedConf.Value;
                }
            });
            adapter.UseWriter = this.UseWriter;
            adapter.UseReader = this.UseReader;
            base.OnRequestOk();
        }

        /// <summary>
        /// Explicit interface member that exposes the base class's close command.
        /// </summary>
        ICommand IComponentConfigurationViewModel.CloseCommand => base.CloseCommand;
    }

}
