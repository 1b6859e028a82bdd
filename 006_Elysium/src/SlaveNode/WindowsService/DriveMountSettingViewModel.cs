/*
 * Edits one network drive mapping (letter, UNC path, user and password) and converts it to a
 * DriveMountSetting. Its checks decide whether an entry can be mounted, has credentials, or is
 * blank.
 */
using Elysium.JalsatoRemoteWindowsService;

namespace Elysium.SlaveNode.WindowsService
{
    public class DriveMountSettingViewModel
    {
        public string Letter { get; set; }
        public string UncPath { get; set; }
        public string UserName { get; set; }
        public AesPassword Password { get; set; }

        public DriveMountSettingViewModel()
        {
            Password = new AesPassword();
        }

        /// <summary>
        /// マウントエントリが有効か
        /// 
        /// チェック項目
        /// - src_pathが必須
        /// </summary>
        /// <returns></returns>
        public bool Mountable()
        {
            // SRCは必須
            return !string.IsNullOrEmpty(UncPath);
        }

        /// <summary>
        /// Credentials count only when a user name is set and the password is both non-empty and
        /// configured.
        /// </summary>
        public bool MountUserConfigured()
        {
            return (!string.IsNullOrEmpty(UserName) &&
                !AesPassword.IsNullOrEmpty(Password) &&
                Password.Configured());
        }

        public bool Empty()
        {
            return (string.IsNullOrEmpty(Letter) &&
                string.IsNullOrEmpty(UncPath) &&
                string.IsNullOrEmpty(UserName) &&
                AesPassword.IsNullOrEmpty(Password));
        }

        /// <summary>
        /// Letter and path are always copied. Credentials are copied only when the source has
        /// complete ones, so a source without them leaves the current user and password in place.
        /// The password object is shared by reference.
        /// </summary>
        public void Assign(DriveMountSettingViewModel assignee)
        {
            Letter = assignee.Letter;
            UncPath = assignee.UncPath;

            if (assignee.MountUserConfigured())
            {
                UserName = assignee.UserName;
                Password = assignee.Password;
            }
        }

        public DriveMountSetting DriveMountSetting()
        {
            return new DriveMountSetting(Letter,
                UncPath,
                UserName,
                Password
            );
        }

        /// <summary>
        /// A null entry and an entry whose four fields are all empty are treated alike.
        /// </summary>
        public static bool IsNullOrEmpty(DriveMountSettingViewModel dms)
        {
            if (dms == null)
            {
                return true;
            }

            if (dms.Empty())
            {
                return true;
            }

            return false;
        }
    }
}
