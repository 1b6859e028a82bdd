/*
 * Declares the command-line switches that the view model parses into WorkerLauncherOption, the
 * help text shown for /? or after a parse error, and the named exit codes.
 */
using CmdLine;

namespace Elysium.WorkerLauncher.Model
{
    [CommandLineArguments(Program = "WorkerLauncher.exe", Title = "Worker Laucher")]
    internal class WorkerLauncherOption
    {
        public const string HelpText =
@"Usage : WorkerLauncher.exe [/Mode] [/ListenPort] [/NoWindow] [/ServiceId] [/?]

  /Mode        Specify start or stop.
               ex) /Mode=start
  /ListenPort  Specify port number of WorkerNode.
               If no port is specified, start or stop or enable or disable all defined WorkerNode.
               ex) /ListenPort=59859
  /ServiceId   Specify service id to enable or disable
               ex) /ServiceId=enf2iges
  /NoWindow    Run program without window.
  /?           Show this help message.

ErrorCode

  0 : Start or stop successfully
  1 : ServiceConfig.xml is not found
  2 : Specified port is not defined in ServiceConfig.xml
  3 : Failed to start or stop WorkerNode

  Sample of retrieving error code

  > start /WAIT WorkerLauncher.exe
  > echo %ERRORLEVEL%

";

        /// <summary>
        /// Defaults to start. The view model also accepts stop, enable and disable, and reports any
        /// other value as error 999.
        /// </summary>
        [CommandLineParameter(Command = "Mode", Default = "start", Description = "start|stop|enable|disable")]
        public string Mode { get; set; }

        /// <summary>
        /// Left unset, this stays 0, which the view model treats as every node in
        /// ServiceConfig.xml.
        /// </summary>
        [CommandLineParameter(Command = "ListenPort", Description = "Select listen port in ServiceConfig.xml")]
        public int ListenPort { get; set; }

        [CommandLineParameter(Command = "WorkerNum", Default = 1, Required = false)]
        public int WorkerNum { get; set; }

        [CommandLineParameter(Command = "ServiceId", Required = false)]
        public string ServiceId { get; set; }

        [CommandLineParameter(Command = "NoWIndow", Default = false)]
        public bool NoWindow { get; set; }

        [CommandLineParameter(Command = "?", Default = false)]
        public bool Help { get; set; }
    }

    /// <summary>
    /// Codes 2 and 3 from the help text are returned as literals by the view model; only these two
    /// codes have names here.
    /// </summary>
    internal static class Error
    {
        public const int ServiceConfigXmlIsNotFound = 1;
        public const int UnknownError = 999;
    }
}
