/*
 * Kills a process by ID without throwing. Win32Exception and InvalidOperationException, such as a
 * process that has already exited, are logged as warnings. Anything else, including the
 * ArgumentException from GetProcessById when no such process runs, is logged as an error.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Elysium.Component.Service
{
    internal class PidProcessMonitor
    {
        public static void KillSafelyWithEventLogging(int pid)
        {
            try
            {
                Process.GetProcessById(pid).Kill();
            }
            catch (Win32Exception e)
            {
                ComponentEventLogger.Warn("failed to kill process: " + e.Message);
            }
            catch (InvalidOperationException e)
            {
                ComponentEventLogger.Warn("failed to kill process: " + e.Message);
            }
            catch (Exception e)
            {
                ComponentEventLogger.Error("failed to kill process: " + e.Message);
            }
        }
    }
}
