/*
 * Decides whether an adapter is installed and which directions it supports, from the component
 * paths of its writer and reader services for the chosen CadVersionId. WriterSupported and
 * ReaderSupported are true only when the matching path resolves to non-null. IsInstalled looks for
 * those paths under the module folder, its sibling module_ex60 folder, and the folder named by
 * ELY_FBT_INSTALL_DIR. Unlike the base class, it always asks for CAD configuration.
 */
using System;
using System.IO;

namespace Elysium.SlaveNode
{
    public class AdapterComponent : AsfalisComponent
    {
        /// <summary>
        /// Always true, whatever the services hold, which replaces the base rule that looks at each
        /// service's configuration list.
        /// </summary>
        public override bool NeedCadConfiguration
        {
            get
            {
                return true;
            }
        }
        public override bool WriterSupported => WriterComponentPath != null;
        public override bool ReaderSupported => ReaderComponentPath != null;

        /// <summary>
        /// Find returns the first service flagged as writer, or null when there is none.
        /// </summary>
        public ServiceDefinition WriterService => ServiceList.Find(service => service.IsWriter);
        public ServiceDefinition ReaderService => ServiceList.Find(service => service.IsReader);

        /// <summary>
        /// Null when there is no writer service; otherwise the path depends on CadVersionId, so its
        /// value changes once CadVersionId is set.
        /// </summary>
        public string WriterComponentPath
        {
            get
            {
                if (WriterService != null)
                {
                    return WriterService.ComponentPath(CadVersionId);
                }
                return null;
            }
        }
         public string ReaderComponentPath
        {
            get
            {
                if (ReaderService != null)
                {
                    return ReaderService.ComponentPath(CadVersionId);
                }
                return null;
            }
        }
        /// <summary>
        /// Checks the writer path first and then the reader path, and returns true at the first
        /// location that exists as a file or a directory.
        /// </summary>
        internal override bool IsInstalled(string moduleFolder)
        {
            string fbtInstallFolder = System.Environment.GetEnvironmentVariable("ELY_FBT_INSTALL_DIR");
            // The relative "..\module_ex60" points at a folder beside moduleFolder, not inside it.
            string ex60ModuleFolder = Path.Combine(moduleFolder, @"..\module_ex60");

            if (WriterComponentPath != null)
            {
                string basePath = Path.Combine(moduleFolder, WriterComponentPath);
                string fbtPath = Path.Combine(ex60ModuleFolder, WriterComponentPath);
                if (DoesExistFileOrDirectory(basePath) || DoesExistFileOrDirectory(fbtPath))
                {
                    return true;
                }
                else if (fbtInstallFolder != null)
                {
                    string otherFbtLocation = Path.Combine(fbtInstallFolder, WriterComponentPath);
                    // Removes every ".x64" in the path, so "bin\tool.x64.exe" is also tried as
                    // "bin\tool.exe".
                    string otherFbtLocationNoExt = Path.Combine(fbtInstallFolder, WriterComponentPath.Replace(".x64", ""));
                    if (DoesExistFileOrDirectory(otherFbtLocation) || DoesExistFileOrDirectory(otherFbtLocationNoExt))
                    {
                        return true;
                    }
                }
            }
            if (ReaderComponentPath != null)
            {
                string basePath = Path.Combine(moduleFolder, ReaderComponentPath);
                string fbtPath = Path.Combine(ex60ModuleFolder, ReaderComponentPath);
                if (DoesExistFileOrDirectory(basePath) || DoesExistFileOrDirectory(fbtPath))
                {
                    return true;
                }
                else if (fbtInstallFolder != null)
                {
                    string otherFbtLocation = Path.Combine(fbtInstallFolder, ReaderComponentPath);
                    string otherFbtLocationNoExt = Path.Combine(fbtInstallFolder, ReaderComponentPath.Replace(".x64", ""));
                    if (DoesExistFileOrDirectory(otherFbtLocation) || DoesExistFileOrDirectory(otherFbtLocationNoExt))
                    {
                        return true;
                    }
                }
            }

            // Reached when neither service exists or none of the probed paths exist.
            return false;
        }
    }
}
