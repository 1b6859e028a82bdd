/*
 * Presents an optimizer's configuration entries as editable rows for a settings dialog and writes
 * the edited values back when OK is requested. The constructor builds one row per entry and picks
 * the row type from the entry's type. The OK handler matches each row to its entry by keyword and
 * copies the value across. The help command runs only while the optimizer reports help messages.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Elysium.ApplicationBase;
using Elysium.WorkerNodeSetting.Model;
using Elysium.WorkerNodeSetting.Properties;
using Elysium.WorkerNodeSetting.View;

namespace Elysium.WorkerNodeSetting.ViewModel {
    public class OptimizerConfigurationViewModel : ComponentConfigurationViewModel, IComponentConfigurationViewModel {
        public OptimizerConfigurationViewModel(OptimizerConfigurable optimizer, string lang) {
            this.optimizer = optimizer;
            // Directory and File entries get specialised rows, and every other type falls back to
            // a plain string row. The casts give all switch arms one type, so the lambda has a
            // single return type.
            CadConfigurationList = optimizer.ConfigurationList.Select(conf => {
                switch (conf.Type) {
                    case WorkerNode.ComponentConfigurationDefinitionType.Directory:
                        return (StringCadConfigurationViewModel)
                            new DirectoryCadConfigurationViewModel(conf, lang);
                    case WorkerNode.ComponentConfigurationDefinitionType.File:
                        return (StringCadConfigurationViewModel)
                            new FileCadConfigurationViewModel(conf, lang);
                    default:
                        return new StringCadConfigurationViewModel(conf, lang);
                }
            }).ToList<CadConfigurationViewModel>();

            // The second delegate is the can-execute check, so Help stays disabled when
            // HasHelpMessages is false.
            ShowHelpMessageCommandViewModel = new CommandViewModel(Resources.Help,
                new RelayCommand(_ => ComponentConfigurationHelp.ShowHelpMessages(optimizer.HelpMessages, lang), _ =>
                    optimizer.HasHelpMessages));
        }

        public List<CadConfigurationViewModel> CadConfigurationList { get; private set; }

        public bool UseWriter { get; set; }
        public bool UseReader { get; set; }

        /// <summary>
        /// Writing is reported as unsupported whatever UseWriter holds, and ReaderSupported does
        /// the same for reading.
        /// </summary>
        public bool WriterSupported => false;

        public bool ReaderSupported => false;

        public override CommandViewModel ShowHelpMessageCommandViewModel { get; protected set; }

        protected override void OnRequestOk() {
            foreach (var editedConf in CadConfigurationList) {
                // The first entry with the same keyword wins, and a row whose keyword matches no
                // entry is skipped. Values are copied before the base handler runs.
                var c = optimizer.ConfigurationList.FirstOrDefault(conf => conf.Keyword == editedConf.Keyword);
                if (c != null)
                    c.Value = editedConf.Value;
            }
            base.OnRequestOk();
        }

        ICommand IComponentConfigurationViewModel.CloseCommand => CloseCommand;

        private readonly OptimizerConfigurable optimizer;
    }
}
