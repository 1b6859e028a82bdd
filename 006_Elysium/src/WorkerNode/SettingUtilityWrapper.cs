/*
 * Wraps the V2 setting utility for this application, supplying its name and EX version to each
 * call and caching each value on first read. Load never throws: if the utility fails to load, the
 * wrapper holds null and IsLoaded returns false. IsLoaded must be true before any property or
 * WriteAllCadSettings is used, because each of them calls the utility directly.
 */
using System;
using System.Collections.Generic;
using static Elysium.SettingUtility.V2;

namespace Elysium.WorkerNode
{
    public class SettingUtilityWrapper : ISettingUtility
    {
        private readonly Elysium.SettingUtility.V2.ISettingUtility settingUtil;
        private readonly string appName;
        private readonly string appVersion;

        /// <summary>
        /// Each cache starts null and is filled by its getter; a read that leaves it null is
        /// retried on the next access.
        /// </summary>
        private string _settingsDirectory = null;
        private string _definitionDirectory = null;
        private string _logDirectory = null;
        private string _componentModuleDirectory = null;
        private string _customComponentDirectory = null;
        private string _licenseFile = null;
        private string _thirdPartyNoticesPath = null;
        private string _language = null;
        private List<System.Tuple<string, string, string, string>> _cadSettings = null;

        public SettingUtilityWrapper(Elysium.SettingUtility.V2.ISettingUtility settingUtil, string appName, string appVersion)
        {
            this.settingUtil = settingUtil;
            this.appName = appName;
            this.appVersion = appVersion;
        }

        /// <summary>
        /// Any exception from the utility's Load is swallowed. The wrapper is still returned,
        /// carrying the product name and EX version from ProductInfo, such as "EX2.3".
        /// </summary>
        public static ISettingUtility Load()
        {
            Elysium.SettingUtility.V2.ISettingUtility settingUtil;
            try
            {
                settingUtil = Elysium.SettingUtility.V2.Load();
            }
            catch (System.Exception)
            {
                settingUtil = null;
            }
            return new SettingUtilityWrapper(
                settingUtil,
                ProductInfo.Name(),
                ProductInfo.ExVersion());
        }

        public bool IsLoaded() => settingUtil != null;

        public string SettingsDirectory
        {
            get
            {
                if (_settingsDirectory == null)
                {
                    // The settings directory is looked up at machine scope under this
                    // application's name and version.
                    settingUtil.GetSettingsDirectory(out _settingsDirectory, (int)Scope.Machine, appName, appVersion);
                }
                return _settingsDirectory;
            }
        }
        public string DefinitionDirectory
        {
            get
            {
                if (_definitionDirectory == null)
                {
                    // Unlike SettingsDirectory and LogDirectory, this read passes null for the
                    // application name and only the version; ComponentModuleDirectory,
                    // CustomComponentDirectory, LicenseFile, ThirdPartyNoticesPath and CadSettings
                    // do the same.
                    settingUtil.ReadSettings("DefinitionDirectory", out _definitionDirectory, (int)Scope.Machine, null, appVersion);
                }
                return _definitionDirectory;
            }
        }

        public string LogDirectory
        {
            get
            {
                if (_logDirectory == null)
                {
                    // The log directory is read with the application name; WorkerLauncher falls
                    // back to install\log when it comes back empty.
                    settingUtil.ReadSettings("LogDirectory", out _logDirectory, (int)Scope.Machine, appName, appVersion);
                }
                return _logDirectory;
            }
        }

        public string ComponentModuleDirectory
        {
            get
            {
                if (_componentModuleDirectory == null)
                {
                    settingUtil.ReadSettings("ComponentModuleDirectory", out _componentModuleDirectory, (int)Scope.Machine, null, appVersion);
                }
                return _componentModuleDirectory;
            }
        }

        public string CustomComponentDirectory
        {
            get
            {
                if (_customComponentDirectory == null)
                {
                    settingUtil.ReadSettings("CustomComponentDirectory", out _customComponentDirectory, (int)Scope.Machine, null, appVersion);
                }
                return _customComponentDirectory;
            }
        }

        public string LicenseFile
        {
            get
            {
                if (_licenseFile == null)
                {
                    settingUtil.ReadSettings("LicenseFile", out _licenseFile, (int)Scope.Machine, null, appVersion);
                }
                return _licenseFile;
            }
        }

        public string ThirdPartyNoticesPath
        {
            get
            {
                if (_thirdPartyNoticesPath == null)
                {
                    settingUtil.ReadSettings("ThirdPartyNoticesPath", out _thirdPartyNoticesPath, (int)Scope.Machine, null, appVersion);
                }
                return _thirdPartyNoticesPath;
            }
        }

        public string Language
        {
            get
            {
                if (_language == null)
                {
                    // Language is read with Scope.Auto but written with Scope.User.
                    settingUtil.ReadSettings("Language", out _language, (int)Scope.Auto, appName, appVersion);
                }
                return _language;
            }
            set
            {
                // The write is skipped when the value equals the cached one. Because the cache may
                // still be null, the first assignment writes even if the stored setting already
                // matches.
                if (_language != value)
                {
                    var result = settingUtil.WriteSettings("Language", value, (int)Scope.User, appName, appVersion);
                    // A return code of 0 counts as success; on any other code the cache keeps its
                    // previous value, so the getter keeps returning it.
                    if (result == 0)
                    {
                        _language = value;
                    }
                }
            }
        }

        public List<Tuple<string, string, string, string>> CadSettings
        {
            get
            {
                if (_cadSettings == null)
                {
                    settingUtil.ReadAllCadSettings(out _cadSettings, (int)Scope.Machine, null, appVersion);
                }
                return _cadSettings;
            }
        }

        public bool WriteAllCadSettings(List<Tuple<string, string, string, string>> cadSettings)
        {
            // Writes all rows in one call at machine scope, and returns true only when the utility
            // returns 0.
            var result = settingUtil.WriteAllCadSettingsAtOnce(cadSettings, (int)Scope.Machine, null, appVersion);
            return result == 0;
        }
    }
}
