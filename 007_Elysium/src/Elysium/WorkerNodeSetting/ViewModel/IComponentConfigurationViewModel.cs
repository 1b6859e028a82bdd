/*
 * Contract for a component configuration view model: a list of per-CAD configurations, flags for
 * whether the writer and reader are used and supported, and commands for help messages, OK and
 * close.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Elysium.ApplicationBase;

namespace Elysium.WorkerNodeSetting.ViewModel
{
    public interface IComponentConfigurationViewModel
    {
        List<CadConfigurationViewModel> CadConfigurationList { get; }

        bool UseWriter { get; }
        bool UseReader { get; }
        bool WriterSupported { get; }
        bool ReaderSupported { get; }
        CommandViewModel ShowHelpMessageCommandViewModel { get; }
        ICommand OkCommand { get; }
        ICommand CloseCommand { get; }
    }
}
