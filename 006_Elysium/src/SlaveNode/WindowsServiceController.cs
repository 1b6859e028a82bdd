/*
 * Registers, removes, queries, starts and stops a Windows service by running installutil.exe and
 * sc.exe as child processes. A zero exit code means success, and any exception yields false. The
 * service name and executable name are built from ProductInfo, so they follow the executing
 * assembly's name, and the service name also follows its major.minor version. When a form is
 * given, its handle parents any error dialog the launched process shows. InstallLogDir should be
 * set before Register or Delete, because it supplies both the log file location and the install
 * state directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Elysium.SlaveNode
{
    public class WindowsServiceController
    {
        private Form form;

        public WindowsServiceController()
        {
            form = null;
        }

        public WindowsServiceController(Form windowsForm)
        {
            form = windowsForm;
        }

        public string InstallLogDir { get; set; }

        public bool Register(string username, string password)
        {
            return CallInstallUtil(isUninstall: false, username: username, password: password);
        }

        public bool Delete()
        {
            return CallInstallUtil(isUninstall: true);
        }

        public bool Exists()
        {
            // Exit code 0 from querying the service by name is taken as existence.
            return CallSc("query", $"\"{ServiceName}\"");
        }

        public bool IsRunning()
        {
            string stdout;
            // A bare sc query lists active services, and the name is then looked for as a
            // substring of that listing.
            if (!CallSc("query", "", out stdout))
                return false;
            return stdout.Contains(ServiceName);
        }

        public bool HasStopped()
        {
            string stdout;
            // state= inactive lists stopped services, which are checked by substring the same way
            // as in IsRunning.
            if (!CallSc("query", "state= inactive", out stdout))
                return false;
            return stdout.Contains(ServiceName);
        }

        public bool Start()
        {
            return CallSc("start", $"\"{ServiceName}\"");
        }

        public bool Stop()
        {
            return CallSc("stop", $"\"{ServiceName}\"");
        }

        private bool CallInstallUtil(bool isUninstall, string username = null, string password = null)
        {
            try
            {
                using (Process proc = new Process())
                {
                    // installutil.exe is taken from a fixed .NET Framework 4 directory.
                    proc.StartInfo.FileName = Path.Combine(@"C:\Windows\Microsoft.NET\Framework\v4.0.30319", "installutil.exe");
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.Verb = "runas";
                    proc.StartInfo.ErrorDialog = true;
                    proc.StartInfo.WorkingDirectory =
                        Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    // With no InstallLogDir, /LogFile and /InstallStateDir are passed empty quoted
                    // values.
                    var arg = $"/LogFile=\"{InstallLogPath}\" /InstallStateDir=\"{InstallLogDir}\" {ServiceExeName}";
                    // Uninstall ignores any credentials. Install passes /username and /password
                    // only when both are non-empty, escaped so that quotes and trailing
                    // backslashes survive inside the quoted values.
                    if (isUninstall)
                        arg = $"/uninstall {arg}"; // must place /uninstall options at the first
                    else if (!String.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password))
                        arg = $"/username=\"{EscapeQuotedArgument(username)}\" /password=\"{EscapeQuotedArgument(password)}\" {arg}";
                    proc.StartInfo.Arguments = arg;
                    if (form != null)
                        proc.StartInfo.ErrorDialogParentHandle = form.Handle;
                    proc.Start();
                    proc.WaitForExit();
                    if (proc.ExitCode == 0)
                        return true;
                }
            }
            catch
            {
                // continue to return false
            }
            return false;
        }

        private static string EscapeQuotedArgument(string value)
        {
            // Follows the usual Windows argument rules: backslashes before a quote are doubled and
            // the quote is escaped, so a"b becomes a\"b and a\"b becomes a\\\"b.
            var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they do not escape the closing quote the caller
            // adds; for example, ab\ becomes ab\\.
            return Regex.Replace(escaped, @"(\\+)$", @"$1$1");
        }

        private bool CallSc(string verb, string arguments)
        {
            try
            {
                using (Process proc = new Process())
                {
                    proc.StartInfo.FileName = "sc.exe";
                    proc.StartInfo.CreateNoWindow = true;
                    // Queries run without the shell and without elevation. Start, stop and other
                    // verbs go through the shell with runas to request elevation.
                    if (verb == "query")
                        proc.StartInfo.UseShellExecute = false;
                    else
                    {
                        proc.StartInfo.UseShellExecute = true;
                        proc.StartInfo.Verb = "runas";
                        proc.StartInfo.ErrorDialog = true;
                    }
                    proc.StartInfo.Arguments = $"{verb} {arguments}";
                    if (form != null)
                        proc.StartInfo.ErrorDialogParentHandle = form.Handle;
                    proc.Start();
                    proc.WaitForExit();
                    if (proc.ExitCode == 0)
                        return true;
                }
            }
            catch
            {
                // continue to return false";
            }
            return false;
        }

        private bool CallSc(string verb, string arguments, out string stdout)
        {
            stdout = "";
            // Only query can capture output; any other verb returns false with empty output.
            if (verb != "query")
            {
                return false;
            }
            try
            {
                using (Process proc = new Process())
                {
                    proc.StartInfo.FileName = "sc.exe";
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.CreateNoWindow = true;

                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.Arguments = $"query {arguments}";
                    if (form != null)
                        proc.StartInfo.ErrorDialogParentHandle = form.Handle;
                    proc.Start();
                    // Output is read to the end before WaitForExit, so a full output pipe cannot
                    // leave both processes waiting on each other.
                    stdout = proc.StandardOutput.ReadToEnd();
                    proc.WaitForExit();
                    if (proc.ExitCode == 0)
                        return true;
                }
            }
            catch
            {
                // continue to return false";
            }
            return false;
        }

        private string ServiceName
        {
            get
            {
                // Contains ExVersion, so the service that Exists, Start and Stop look for changes
                // when the assembly's major or minor version changes.
                return $"Elysium {ProductInfo.ProductFamilyName()} {ProductInfo.ExVersion()} {ProductInfo.Name()} Service";
            }
        }

        private string ServiceExeName
        {
            get
            {
                // Unlike ServiceName, this name carries no version.
                return $"Elysium_{ProductInfo.ProductFamilyName()}_{ProductInfo.Name()}_Service.exe";
            }
        }

        private string InstallLogPath
        {
            get
            {
                if (String.IsNullOrEmpty(InstallLogDir))
                    return "";
                // The log is named after the executable without its extension, so X_Service.exe
                // logs to X_Service.InstallLog in InstallLogDir.
                return Path.Combine(InstallLogDir, Path.GetFileNameWithoutExtension(ServiceExeName) + ".InstallLog");
            }
        }
    }
}
