/*
 * Adapts drive-mapping settings from a source into a JalsatoRemoteWindowsService.DriveMountSetting
 * and forwards the mount, unmount and status queries to it. That object is built lazily on first
 * use of any public member and reused afterwards. Credentials are passed along only when the user
 * name and all three password parts are present; otherwise the setting gets a null user and a
 * default AesPassword.
 */
using System.Security;
using System.Security.Cryptography;

namespace Elysium.WorkerNode
{
    public class DriveMountSettingAdapter : IDriveMountSetting
    {
        private readonly IDriveMountSettingSource source;
        private JalsatoRemoteWindowsService.DriveMountSetting driveMountSetting;

        public DriveMountSettingAdapter(IDriveMountSettingSource source)
        {
            this.source = source;
        }

        public bool Mountable => DriveMountSetting.Mountable();
        public bool Empty => DriveMountSetting.Empty();
        public bool Mount(out string message) => DriveMountSetting.Mount(out message);
        public bool Unmount(out string message) => DriveMountSetting.Unmount(out message);

        private JalsatoRemoteWindowsService.DriveMountSetting DriveMountSetting
        {
            get
            {
                // Built once, so changes to the source after the first call are not seen.
                if (driveMountSetting == null)
                {
                    if (MountUserConfigured)
                    {
                        // The password stays in the form the source stores it, paired with its key
                        // and IV, and is handed over as an AesPassword.
                        var aesPassword = new JalsatoRemoteWindowsService.AesPassword
                        {
                            EncryptedPassword = source.MappedUserPassword,
                            Key = source.MappedUserPasswordKey,
                            IV = source.MappedUserPasswordIv
                        };
                        driveMountSetting = new JalsatoRemoteWindowsService.DriveMountSetting(source.MappedDriveLetter, source.MappedDriveUncPath, source.MappedUserName, aesPassword);
                    }
                    else
                    {
                        driveMountSetting = new JalsatoRemoteWindowsService.DriveMountSetting(source.MappedDriveLetter, source.MappedDriveUncPath, null, new JalsatoRemoteWindowsService.AesPassword());
                    }
                }
                return driveMountSetting;
            }
        }

        /// <summary>
        /// All four values must be non-empty; a user name without password, key or IV counts as
        /// unconfigured.
        /// </summary>
        private bool MountUserConfigured
        {
            get
            {
                return !string.IsNullOrEmpty(source.MappedUserName) &&
                    !string.IsNullOrEmpty(source.MappedUserPassword) &&
                    !string.IsNullOrEmpty(source.MappedUserPasswordKey) &&
                    !string.IsNullOrEmpty(source.MappedUserPasswordIv);
            }
        }
    }
}
