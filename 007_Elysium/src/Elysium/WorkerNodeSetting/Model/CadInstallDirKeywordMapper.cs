/*
 * Decides whether a worker node config keyword stands for a CAD install directory. A fixed table
 * gives, for each known CAD id, the one keyword that maps, compared without regard to case. A
 * separate check matches a keyword against the fixed name CadInstallDir.
 */
using System.Collections.Generic;

namespace Elysium.WorkerNodeSetting.Model
{
    public static class CadInstallDirKeywordMapper
    {
        public static string CadInstallDir { get; } = "CadInstallDir";

        private static readonly Dictionary<string, string> cadInstallDirKeywordMap = new Dictionary<string, string>
        {
            { "104", "Cad_Start_Cmd" },
            { "304", "Cad_Start_Cmd" },
            { "112", "Path_Translator" },
            { "114", "Cad_Install_Dir" },
            { "314", "Cad_Install_Dir" },
            { "117", "Path_Translator" },
            { "317", "Path_Translator" },
            { "145", "Cad_Install_Dir" },
            { "195", "Cad_Install_Dir" }
        };

        /// <summary>
        /// False for an unknown cadId. For example, ("114", "cad_install_dir") is true and ("114",
        /// "Path_Translator") is false. A null cadId makes the dictionary lookup throw
        /// ArgumentNullException.
        /// </summary>
        public static bool IsMappable(string cadId, string workerNodeConfigKeyword)
        {
            return cadInstallDirKeywordMap.TryGetValue(cadId, out var configKeyword)
                && string.Compare(workerNodeConfigKeyword, configKeyword, ignoreCase: true) == 0;
        }

        public static bool IsLike(string suKeyword)
        {
            return string.Compare(suKeyword, CadInstallDir, ignoreCase: true) == 0;
        }
    }
}
