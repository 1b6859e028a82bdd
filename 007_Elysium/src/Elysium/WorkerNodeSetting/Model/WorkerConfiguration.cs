/*
 * Snapshot of worker settings: the license file, bind address and TLS files, the local work folder
 * with its minimum lifetime, and a mapped network drive with its user credentials. Outside code
 * cannot set the properties; they are filled only by three factories. One copies a settings view
 * model, one builds a default holding just a license file, and one rebuilds from an existing
 * configuration with defaults filled in. Because it implements three interfaces, one object serves
 * as the worker, drive-mount and communication setting source.
 */
using Elysium.WorkerNode;
using Elysium.WorkerNodeSetting.ViewModel;

namespace Elysium.WorkerNodeSetting.Model
{
    public class WorkerConfiguration : IWorkerConfiguration, IDriveMountSettingSource, ICommunicationBaseSource
    {
        /// <summary>
        /// Text lifetime used by CreateFromConfig when the source gives null; this class sets no
        /// unit for it.
        /// </summary>
        public static readonly string DefaultWorkFolderMinLifeTime = "30";

        public string LicenseFile { get; private set; }
        public string BindAddress { get; private set; }
        public string TlsCertificatePath { get; private set; }
        public string TlsPrivateKeyPath { get; private set; }
        public string LocalWorkFolderPath { get; private set; }
        public string WorkFolderMinLifeTime { get; private set; }
        public string MappedDriveLetter { get; private set; }
        public string MappedDriveUncPath { get; private set; }
        public string MappedUserName { get; private set; }
        public string MappedUserPassword { get; private set; }
        
        /// <summary>
        /// Key and IV kept next to the mapped user password; this class only carries them.
        /// </summary>
        public string MappedUserPasswordKey { get; private set; }
        public string MappedUserPasswordIv { get; private set; }

        /// <summary>
        /// Copies every view-model field as it is, with no defaults; a null viewModel throws
        /// NullReferenceException.
        /// </summary>
        public static WorkerConfiguration Create(WorkerConfigurationViewModel viewModel)
        {
            return new WorkerConfiguration
            {
                LicenseFile = viewModel.LicenseFile,
                BindAddress = viewModel.BindAddress,
                TlsCertificatePath = viewModel.TlsCertificatePath,
                TlsPrivateKeyPath = viewModel.TlsPrivateKeyPath,
                LocalWorkFolderPath = viewModel.LocalWorkFolderPath,
                WorkFolderMinLifeTime = viewModel.WorkFolderMinLifeTime,
                MappedDriveLetter = viewModel.MappedDriveLetter,
                MappedDriveUncPath = viewModel.MappedDriveUncPath,
                MappedUserName = viewModel.MappedUserName,
                MappedUserPassword = viewModel.MappedUserPassword,
                MappedUserPasswordKey = viewModel.MappedUserPasswordKey,
                MappedUserPasswordIv = viewModel.MappedUserPasswordIv
            };
        }

        /// <summary>
        /// Every field but LicenseFile stays null, and WorkFolderMinLifeTime is not given its
        /// default on this path.
        /// </summary>
        public static WorkerConfiguration CreateApplicationDefault(string licenseFile)
        {
            return new WorkerConfiguration
            {
                LicenseFile = licenseFile,
            };
        }

        /// <summary>
        /// An empty or null license becomes defaultLicenseFile. Only a null lifetime becomes "30";
        /// an empty string is kept as it is.
        /// </summary>
        public static IWorkerConfiguration CreateFromConfig(IWorkerConfiguration config, string defaultLicenseFile)
        {
            // config must also implement both source interfaces, or these casts throw
            // InvalidCastException.
            var communicationSource = (ICommunicationBaseSource)config;
            var driveMountSource = (IDriveMountSettingSource)config;
            return new WorkerConfiguration
            {
                LicenseFile = string.IsNullOrEmpty(config.LicenseFile) ? defaultLicenseFile : config.LicenseFile,
                BindAddress = communicationSource.BindAddress,
                TlsCertificatePath = communicationSource.TlsCertificatePath,
                TlsPrivateKeyPath = communicationSource.TlsPrivateKeyPath,
                LocalWorkFolderPath = config.LocalWorkFolderPath,
                WorkFolderMinLifeTime = config.WorkFolderMinLifeTime ?? DefaultWorkFolderMinLifeTime,
                MappedDriveLetter = driveMountSource.MappedDriveLetter,
                MappedDriveUncPath = driveMountSource.MappedDriveUncPath,
                MappedUserName = driveMountSource.MappedUserName,
                MappedUserPassword = driveMountSource.MappedUserPassword,
                MappedUserPasswordKey = driveMountSource.MappedUserPasswordKey,
                MappedUserPasswordIv = driveMountSource.MappedUserPasswordIv
            };
        }
    }
}
