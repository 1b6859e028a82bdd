/*
 * Declares the options that CmdLine parses from the command line, and the usage text printed when
 * options are missing or help is requested.
 */
using CmdLine;

namespace Elysium.StatusCheckerExe
{
    [CommandLineArguments(
                Program = "StatusChecker.exe",
                Title = "Status Checker")]
    class StatusCheckerOption
    {
        /// <summary>
        /// The exit codes listed here must stay in step with ReturnCode.
        /// </summary>
        public const string HelpText = @"Usage : StatusChecker.exe [/Port] [/?]

  /Port        Specify port number of WorkerNode.
               ex) /Port=43001
  /?           Show this help message.

ReturnCode

  0    : WorkerNode is running
  1    : WorkerNode is stopped
  9999 : Failed to check WorkerNode

  Sample of retrieving return code

  > start /WAIT StatusChecker.exe /Port=43001
  > echo %ERRORLEVEL%
";

        /// <summary>
        /// Port stays 0 when /Port is absent, and Program treats 0 as missing input.
        /// </summary>
        [CommandLineParameter(
                    Command = "Port",
                    Description = "Port number of WorkerNode")]
        public int Port { get; set; }

        [CommandLineParameter(Command = "?", Default = false)]
        public bool Help { get; set; }
    }
}
