/*
 * Starts or stops the worker processes of one slave node by running a batch script found relative
 * to the install directory. The node's WorkerProtocolVersion picks the script and its argument
 * style. Version 0 passes the listen port plus start or stop, and sets the config and log
 * directories as environment variables. Version 1 passes the ServiceConfig XML path and the port
 * as switches. Each process starts minimized without the shell, its handle is disposed at once,
 * and it counts as a success if it had not exited when checked. The view model also uses
 * GetInstalledDirectory to locate its config files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

using Elysium.SlaveNode;

using Elysium.Notification;

namespace Elysium.WorkerLauncher.Model
{
    internal class Worker
    {
        /// <summary>
        /// Holds three things: the node to act on, the loaded config whose XmlPath goes to the
        /// scripts, and the notifier that receives every error and path message.
        /// </summary>
        public Worker(Elysium.SlaveNode.SlaveNode slaveNode, ServiceConfig serviceConfig, Notifier notifier)
        {
            _slaveNode = slaveNode;
            _serviceConfig = serviceConfig;
            _notifier = notifier;
        }

        /// <summary>
        /// Starts workerNum processes one after another and returns true only if each was still
        /// running right after its start. A missing script returns false at once, and so does an
        /// unknown version. Processes already started in earlier iterations keep running. With
        /// workerNum 0 the loop never runs, and All over the empty list gives true.
        /// </summary>
        public bool Launch(int workerNum, string logDirectory = null)
        {
            var results = new List<bool>();
            for (int i = 0; i < workerNum; i++)
            {
                ProcessStartInfo psinfo = null;
                var version = _slaveNode.WorkerProtocolVersion;
                switch (version)
                {
                    case 0:
                        {
                            var path = GetStartSlaveNodeBatPath();
                            if (path == null)
                            {
                                _notifier.NotifyError("Failed to find start-worker-node.bat", null);
                                return false;
                            }

                            // For port 59859 the script gets the arguments "59859 start".
                            psinfo = new ProcessStartInfo(path)
                            {
                                UseShellExecute = false,
                                Arguments = string.Format("{0} start", this._slaveNode.ListenPort),
                            };
                            SetDirectoryAsEnv(psinfo, logDirectory);
                        }
                        break;
                    case 1:
                        {
                            var path = GetStartWorkerBatPath();
                            if (path == null)
                            {
                                _notifier.NotifyError("Failed to find start-worker.bat", null);
                                return false;
                            }

                            // For XmlPath P and port 59859 this gives -c"P" -p59859. The first
                            // worker gets no -g switch, and every later one gets a freshly
                            // generated GUID.
                            var arg = string.Format("-c\"{0}\" -p{1}", this._serviceConfig.XmlPath, this._slaveNode.ListenPort);
                            if (i > 0)
                            {
                                arg += string.Format(" -g{0}", System.Guid.NewGuid());
                            }
                            psinfo = new ProcessStartInfo(path)
                            {
                                Arguments = arg,
                                UseShellExecute = false
                            };
                            psinfo.EnvironmentVariables["ELY_RUBY_VERSION"] = "193";
                        }
                        break;
                    // There is no return here, so psinfo stays null and the check below reports a
                    // second error and returns false.
                    default:
                        _notifier.NotifyError(string.Format("Unknow worker protocol version {0}", this._slaveNode.WorkerProtocolVersion), null);
                        break;
                }

                if (psinfo == null)
                {
                    _notifier.NotifyError("Failed to create process start information", null);
                    return false;
                }

                psinfo.WindowStyle = ProcessWindowStyle.Minimized;
                // Disposing the Process only releases its handle; the started script keeps
                // running. HasExited is read immediately, so a script that ends a moment later
                // still counts as started.
                using (var p = Process.Start(psinfo))
                {
                    results.Add(p != null && !p.HasExited);
                }
            }

            return results.All(result => result);
        }

        /// <summary>
        /// Runs the stop form of the node's script once. The result only tells whether that process
        /// was still running right after it started.
        /// </summary>
        public bool Stop(string logDirectory = null)
        {
            ProcessStartInfo psinfo = null;
            var version = _slaveNode.WorkerProtocolVersion;
            switch (version)
            {
                case 0:
                    {
                        var path = GetStartSlaveNodeBatPath();
                        if (path == null)
                        {
                            _notifier.NotifyError("Failed to find start-worker-node.bat", null);
                            return false;
                        }

                        psinfo = new ProcessStartInfo(path)
                        {
                            UseShellExecute = false,
                            Arguments = string.Format("{0} stop", this._slaveNode.ListenPort),
                        };
                        // Only protocol 0 gets the directory variables. The version 1 call below
                        // gets the -t switch instead and no variables.
                        SetDirectoryAsEnv(psinfo, logDirectory);
                    }
                    break;
                case 1:
                    {
                        var path = GetStartWorkerBatPath();
                        if (path == null)
                        {
                            _notifier.NotifyError("Failed to find start-worker.bat", null);
                            return false;
                        }

                        var arg = string.Format("-c\"{0}\" -p{1} -t", this._serviceConfig.XmlPath, this._slaveNode.ListenPort);
                        psinfo = new ProcessStartInfo(path)
                        {
                            Arguments = arg,
                            UseShellExecute = false
                        };
                    }
                    break;
                default:
                    _notifier.NotifyError(string.Format("Unknow worker protocol version {0}", this._slaveNode.WorkerProtocolVersion), null);
                    // Unlike Launch, an unknown version returns here, so psinfo is never null
                    // below.
                    return false;
            }

            psinfo.WindowStyle = ProcessWindowStyle.Minimized;
            using (var p = Process.Start(psinfo))
            {
                return p != null && !p.HasExited;
            }
        }

        /// <summary>
        /// Gives the protocol 0 script the folder that holds the ServiceConfig XML and, when a log
        /// directory is given, the folder for logs.
        /// </summary>
        private void SetDirectoryAsEnv(ProcessStartInfo psinfo, string logDirectory)
        {
            psinfo.EnvironmentVariables.Add("ELY_CANVAS_CONFIG_DIR", Path.GetDirectoryName(this._serviceConfig.XmlPath));
            if (logDirectory != null)
            {
                psinfo.EnvironmentVariables.Add("ELY_CANVAS_LOG_DIR", logDirectory);
            }
        }

        /// <summary>
        /// Tries install\bin first, then a canvas\bin folder four levels above the install
        /// directory. The first file that exists wins, and its path is reported through the
        /// notifier. Null means neither exists.
        /// </summary>
        private string GetStartWorkerBatPath()
        {
            var installedDirectory = GetInstalledDirectory();

            var path = Path.Combine(installedDirectory, @"bin", "start-worker.bat");
            if (File.Exists(path))
            {
                this._notifier.NotifyError("Use " + path, null);
                return path;
            }

            path = Path.Combine(installedDirectory, @"..\..\..\..\canvas\bin", "start-worker.bat");
            if (File.Exists(path))
            {
                this._notifier.NotifyError("Use " + path, null);
                return path;
            }

            return null;
        }

        /// <summary>
        /// Uses the same search as GetStartWorkerBatPath, but the fallback is start-server.bat in a
        /// canvas\bin folder five levels up. The returned file name can therefore differ from the
        /// one named in the caller's error message.
        /// </summary>
        private string GetStartSlaveNodeBatPath()
        {
            var installedDirectory = GetInstalledDirectory();

            var path = Path.Combine(installedDirectory, @"bin", "start-worker-node.bat");
            if (File.Exists(path))
            {
                _notifier.NotifyError("Use " + path, null);
                return path;
            }

            path = Path.Combine(installedDirectory, @"..\..\..\..\..\canvas\bin", "start-server.bat");
            if (File.Exists(path))
            {
                _notifier.NotifyError("Use " + path, null);
                return path;
            }

            return null;
        }

        /// <summary>
        /// Returns the parent of the folder that holds the executing assembly, for example X for
        /// X\bin\WorkerLauncher.exe. Returns null if the assembly location has no directory.
        /// </summary>
        public static string GetInstalledDirectory()
        {
            var executingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (executingDir != null)
            {
                return Path.GetDirectoryName(executingDir);
            }
            return null;
        }

        private readonly Elysium.SlaveNode.SlaveNode _slaveNode;
        private readonly ServiceConfig _serviceConfig;
        private readonly Notifier _notifier;
    }
}
