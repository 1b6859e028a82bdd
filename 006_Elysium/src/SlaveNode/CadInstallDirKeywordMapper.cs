/*
 * Maps selected CAD ids to a keyword name and checks, ignoring case, whether a given keyword is
 * the one listed for a CAD id or is CadInstallDir itself; ids absent from the table are never
 * mappable.
 */
using System.Collections.Generic;

namespace Elysium.SlaveNode
{
    public static class CadInstallDirKeywordMapper
    {
        private static readonly Dictionary<string, string> cadInstallDirKeywordMap = new Dictionary<string, string>()
        {
            { "104", "Cad_Start_Cmd" },
            { "112", "Path_Translator" },
            { "114", "Cad_Install_Dir" },
            { "117", "Path_Translator" },
            { "145", "Cad_Install_Dir" },
            { "195", "Cad_Install_Dir" },
        };

        public static string CadInstallDir
        {
            get { return "CadInstallDir"; }
        }

        public static bool IsMappable(string cadId, string workerNodeConfigKeyword)
        {
            string suKeyword;
            // The keyword must equal, in any casing, the one listed for that CAD id.
            return cadInstallDirKeywordMap.TryGetValue(cadId, out suKeyword) && string.Compare(workerNodeConfigKeyword, suKeyword, true) == 0;
        }

        public static bool IsLike(string suKeyword)
        {
            // True for any casing of "CadInstallDir".
            return string.Compare(suKeyword, CadInstallDir, true) == 0;
        }
    }
}
