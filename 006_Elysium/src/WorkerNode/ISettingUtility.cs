/*
 * Exposes directory paths, license and notice file paths, a settable language and a check on
 * whether settings are loaded.
 */
using System;
using System.Collections.Generic;

namespace Elysium.WorkerNode
{
    public interface ISettingUtility
    {
        string SettingsDirectory { get; }
        string DefinitionDirectory { get; }
        string LogDirectory { get; }
        string ComponentModuleDirectory { get; }
        string CustomComponentDirectory { get; }
        string LicenseFile { get; }
        string ThirdPartyNoticesPath { get; }
        /// <summary>
        /// Each entry holds four strings; WriteAllCadSettings takes a list of the same shape and
        /// returns a bool.
        /// </summary>
        List<Tuple<string, string, string, string>> CadSettings { get; }
        string Language { get; set; }
        bool IsLoaded();
        bool WriteAllCadSettings(List<Tuple<string, string, string, string>> cadSettings);
    }
}
