/*
 * Checks whether a WorkerNode answers on a given port and reports the result as the process exit
 * code. Main parses the command line and shows the usage text when help is asked for or no port is
 * given. Otherwise StatusCheck loads settings, reads the service config XML from the settings
 * directory and runs a status check synchronously.
 */
using System;
using System.IO;
using Elysium.WorkerNode;
using ServiceConfig = Elysium.WorkerNode.ServiceConfig;

namespace Elysium.StatusCheckerExe
{
    public class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                var option = CmdLine.CommandLine.Parse<StatusCheckerOption>();

                if (option.Help)
                {
                    ShowHint();
                    // A help request also exits with ArgumentError, so by exit code it looks the
                    // same as bad input.
                    return ReturnCode.ArgumentError;
                }

                // Port is an int, so 0 means /Port was not supplied.
                if (option.Port != 0)
                {
                    return StatusCheck(option.Port);
                }
                else
                {
                    ShowHint();
                    return ReturnCode.ArgumentError;
                }
            }
            catch
            {
                // Any exception from parsing or checking ends up here as 9999. That includes an
                // AggregateException raised by .Result.
                return ReturnCode.ArgumentError;
            }
        }

        private static void ShowHint()
        {
            Console.WriteLine(StatusCheckerOption.HelpText);
        }

        private static int StatusCheck(int portNumber)
        {
            ISettingUtility settingUtility = SettingUtilityWrapper.Load();

            if (!settingUtility.IsLoaded())
            {
                // Settings that cannot be loaded count as Stopped rather than as a failed check.
                return ReturnCode.Stopped;
            }

            ServiceConfig.Parser serviceConfigParser = ServiceConfig.Parser.Parse(Path.Combine(settingUtility.SettingsDirectory,
                ServiceConfig.Parser.XmlFileName));

            // .Result blocks until the asynchronous check completes.
            if (!new StatusChecker(new Communication(serviceConfigParser.CommunicationBase, portNumber))
                .RunAsync(true).Result)
            {
                return ReturnCode.Stopped;
            }

            return ReturnCode.Running;
        }
    }
}
