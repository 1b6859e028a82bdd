/*
 * Installs, removes, starts, stops and queries this product's Windows service. Registration and
 * removal run installutil.exe from the .NET Framework v4.0.30319 folder against the service
 * executable in this assembly's directory. Start and stop run sc.exe with the service name, and
 * state queries read the Win32_Service class through WMI. Each command starts a child process with
 * the runas verb and waits for it to finish. It reports success only on exit code 0, and any
 * exception becomes false. The window handle given to the constructor parents the error dialogs of
 * those processes.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Management;
using System.Reflection;
using System.Text;

using Elysium.WorkerNode;

namespace Elysium.WorkerNodeSetting {
    public class WindowsServiceController : IWindowsServiceController {
        private readonly IntPtr handle;

        public WindowsServiceController(IntPtr handle) {
            this.handle = handle;
        }

        /// <summary>
        /// This folder holds the install log and is also passed as InstallUtil's state directory.
        /// When it is null or empty, no log path is built.
        /// </summary>
        public string InstallLogDir { set; get; }

        public bool Register(string username, string password) {
            return CallInstallUtil(false, username, password);
        }

        public bool Delete() {
            return CallInstallUtil(true);
        }

        public bool Exists() {
            return (GetService() != null);
        }

        public bool IsRunning() {
            var service = GetService();
            // State is compared with the exact WMI strings, so a transitional state such as "Start
            // Pending" makes both IsRunning and HasStopped return false.
            return (service != null) && (service["State"].ToString() == "Running");
        }

        public bool HasStopped() {
            var service = GetService();
            return (service != null) && (service["State"].ToString() == "Stopped");
        }

        public bool Start() {
            return CallSc("start", string.Format("\"{0}\"", ServiceName));
        }

        public bool Stop() {
            return CallSc("stop", string.Format("\"{0}\"", ServiceName));
        }

        /// <summary>
        /// Credentials are added only when installing, and only when both username and password are
        /// non-empty.
        /// </summary>
        private bool CallInstallUtil(bool isUninstall, string username = null, string password = null) {
            try {
                using (var installUtilProcess = new Process()) {
                    var startInfo = installUtilProcess.StartInfo;
                    startInfo.FileName = Path.Combine(@"C:\Windows\Microsoft.NET\Framework\v4.0.30319", "installutil.exe");
                    startInfo.CreateNoWindow = true;
                    startInfo.Verb = "runas";
                    startInfo.ErrorDialog = true;
                    startInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                    // An empty InstallLogDir makes InstallLogPath empty, so /LogFile="" is passed.
                    // The folders are quoted so a trailing backslash cannot escape the closing
                    // quote. The options must come before the assembly name.
                    var args = string.Format("/LogFile={0} /InstallStateDir={1} {2}", QuoteArgument(InstallLogPath), QuoteArgument(InstallLogDir), ServiceExeName);
                    if (isUninstall) {
                        args = "/uninstall " + args;
                    }
                    else if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password)) {
                        // Credentials are prepended, so the final order is /username, /password,
                        // /LogFile, /InstallStateDir and then the executable name.
                        args = string.Format("/username={0} /password={1} {2}", QuoteArgument(username), QuoteArgument(password), args);
                    }
                    startInfo.Arguments = args;
                    startInfo.ErrorDialogParentHandle = handle;

                    installUtilProcess.Start();
                    installUtilProcess.WaitForExit();

                    // Only exit code 0 counts as success. A nonzero exit, or any exception such as
                    // a failed launch, ends in false.
                    if (installUtilProcess.ExitCode == 0) {
                        return true;
                    }
                }
            }
            catch {
            }

            return false;
        }

        /// <summary>
        /// Wraps a value in double quotes using the Windows command-line escaping rules.
        /// Backslashes stay as they are unless they precede a quote or the closing quote, in which
        /// case they are doubled. For example, C:\logs\ becomes "C:\logs\\", a"b becomes "a\"b",
        /// and null becomes an empty pair of quotes.
        /// </summary>
        private static string QuoteArgument(string value) {
            var builder = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var ch in value ?? "") {
                if (ch == '\\') {
                    backslashes++;
                    continue;
                }
                if (ch == '"') {
                    // A run of n backslashes before a quote becomes 2n+1 backslashes: 2n of them
                    // yield n literal backslashes, and the last escapes the quote.
                    builder.Append('\\', backslashes * 2 + 1);
                }
                else {
                    builder.Append('\\', backslashes);
                }
                backslashes = 0;
                builder.Append(ch);
            }
            // Trailing backslashes are doubled so that they cannot escape the closing quote.
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }

        private bool CallSc(string verb, string arguments) {
            try {
                using (var scProcess = new Process()) {
                    var startInfo = scProcess.StartInfo;
                    startInfo.FileName = "sc.exe";
                    startInfo.CreateNoWindow = true;
                    startInfo.UseShellExecute = true;
                    startInfo.Verb = "runas";
                    startInfo.ErrorDialog = true;
                    startInfo.Arguments = verb + " " + arguments;
                    startInfo.ErrorDialogParentHandle = handle;

                    scProcess.Start();
                    scProcess.WaitForExit();

                    if (scProcess.ExitCode == 0) {
                        return true;
                    }
                }
            }
            catch {
            }

            return false;
        }

        /// <summary>
        /// Looks the service up by its Name property and returns the first match, or null when
        /// nothing matches.
        /// </summary>
        private ManagementObject GetService() {
            using var query = new ManagementObjectSearcher {
                Query = { QueryString = string.Format("SELECT * FROM Win32_Service WHERE Name = '{0}'", ServiceName) }
            };
            using var result = query.Get();
            if (result.Count <= 0) {
                return null;
            }

            return result.OfType<ManagementObject>().First();
        }

        /// <summary>
        /// This same string is both the sc.exe argument and the WMI Name filter, so the installed
        /// service must carry this name for queries to find it.
        /// </summary>
        private string ServiceName {
            get {
                return string.Format("Elysium {0} {1} {2} Service",
                    ProductInfo.ProductFamilyName(),
                    ProductInfo.ExVersion(),
                    ProductInfo.Name()
                );
            }
        }

        private string ServiceExeName {
            get {
                return string.Format("Elysium_{0}_{1}_Service.exe",
                    ProductInfo.ProductFamilyInternalName(),
                    ProductInfo.Name()
                );
            }
        }

        /// <summary>
        /// The log file is named after the executable without ".exe", with ".InstallLog" added, and
        /// placed inside InstallLogDir.
        /// </summary>
        private string InstallLogPath {
            get {
                if (string.IsNullOrEmpty(InstallLogDir)) {
                    return "";
                }

                return Path.Combine(InstallLogDir,
                    Path.GetFileNameWithoutExtension(ServiceExeName) + ".InstallLog"
                );
            }
        }
    }
}
