/*
 * Starts the settings application. It carries saved user settings forward once, applies the saved
 * UI language if it names a known culture, and then runs the main dialog on the WinForms message
 * loop.
 */
using SlaveNodeSetting.Properties;
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;

namespace SlaveNodeSetting
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            var settings = Settings.Default;
            // IsUpgraded guards the one-time Upgrade call, which copies values kept by an earlier
            // installation. Saving the flag as true keeps the copy from running on every launch.
            if (settings.IsUpgraded == false)
            {
                settings.Upgrade();
                settings.IsUpgraded = true;
                settings.Save();
            }
            string culture = Settings.Default.Locale;
            if (string.IsNullOrEmpty(culture) == false)
            {
                // An unknown culture name is ignored, so the UI stays in the system language.
                try
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture, false);
                }
                catch(CultureNotFoundException)
                {
                    // Do nothing
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainDialog());
        }
    }
}
