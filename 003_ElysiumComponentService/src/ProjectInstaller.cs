/*
 * Installs the service under the assembly title as its name, display name and description, with
 * automatic start, and uses the LocalSystem account when no username install parameter is given.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Elysium.Component.Service
{
    [RunInstaller(true)]
    [DesignerCategory("Code")]
    public class ProjectInstaller : Installer
    {
        private ServiceInstaller serviceInstaller;
        private ServiceProcessInstaller processInstaller;

        public ProjectInstaller()
        {
            processInstaller = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();

            serviceInstaller.Description = Version.ServiceName;
            serviceInstaller.DisplayName = Version.ServiceName;
            serviceInstaller.ServiceName = Version.ServiceName;
            serviceInstaller.StartType = ServiceStartMode.Automatic;

            Installers.Add(serviceInstaller);
            Installers.Add(processInstaller);
        }

        /// <summary>
        /// Returns the install parameter for key, or an empty string when it is missing, since a
        /// missing entry's null value or a null Context throws inside the try.
        /// </summary>
        public string GetContextParameter(string key)
        {
            string sValue = "";
            try
            {
                sValue = this.Context.Parameters[key].ToString();
            }
            catch
            {
                sValue = "";
            }
            return sValue;
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            base.OnBeforeInstall(savedState);
            // A supplied username leaves the account at the process installer's default.
            if (string.IsNullOrEmpty(this.GetContextParameter("username")))
            {
                processInstaller.Account = ServiceAccount.LocalSystem;
            }
        }
    }
}
