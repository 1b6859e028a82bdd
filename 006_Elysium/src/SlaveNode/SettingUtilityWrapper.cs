/*
 * Wraps a setting utility instance for one application name and version. Each value is read lazily
 * on first access and cached in a backing field. Construction swallows any load failure, so
 * callers should check IsLoaded first, because every property dereferences settingUtil. A value
 * that comes back null is not cached and is read again on the next access.
 */
using System;
using System.Collections.Generic;

namespace Elysium.SlaveNode
{
    public class SettingUtilityWrapper
    {
        private SettingUtility.V1.ISettingUtility settingUtil;
        string appName;
        string appVersion;

        public SettingUtilityWrapper(string appName, string appVersion)
        {
            this.appName = appName;
            this.appVersion = appVersion;

            // Any exception from Load leaves settingUtil null instead of propagating.
            try { settingUtil = SettingUtility.V1.Load();  }
            catch (Exception) { }
        }

        public bool IsLoaded()
        {
            return settingUtil != null;
        }

        private string _settingsDirectory;
        public string SettingsDirectory
        {
            get
            {
                if (_settingsDirectory == null)
                    settingUtil.GetSettingsDirectory(out _settingsDirectory, 0, appName, appVersion);
                return _settingsDirectory;
            }
        }

        private string _componentModuleDirectory;
        public string ComponentModuleDirectory
        {
            get
            {
                if (_componentModuleDirectory == null)
                    settingUtil.ReadSettings("ComponentModuleDirectory", out _componentModuleDirectory, 0, null, appVersion);
                return _componentModuleDirectory;
            }
        }

        private string _customComponentDirectory;
        /// <summary>
        /// カスタムコンポーネントモジュールのディレクトリです。
        /// </summary>
        public string CustomComponentDirectory
        {
            get
            {
                if (_customComponentDirectory == null)
                {
                    string settingDir;
                    // A non-zero status returns null without caching, so the next access tries
                    // again.
                    if (settingUtil.GetSettingsDirectory(out settingDir, 0, null, appVersion) != 0)
                        return null;
                    // Goes three directories above the settings directory; for example,
                    // ...\a\b\c\d becomes ...\a\CustomComponents once GetFullPath resolves the
                    // dots.
                    _customComponentDirectory = System.IO.Path.GetFullPath(System.IO.Path.Combine(settingDir, @"../../..", @"CustomComponents"));
                }
                return _customComponentDirectory;
            }
        }

        private string _licenseServer;
        public string LicenseServer
        {
            get
            {
                if (_licenseServer == null)
                    settingUtil.ReadSettings("LicenseServer", out _licenseServer, 0, null, appVersion);
                return _licenseServer;
            }
        }

        private string _licensePort;
        public string LicensePort
        {
            get
            {
                if (_licensePort == null)
                    settingUtil.ReadSettings("LicensePort", out _licensePort, 0, null, appVersion);
                return _licensePort;
            }
        }

        private string _thirdPartyNoticesPath;
        public string ThirdPartyNoticesPath
        {
            get
            {
                if (_thirdPartyNoticesPath == null)
                    settingUtil.ReadSettings("ThirdPartyNoticesPath", out _thirdPartyNoticesPath, 0, null, appVersion);
                return _thirdPartyNoticesPath;
            }
        }

        private List<Tuple<string, string, string, string>> _cadSettings;
        public List<Tuple<string, string, string, string>> CadSettings
        {
            get
            {
                if (_cadSettings == null)
                    settingUtil.ReadAllCadSettings(out _cadSettings, 0, null, appVersion);
                return _cadSettings;
            }
        }

        public bool WriteAllCadSettings(List<Tuple<string, string, string, string>> cadSettings)
        {
            // Writes the whole list in one call, and only a status of 0 counts as success.
            int ret = settingUtil.WriteAllCadSettingsAtOnce(cadSettings, 0, null, appVersion);
            return (ret == 0);
        }
    }
}
