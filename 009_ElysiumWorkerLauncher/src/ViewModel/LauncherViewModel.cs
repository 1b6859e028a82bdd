/*
 * Runs the launcher's single command-line action and collects every message as text for the
 * window. The constructor sets up a Notifier whose errors are appended to Message, together with
 * their exception message and stack trace. It exits the process if the setting utility cannot be
 * loaded. OnLoaded parses the command line and dispatches on Mode. Each action finds
 * ServiceConfig.xml, loads it and selects the node matching ListenPort, or all nodes when it is 0.
 * It then runs Worker for each selected node or rewrites a service's enable state. The window
 * reads the resulting ErrorCode when it closes, and a positive value becomes the exit code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Threading;
using System.ComponentModel;
using System.Runtime.ExceptionServices;

using Elysium.ApplicationBase;
using Elysium.Notification;

namespace Elysium.WorkerLauncher.ViewModel
{
    using Model;
    using CmdLine;
    using Elysium.SlaveNode;
    
    public sealed class LauncherViewModel : WorkspaceViewModel
    {
        public LauncherViewModel()
        {
            DisplayName = "Worker Launcher";
            ErrorCode = 0;

            _notifier = new Notifier();
            // Every Worker message and every path report reaches Message through this action,
            // including the "Use ..." lines that name the chosen files.
            _notifier.SetNotifyingErrorAction((message, ex) => 
            {
                AddMessage(message);
                if (ex != null)
                {
                    AddMessage(ex.Message);
                    AddMessage(ex.StackTrace);
                }
            });

            // The setting utility supplies SettingsDirectory, which is searched first for
            // ServiceConfig.xml and also used for the log folder. Without it the process exits
            // here, before any action runs.
            this.settingUtil = new SettingUtilityWrapper(ProductInfo.Name(), ProductInfo.ExVersion());
            if (!settingUtil.IsLoaded())
            {
                AddMessage("Could not load Setting Utility.\r\nApplication cannot run.");
                System.Environment.Exit(1);
            }
        }

        private void AddMessage(string format, params object[] args)
        {
            // The text goes through string.Format only when there are arguments, so a brace in a
            // plain message (a path, a mode, a stack trace) is kept as it is.
            string text = args.Length == 0 ? format : string.Format(format, args);
            // Message starts as null, which string concatenation treats as empty. Raising
            // PropertyChanged refreshes the bound text.
            Message = Message + text + System.Environment.NewLine;
            OnPropertyChanged("Message");
        }

        public string Message { get; private set; }
        /// <summary>
        /// Holds 0 on success or before any action runs, and otherwise 1, 2, 3 or 999.
        /// </summary>
        internal int ErrorCode { get; private set; }

        public void OnLoaded()
        {
            try
            {
                // A parse failure raises CommandLineException, which is handled below by showing
                // the help text.
                var option = CommandLine.Parse<WorkerLauncherOption>();
                // Help returns before the NoWindow check, so the window stays open to show the
                // text.
                if (option.Help)
                {
                    AddMessage(WorkerLauncherOption.HelpText);
                    return;
                }

                // Each known mode closes the window only on success, so a failure message stays on
                // screen. An unknown mode sets ErrorCode to UnknownError.
                switch (option.Mode)
                {
                    case "start":
                        ErrorCode = this.LaunchWorker(option.ListenPort, option.WorkerNum);
                        if (ErrorCode == 0)
                        {
                            CloseCommand.Execute(null);
                        }
                        break;
                    case "stop":
                        ErrorCode = this.StopWorker(option.ListenPort);
                        if (ErrorCode == 0)
                        {
                            CloseCommand.Execute(null);
                        }
                        break;
                    case "enable":
                        ErrorCode = this.EnableDisableService(option.ListenPort, option.ServiceId, true);
                        if (ErrorCode == 0)
                        {
                            CloseCommand.Execute(null);
                        }
                        break;
                    case "disable":
                        ErrorCode = this.EnableDisableService(option.ListenPort, option.ServiceId, false);
                        if (ErrorCode == 0)
                        {
                            CloseCommand.Execute(null);
                        }
                        break;
                    default:
                        AddMessage("Unknow mode : " + option.Mode);
                        ErrorCode = Error.UnknownError;
                        break;
                }

                // With NoWindow set the window closes after any outcome, including failures, so a
                // scripted run ends and passes ErrorCode out as the exit code.
                if (option.NoWindow)
                {
                    CloseCommand.Execute(null);
                }
            }
            catch (CommandLineException ex)
            {
                // A parse error leaves ErrorCode at 0 and keeps the window open with the help text
                // and the reason. The inner catch stops a failure while adding those messages from
                // escaping OnLoaded.
                try
                {
                    AddMessage(WorkerLauncherOption.HelpText);
                    AddMessage(ex.Message);
                }
                catch (Exception ex2)
                {
                    AddMessage(ex2.Message);
                }
            }
        }

        /// <summary>
        /// Turns one service on or off in the selected nodes' component settings and writes the
        /// whole config back to ServiceConfig.xml. An unmatched port selects no node, yet the file
        /// is still written and 0 is returned. Any exception gives 999.
        /// </summary>
        private int EnableDisableService(int listenPort, string serviceId, bool isEnable)
        {
            try
            {
                string serviceConfigXmlPath = this.GetServiceConfigXmlPath();
                if (serviceConfigXmlPath == null)
                {
                    AddMessage("Failed to find ServiceConfig.xml");
                    return Error.ServiceConfigXmlIsNotFound;
                }

                // The component configuration is loaded using the UI language's two-letter code,
                // such as en, and handed to the ServiceConfig loader. Start and stop pass null in
                // its place.
                var asfalisConfig = AsfalisConfigSetting.Load(this.GetAsfalisConfigSettingXmlPath(), Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
                var serviceConfig = ServiceConfig.LoadServiceConfigXml(serviceConfigXmlPath, asfalisConfig);
                var targetSlaveNodeList = new List<SlaveNode>();
                {
                    // Port 0 selects every node, the same rule that LaunchWorker and StopWorker
                    // use.
                    if (listenPort == 0)
                    {
                        targetSlaveNodeList.AddRange(serviceConfig.SlaveNodeList);
                    }
                    else
                    {
                        serviceConfig.SlaveNodeList.ForEach(slaveNode =>
                        {
                            if (slaveNode.ListenPort == listenPort)
                            {
                                targetSlaveNodeList.Add(slaveNode);
                            }
                        });
                    }
                }

                foreach (var targetSlaveNode in targetSlaveNodeList)
                {
                    // Nodes whose components do not list serviceId are left unchanged.
                    var foundComponent = targetSlaveNode.AsfalisSetting.FindAsfalisComponentByServiceId(serviceId, "");
                    if (foundComponent != null)
                    {
                        if (isEnable)
                        {
                            var service = foundComponent.ServiceList.Find(s => s.Id == serviceId);
                            // The flags are ORed in, so enabling one service never clears reader
                            // or writer use that the component already had.
                            foundComponent.UseWriter |= service.IsWriter;
                            foundComponent.UseReader |= service.IsReader;
                            targetSlaveNode.EnableAsfalisComponent(foundComponent);
                        }
                        else
                        {
                            targetSlaveNode.DisableAsfalisComponent(foundComponent);
                        }
                    }
                }

                serviceConfig.WriteXml(serviceConfigXmlPath);
                return 0;
            }
            catch (Exception ex)
            {
                AddMessage(ex.Message);
            }

            return Error.UnknownError;
        }

        /// <summary>
        /// Returns 0 on success, 1 when ServiceConfig.xml is missing, 2 when no node listens on the
        /// given port, and 3 when any worker fails or an exception occurs.
        /// </summary>
        private int LaunchWorker(int listenPort, int workerNum)
        {
            try
            {
                var serviceConfigXmlPath = this.GetServiceConfigXmlPath();
                if (serviceConfigXmlPath == null)
                {
                    this.AddMessage("Failed to find ServiceConfig.xml");
                    return Error.ServiceConfigXmlIsNotFound;
                }

                ServiceConfig serviceConfig = ServiceConfig.LoadServiceConfigXml(serviceConfigXmlPath, null);
                var slaveNodeList = serviceConfig.SlaveNodeList;
                if (listenPort != 0)
                {
                    var foundNode = slaveNodeList.Find(node => node.ListenPort == listenPort);
                    if (foundNode == null)
                    {
                        AddMessage(string.Format("Failed to find slave node with listen port {0}", listenPort));
                        return 2;
                    }

                    AddMessage(string.Format("Worker protocol version {0}", foundNode.WorkerProtocolVersion));
                    Worker worker = new Worker(foundNode, serviceConfig, this._notifier);
                    return worker.Launch(workerNum, this.GetLogDirectory()) ? 0 : 3;
                }
                else
                {
                    var result = 0;
                    // Each node runs in its own try, so one failure sets the result to 3 while the
                    // remaining nodes are still launched. With nodes A, B and C where B fails, A
                    // and C start and the result is 3.
                    slaveNodeList.ForEach(slaveNode =>
                    {
                        try
                        {
                            Worker worker = new Worker(slaveNode, serviceConfig, this._notifier);
                            if (!worker.Launch(workerNum, this.GetLogDirectory()))
                            {
                                result = 3;
                            }
                        }
                        catch (Exception ex)
                        {
                            this._notifier.NotifyError("Failed to launch worker", ex);
                            result = 3;
                        }
                    });
                    return result;
                }
            }
            catch (Exception ex)
            {
                this._notifier.NotifyError("Failed to launch worker", ex);
                return 3;
            }
        }

        /// <summary>
        /// Works like LaunchWorker and returns the same codes, but calls Stop once per node instead
        /// of Launch, so WorkerNum plays no part.
        /// </summary>
        private int StopWorker(int listenPort)
        {
            try
            {
                var serviceConfigXmlPath = this.GetServiceConfigXmlPath();
                if (serviceConfigXmlPath == null)
                {
                    this.AddMessage("Failed to find ServiceConfig.xml");
                    return Error.ServiceConfigXmlIsNotFound;
                }

                ServiceConfig serviceConfig = ServiceConfig.LoadServiceConfigXml(serviceConfigXmlPath, null);
                var slaveNodeList = serviceConfig.SlaveNodeList;
                if (listenPort != 0)
                {
                    var foundNode = slaveNodeList.Find(node => node.ListenPort == listenPort);
                    if (foundNode == null)
                    {
                        // listenPort is formatted with the invariant culture and passed as an
                        // argument, so AddMessage runs the text through string.Format.
                        AddMessage("Failed to find slave node with listen port {0}", listenPort.ToString(CultureInfo.InvariantCulture));
                        return 2;
                    }

                    Worker worker = new Worker(foundNode, serviceConfig, this._notifier);
                    return worker.Stop(this.GetLogDirectory()) ? 0 : 3;
                }
                else
                {
                    var result = 0;
                    slaveNodeList.ForEach(slaveNode =>
                    {
                        try
                        {
                            Worker worker = new Worker(slaveNode, serviceConfig, this._notifier);
                            if (!worker.Stop(this.GetLogDirectory()))
                            {
                                result = 3;
                            }
                        }
                        catch (Exception ex)
                        {
                            this._notifier.NotifyError("Failed to launch worker", ex);
                            result = 3;
                        }
                    });
                    return result;
                }
            }
            catch (Exception ex)
            {
                this._notifier.NotifyError("Failed to launch worker", ex);
                return 3;
            }
        }

        /// <summary>
        /// Points to the config folder under the install directory. Returns null when the install
        /// directory cannot be found.
        /// </summary>
        private string GetAsfalisConfigSettingXmlPath()
        {
            string installedDirectory = Worker.GetInstalledDirectory();
            if (installedDirectory == null)
            {
                AddMessage("Failed to get install directory");
                return null;
            }

            return Path.Combine(installedDirectory, "config", AsfalisConfigSetting.XmlFileName);
        }

        /// <summary>
        /// Looks for ServiceConfig.xml in three places, in order: the settings directory, the
        /// install config folder, and a WorkerNodeSetting\bin\config folder two levels above the
        /// install directory. It returns the first file that exists and reports the choice through
        /// the notifier. Null means none was found, which the callers turn into error 1.
        /// </summary>
        private string GetServiceConfigXmlPath()
        {
            string installedDirectory = Worker.GetInstalledDirectory();
            if (installedDirectory == null)
            {
                AddMessage("Failed to get install directory");
                return null;
            }

            // Passing the directory as an argument means its text is never itself parsed as a
            // format string.
            AddMessage("Installed directory : {0}", installedDirectory);
            var paths = new string[]
            {
                this.settingUtil.SettingsDirectory,
                Path.Combine(installedDirectory, "config"),
                Path.GetFullPath(Path.Combine(installedDirectory, @"..\..\WorkerNodeSetting\bin\config"))
            };
            foreach (var path in paths)
            {
                var configPath = Path.Combine(path, ServiceConfig.XmlFileName);
                if (File.Exists(configPath))
                {
                    _notifier.NotifyError("Use " + configPath, null);
                    return configPath;
                }
            }

            return null;
        }

        /// <summary>
        /// Prefers a log folder under the settings directory when that directory exists, and
        /// otherwise uses one under the install directory. Worker uses this folder only for
        /// protocol 0 scripts.
        /// </summary>
        private string GetLogDirectory()
        {
            var settingsDirectory = this.settingUtil.SettingsDirectory;
            if (settingsDirectory != null && Directory.Exists(settingsDirectory))
            {
                return Path.Combine(settingsDirectory, "log");
            }

            return Path.Combine(Worker.GetInstalledDirectory(), "log");
        }

        private readonly SettingUtilityWrapper settingUtil;
        private readonly Notifier _notifier;
    }
}
