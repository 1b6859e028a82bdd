/*
 * Backs the worker-node settings dialog: it holds the list of worker node view models, the
 * selected node and the common configuration, and routes user actions to MainController for
 * creating, duplicating, importing and saving, to IWorkerNodeController for starting and stopping
 * nodes, and to IWindowsServiceController for the service. Dialogs and messages arrive as injected
 * delegates. Edits such as adding, removing, enabling or configuring set Edited, which marks the
 * title; a successful Save or Import clears it. Nodes start status polling when they enter the
 * list and stop it when removed, when an import replaces them, or when Close runs.
 */
using Elysium.ApplicationBase;
using Elysium.WorkerNode;
using Elysium.WorkerNode.ServiceConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Elysium.WorkerNodeSetting.ViewModel
{
    public class MainDialogViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Save acts only on Abort (stop) and Retry (ask again); Ignore, and any other value, goes
        /// on to save.
        /// </summary>
        public enum ConfirmationResult
        {
            Abort = 3,
            Retry = 4,
            Ignore = 5
        }

        /// <summary>
        /// Pause between service state checks in RunAsService and StopAsService, in milliseconds.
        /// </summary>
        private static readonly int intervalMilliseconds = 5000;

        private readonly MainController mainController;
        private readonly IWorkerNodeController workerNodeController;
        private readonly IWindowsServiceController serviceController;
        private readonly ILogViewer logViewer;
        private readonly string originalTitle;
        private readonly string logFolder;
        /// <summary>
        /// The dialog delegates receive a fresh copy of a settings view model; the caller reads its
        /// IsCanceled as soon as the delegate returns, so the dialog must be finished by then.
        /// </summary>
        private readonly Action<LogonUserSettingViewModel> registerAsService;
        private readonly Action<WorkerConfigurationViewModel> configureCommon;
        private readonly Func<ConfirmationResult> funcOnNotConfiguredMandatoryItemFound;
        private readonly Action actionWhenModuleFolderNotConfigured;
        private readonly Func<string, bool> confirmWithMessage;
        private readonly Action<string> showInfo;
        private readonly Action<string> showError;
        private readonly Action<string> updateLanguage;
        private readonly StatusBarViewModel statusBarViewModel;

        /// <summary>
        /// Replaced, not edited in place, when the common settings dialog is accepted or a file is
        /// imported.
        /// </summary>
        private WorkerConfigurationViewModel workerConfigurationViewModel;
        /// <summary>
        /// Last accepted logon setting, used to seed the next service registration dialog.
        /// </summary>
        private LogonUserSettingViewModel logonUserSettingViewModel;

        public IList<WorkerNodeViewModel> WorkerNodeList { get; private set; }

        public WorkerNodeViewModel SelectedWorkerNode { get; private set; }

        public MainDialogViewModel(MainController mainController, IWorkerNodeController workerNodeController,
            IWindowsServiceController serviceController, IList<WorkerNodeViewModel> workerNodeList, WorkerConfigurationViewModel workerConfigurationViewModel, 
            LogonUserSettingViewModel logonUserSettingViewModel,
            StatusBarViewModel statusBarViewModel, ILogViewer logViewer, string originalTitle, string logFolder,
            Action<LogonUserSettingViewModel> registerAsService, Action<WorkerConfigurationViewModel> configureCommon,
            Func<ConfirmationResult> funcOnNotConfiguredMandatoryItemFound,
            Action actionWhenModuleFolderNotConfigured,
            Func<string, bool> confirmWithMessage,
            Action<string> showInfo, Action<string> showError, Action<string> updateLanguage)
        {
            this.mainController = mainController;
            this.workerNodeController = workerNodeController;
            this.serviceController = serviceController;
            // Assigns the list and starts status polling on each node before the remaining fields
            // are set; it touches only WorkerNodeList.
            UpdateWorkerNodeList(workerNodeList);
            this.workerConfigurationViewModel = workerConfigurationViewModel;
            this.logonUserSettingViewModel = logonUserSettingViewModel;
            this.statusBarViewModel = statusBarViewModel;
            this.logViewer = logViewer;
            this.originalTitle = originalTitle;
            this.logFolder = logFolder;
            this.registerAsService = registerAsService;
            this.configureCommon = configureCommon;
            this.funcOnNotConfiguredMandatoryItemFound = funcOnNotConfiguredMandatoryItemFound;
            this.actionWhenModuleFolderNotConfigured = actionWhenModuleFolderNotConfigured;
            this.confirmWithMessage = confirmWithMessage;
            this.showInfo = showInfo;
            this.showError = showError;
            this.updateLanguage = updateLanguage;

            // All is also true for an empty list, so a dialog with no nodes shows the import
            // suggestion too.
            if (WorkerNodeList.All(wn => wn.Initial))
            {
                showInfo(string.Format(Properties.Resources.ImportSuggestion, Parser.XmlFileName));
            }
        }

        /// <summary>
        /// Wires the dependencies: it initializes MainController for the node list and common
        /// configuration, builds the WorkerNodeController around a launcher for the install folder,
        /// starts with an empty logon setting, and maps language changes onto
        /// settingUtility.Language.
        /// </summary>
        public static MainDialogViewModel Create(MainController mainController, string windowTitle,
            InitialConfig initialConfig, ISettingUtility settingUtility,
            ILogViewer logViewer, IWindowsServiceController serviceController,
            Action<LogonUserSettingViewModel> registerAsService, Action<WorkerConfigurationViewModel> configureCommon,
            Func<ConfirmationResult> funcOnNotConfiguredMandatoryItemFound,
            Action actionWhenModuleFolderNotConfigured,
            Func<string, bool> confirmWithMessage,
            Action<string> showInfo, Action<string> showError)
        {
            var statusBarViewModel = new StatusBarViewModel();

            (var workerNodeList, var workerConfigurationViewModel) = mainController.Initialize(out var initErrorMessage);
            // An initialization error is shown in the status bar, but creation continues with
            // whatever Initialize returned.
            if (!string.IsNullOrEmpty(initErrorMessage))
            {
                statusBarViewModel.Text = initErrorMessage;
            }

            var workerNodeControllerImp = new WorkerNodeController(statusBarViewModel,
                WorkerLauncher.Create(initialConfig.InstallFolder, settingUtility), showError
                );

            return new MainDialogViewModel(mainController, workerNodeControllerImp, serviceController,
                workerNodeList, workerConfigurationViewModel,new LogonUserSettingViewModel(serviceController, showInfo, showError), 
                statusBarViewModel, logViewer, windowTitle, initialConfig.LogFolder,
                registerAsService, configureCommon,
                funcOnNotConfiguredMandatoryItemFound,
                actionWhenModuleFolderNotConfigured,
                confirmWithMessage,
                showInfo, showError,
                language => settingUtility.Language = language);
        }
        #region ISavable
        private bool editedNotSaved = false;
        /// <summary>
        /// Raises a change for Title, not Edited, because Title is derived from this flag; with
        /// originalTitle 'Settings', true gives '* Settings'.
        /// </summary>
        public bool Edited
        {
            get => editedNotSaved;
            set
            {
                if (editedNotSaved != value)
                {
                    editedNotSaved = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public string Title => (Edited ? "* " : "") + originalTitle;

        public StatusBarViewModel StatusBarViewModel => statusBarViewModel;

        /// <summary>
        /// Saves the log viewer state and then stops every node's polling, blocking until all have
        /// stopped.
        /// </summary>
        public void Close()
        {
            logViewer.Save();
            StopStatusCheck();
        }


        #endregion
        public void ChangeWorkerNodeSelection(string guid)
        {
            SelectedWorkerNode = WorkerNodeList.FirstOrDefault(wn => wn.Guid == guid);
            statusBarViewModel.Text = string.Format(Properties.Resources.EditingWorkerNodeSetting, SelectedWorkerNode.ListenPort.ToString());
        }

        /// <summary>
        /// Returns quietly when nothing is selected or the log file does not exist yet; a failure
        /// to open the viewer goes to the status bar instead of propagating.
        /// </summary>
        public void OpenSelectedWorkerNodeLog()
        {
            if (SelectedWorkerNode is null)
            {
                return;
            }

            var path = GetWorkerNodeLogPath(SelectedWorkerNode);
            if (!System.IO.File.Exists(path))
            {
                return;
            }
            try
            {
                logViewer.Open(path);
            }
            catch (Exception e)
            {
                statusBarViewModel.Text = e.Message;
            }
        }

        public void UpdateModuleFolder(string moduleFolderPath)
        {
            SelectedWorkerNode.ModuleFolder = moduleFolderPath;
        }

        public void UpdateCustomComponentFolder(string customComponentFolderPath)
        {
            SelectedWorkerNode.CustomFolder = customComponentFolderPath;
        }
        public void UpdateLogLevel(string newLevel)
        {
            SelectedWorkerNode.LogLevel = newLevel;
        }

        public void UpdateLanguage(string language)
        {
            updateLanguage(language);
        }

        /// <summary>
        /// The new node gets a port one above the highest in use; AddWorkerNode marks the dialog
        /// edited and starts the node's polling.
        /// </summary>
        public WorkerNodeViewModel AddNewNode()
        {
            var node = mainController.CreateNewNode(CreateNextListenPort());
            AddWorkerNode(node);
            return node;
        }

        /// <summary>
        /// Same as AddNewNode but copies the selected node's settings; returns null when nothing is
        /// selected.
        /// </summary>
        public WorkerNodeViewModel DuplicateSelectedNode()
        {
            if (SelectedWorkerNode is null)
            {
                return null;
            }
            var newNode = mainController.DuplicateFrom(SelectedWorkerNode, CreateNextListenPort());
            AddWorkerNode(newNode);
            return newNode;
        }

        /// <summary>
        /// Edits a copy built from the current common settings so that a canceled dialog leaves
        /// them untouched; only on acceptance is the copy kept, its log viewer path applied and the
        /// dialog marked edited.
        /// </summary>
        public void OnClickCommonConfiguration()
        {
            var userInteraction = new UserInteraction()
            {
                HeadlessMode = false
            };
            var resultCommonConfigSetting = new WorkerConfigurationViewModel(workerConfigurationViewModel, userInteraction);
            configureCommon(resultCommonConfigSetting);
            if (!resultCommonConfigSetting.IsCanceled)
            {
                workerConfigurationViewModel = resultCommonConfigSetting;
                logViewer.Path = resultCommonConfigSetting.LogViewerPath;
                Edited = true;
            }
        }

        /// <summary>
        /// Unsaved edits are saved first, with the mandatory-item check, so nodes start from what
        /// is on screen; if that save fails or is aborted, no node starts. The start calls are
        /// issued one after another without awaiting.
        /// </summary>
        public void OnClickStartAll()
        {
            if (Edited && !Save(false))
            {
                return;
            }

            foreach (WorkerNodeViewModel wn in WorkerNodeList)
            {
                workerNodeController.StartAsync(wn.WorkerNodeStatus);
            }
        }

        /// <summary>
        /// Stopping needs no save; each stop is issued without awaiting.
        /// </summary>
        public void OnClickStopAll()
        {
            foreach (WorkerNodeViewModel wn in WorkerNodeList)
            {
                workerNodeController.StopAsync(wn.WorkerNodeStatus);
            }
        }

        public void OnClickStart()
        {
            if (Edited && !Save(false))
            {
                return;
            }

            workerNodeController.StartAsync(SelectedWorkerNode.WorkerNodeStatus);
        }
        public void OnClickStop()
        {
            workerNodeController.StopAsync(SelectedWorkerNode.WorkerNodeStatus);
        }

        /// <summary>
        /// With no edits it returns true without asking; otherwise both the confirmation and the
        /// save must succeed.
        /// </summary>
        public bool OnClickOk()
        {
            if (Edited)
            {
                if (!confirmWithMessage(Properties.Resources.DoYouWantToSaveConfigurationAndExit))
                {
                    return false;
                }
                if (!Save(false))
                {

                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only asks when there are edits; nothing is saved or reverted here.
        /// </summary>
        public bool OnClickCancel()
        {
            if (Edited)
            {
                if (!confirmWithMessage(Properties.Resources.DoYouWantToCancelConfiguration))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Asks even when nothing was edited; the result is Save's.
        /// </summary>
        public bool OnClickApply()
        {
            if (!confirmWithMessage(Properties.Resources.DoYouWantToSaveConfiguration))
            {
                return false;
            }
            return Save(false);
        }

        /// <summary>
        /// A dropped file is imported with skipInvokingInvalid set to true, unlike the default for
        /// Import.
        /// </summary>
        public void OnDropFile(string filePath)
        {
            Import(filePath, true);
        }

        /// <summary>
        /// Marks the dialog edited even when the list is empty or nothing changes.
        /// </summary>
        public void EnableComponents(IEnumerable<string> componentDefinitionNames)
        {
            foreach (string definitionName in componentDefinitionNames){
                SelectedWorkerNode.Enable(definitionName);
            }
            Edited = true;
        }

        public void DisableComponent(List<string> componentDefinitionNames)
        {
            foreach(string definitionName in componentDefinitionNames)
            {
                SelectedWorkerNode.Disable(definitionName);
            }
            Edited = true;
        }

        /// <summary>
        /// Configure reports whether anything changed; Edited is only ever raised here, so an
        /// unchanged dialog cannot clear earlier unsaved edits.
        /// </summary>
        public void ShowSettingCadInfoDialog(string componentDefinitionId)
        {
            bool changed = SelectedWorkerNode.Configure(componentDefinitionId);

            if (!Edited)
            {
                Edited = changed;
            }
        }

        /// <summary>
        /// Looks the node up by listen port, so the first node with that port is the one removed.
        /// </summary>
        public void DeleteWorkerNode(int listenPort)
        {
            var node = WorkerNodeList.FirstOrDefault(wn => wn.ListenPort == listenPort);
            RemoveWorkerNode(node);
            statusBarViewModel.Text = string.Format(Properties.Resources.NodeDeleted, listenPort.ToString());
        }

        /// <summary>
        /// Any import message is treated as failure, and the current nodes are kept. On success the
        /// old nodes stop polling, the list is replaced and the unsaved flag is cleared, because the
        /// screen now matches the file.
        /// </summary>
        public bool Import(string filePath, bool skipInvokingInvalid = false)
        {
            var (newNodes, newCommonConfig) = mainController.Import(filePath, skipInvokingInvalid,out var importMessage);
            if (!string.IsNullOrEmpty(importMessage))
            {
                statusBarViewModel.Text = importMessage;
                return false;
            }
            // Old nodes stop polling before the list is replaced; in the other order the new nodes
            // would be stopped and the old ones would keep polling.
            StopStatusCheck();
            UpdateWorkerNodeList(newNodes);
            workerConfigurationViewModel = newCommonConfig;
            Edited = false;
            return true;
        }

        public void ToggleComponentVisibility(bool visibleInstalledOnly)
        {
            if (SelectedWorkerNode is null)
            {
                return;
            }
            else if (visibleInstalledOnly)
            {
                SelectedWorkerNode.ShowOnlyInstalledComponents();
            }
            else
            {
                SelectedWorkerNode.ShowAll();
            }
        }

        /// <summary>
        /// A missing or empty module folder only triggers the notification callback; the reload and
        /// the visibility filter still run afterwards.
        /// </summary>
        public void UpdateSelectableComponents(bool visibleInstalledOnly)
        {
            if (SelectedWorkerNode is null)
            {
                return;
            }

            var moduleFolder = SelectedWorkerNode.ModuleFolder;
            if (string.IsNullOrEmpty(moduleFolder) || !System.IO.Directory.Exists(moduleFolder))
            {
                actionWhenModuleFolderNotConfigured();
            }
            SelectedWorkerNode.Reload();

            ToggleComponentVisibility(visibleInstalledOnly);
        }

        public bool EditCadInfoButtonClickable(IEnumerable<string> componentDefinitionIdList)
        {
            return SelectedWorkerNode.CadInfoEditable(componentDefinitionIdList);
        }

        /// <summary>
        /// Refuses when the service already exists. The dialog works on a copy seeded with the last
        /// accepted user, and the copy replaces it only if not canceled. InstallLogDir is set
        /// before the dialog runs, so it is in place for a registration made from that dialog.
        /// </summary>
        public void RegisterAsService()
        {
            if (serviceController.Exists())
            {
                showError(Properties.Resources.ServiceAlreadyRegistered);
                return;
            }

            var setting = new LogonUserSettingViewModel(serviceController, showInfo, showError, logonUserSettingViewModel);
            serviceController.InstallLogDir = logFolder;
            registerAsService(setting);
            if (!setting.IsCanceled)
            {
                logonUserSettingViewModel = setting;
            }
        }

        /// <summary>
        /// Checks in order that the service is registered and not running; only then is it deleted,
        /// with the log folder set first as in registration.
        /// </summary>
        public void DeleteAsService()
        {
            if (!serviceController.Exists())
            {
                showError(Properties.Resources.ServiceNotRegistered);
                return;
            }

            if (serviceController.IsRunning())
            {
                showError(Properties.Resources.ServiceRunning);
                return;
            }

            serviceController.InstallLogDir = logFolder;
            if (serviceController.Delete())
            {
                showInfo(Properties.Resources.SucceededDeletingService);
            }
            else
            {
                showError(Properties.Resources.FailedToDeleteService);
            }
        }

        /// <summary>
        /// async void, so callers cannot await or observe it. The checks run on the calling thread:
        /// the service must exist, every local node must be stopped and
        /// MainController.DriveMountable must hold. Starting and waiting run on a thread-pool
        /// thread, polling every intervalMilliseconds until the service is running or has stopped,
        /// so the messages are shown from that thread.
        /// </summary>
        public async void RunAsService()
        {
            if (!serviceController.Exists())
            {
                showError(Properties.Resources.ServiceNotRegistered);
                return;
            }
            if (!AllNodesStopped())
            {
                showError(Properties.Resources.AlreadyStartNode);
                return;
            }
            if (!mainController.DriveMountable)
            {
                showError(Properties.Resources.FileServerNotConfigured);
                return;
            }

            await Task.Run(() =>
            {
                if (!serviceController.Start())
                {
                    showError(Properties.Resources.FailedToRunService);
                    return;
                }

                while (!serviceController.IsRunning() && !serviceController.HasStopped())
                {
                    Thread.Sleep(intervalMilliseconds);
                }

                // Running wins if both checks pass; a service that reached the stopped state
                // during startup is reported as failed.
                if (serviceController.IsRunning())
                {
                    showInfo(Properties.Resources.SucceededRunningService);
                }
                else
                {
                    showError(Properties.Resources.FailedToRunService);
                }
            });
        }

        /// <summary>
        /// Like RunAsService, it cannot be awaited and polls on a thread-pool thread; success is
        /// reported only after HasStopped becomes true.
        /// </summary>
        public async void StopAsService()
        {
            if (!serviceController.Exists())
            {
                showError(Properties.Resources.ServiceNotRegistered);
                return;
            }

            await Task.Run(() =>
            {
                if (serviceController.Stop())
                {
                    while (!serviceController.HasStopped())
                    {
                        System.Threading.Thread.Sleep(intervalMilliseconds);
                    }
                    showInfo(Properties.Resources.SucceededStoppingService);
                }
                else
                {
                    showError(Properties.Resources.FailedToStopService);
                }
            });
        }

        public void MakeEdited()
        {
            Edited = true;
        }

        /// <summary>
        /// Keeps the given list instance itself, so later adds and removes change the caller's list
        /// too; every node in it starts polling.
        /// </summary>
        private void UpdateWorkerNodeList(IList<WorkerNodeViewModel> wnList)
        {
            WorkerNodeList = wnList;
            foreach (var wn in WorkerNodeList)
            {
                wn.StartStatusCheck();
            }
        }

        private void AddWorkerNode(WorkerNodeViewModel wn)
        {
            WorkerNodeList.Add(wn);
            Edited = true;
            wn.StartStatusCheck();
        }

        private void RemoveWorkerNode(WorkerNodeViewModel wn)
        {
            wn.StopStatusCheck();
            WorkerNodeList.Remove(wn);
            Edited = true;
        }

        /// <summary>
        /// Retry calls Save again with the check still on, so the prompt repeats until every
        /// mandatory item is set or the user picks Abort or Ignore; Ignore saves as is. On an
        /// exception the message goes to the status bar and Edited stays true.
        /// </summary>
        private bool Save(bool skipConfirmation = false)
        {
            if (!skipConfirmation)
            {
                if (WorkerNodeList.Any(wn => !wn.AreAllMandatoryConfigurationsConfigured))
                {
                    var result = funcOnNotConfiguredMandatoryItemFound();
                    switch (result)
                    {
                        case ConfirmationResult.Abort:
                            return false;
                        case ConfirmationResult.Retry:
                            return Save();
                        default:
                            break;
                    }
                }
            }
            try
            {
                mainController.Save(WorkerNodeList, workerConfigurationViewModel);
                Edited = false;
                statusBarViewModel.Text = string.Format(Properties.Resources.ConfigurationSaved, Parser.XmlFileName);
            }
            catch (Exception e)
            {
                statusBarViewModel.Text = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each node stops on its own thread-pool task and the call blocks until all have finished;
        /// with no list assigned it does nothing.
        /// </summary>
        private void StopStatusCheck()
        {
            if (WorkerNodeList != null)
            {
                Task.WhenAll(WorkerNodeList.Select(wn => Task.Factory.StartNew(() => wn.StopStatusCheck()))).Wait();
            }
        }

        /// <summary>
        /// Per-node log name, e.g. port 8000 gives worker_node_8000.log inside logFolder.
        /// </summary>
        private string GetWorkerNodeLogPath(WorkerNodeViewModel workerNode)
        {
            return System.IO.Path.Combine(logFolder, $"worker_node_{workerNode.ListenPort}.log");
        }

        /// <summary>
        /// True for an empty list.
        /// </summary>
        private bool AllNodesStopped()
        {
            return WorkerNodeList.All(wn => wn.WorkerNodeStatus.IsStopped);
        }

        /// <summary>
        /// One above the highest port in use, so gaps are not reused: ports 8000 and 8003 give
        /// 8004; an empty list gets MainController.DefaultListenPort.
        /// </summary>
        private int CreateNextListenPort()
        {
            return WorkerNodeList.Any() ? WorkerNodeList.Select(wn => wn.ListenPort).Max() + 1 : MainController.DefaultListenPort;
        }
    }
}
