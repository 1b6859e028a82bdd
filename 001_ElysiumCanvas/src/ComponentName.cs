/*
 * Holds fixed component name strings. Capturer names follow a source-to-fbt pattern, and builder
 * names follow the reverse pattern, fbt-to-target. Two further conversion names sit at the top
 * level. GetIncrementalCapturerComponentName picks a capturer from a source system name for
 * incremental updates.
 */
namespace Elysium.Canvas
{
    /// <summary>
    /// コンポーネント名を指定するためのクラスです。
    /// </summary>
    public class ComponentName 
    {
        /// <summary>
        /// Compares the system name exactly and case-sensitively. Two different system names map to
        /// the same Proe capturer. Any other name, including null, returns null, meaning no
        /// incremental capturer is available. No builder name is ever returned here.
        /// </summary>
        public static string GetIncrementalCapturerComponentName(string systemName)
        {
            // インクリメンタル更新に対応しているならば対応するCapturer名を返す。
            if (systemName == "CATIAV5")
            {
                return ComponentName.Capturer.CatiaV5;
            }
            else if (systemName == "Unigraphics")
            {
                return ComponentName.Capturer.Nx;
            }
            else if (systemName == "Wildfire")
            {
                return ComponentName.Capturer.Proe;
            }
            else if (systemName == "Creo Parametric")
            {
                return ComponentName.Capturer.Proe;
            }
            else if (systemName == "SolidWorks")
            {
                return ComponentName.Capturer.SolidWorks;
            }
            else if (systemName == "JT")
            {
                return ComponentName.Capturer.Jt;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// ENFコンバータを呼び出します。
        /// </summary>
        public static readonly string Ecf2Enf = "ecf2enf";
        /// <summary>
        /// サムネイル生成コンポーネントを呼び出します。
        /// </summary>
        public static readonly string Enf2Flg = "enf2thumbnail";

        /// <summary>
        /// FBTキャプチャコンポーネントの名前を格納するクラスです。
        /// </summary>
        public class Capturer
        {
            /// <summary>
            /// CATIA V5用FBTキャプチャコンポーネントの名前です。
            /// </summary>
            public static readonly string CatiaV5 = "catiav52fbt";
            /// <summary>
            /// Unigraphics NX用FBTキャプチャコンポーネントの名前です。
            /// </summary>
            public static readonly string Nx = "nx2fbt";
            /// <summary>
            /// PTC Creo用FBTキャプチャコンポーネントの名前です。
            /// </summary>
            public static readonly string Proe = "proe2fbt";
            /// <summary>
            /// SolidWorks用FBTキャプチャコンポーネントの名前です。
            /// </summary>
            public static readonly string SolidWorks = "sw2fbt";
            /// <summary>
            /// Capturer name that GetIncrementalCapturerComponentName returns for the system name
            /// JT.
            /// </summary>
            public static readonly string Jt = "jt2fbt";
        }

        /// <summary>
        /// CAD再現コンポーネントの名前を格納するクラスです。
        /// </summary>
        public class Builder
        {
            /// <summary>
            /// CATIA V5用CAD再現コンポーネントの名前です。
            /// </summary>
            public static readonly string CatiaV5 = "fbt2catiav5";
            /// <summary>
            /// Unigraphics NX用CAD再現コンポーネントの名前です。
            /// </summary>
            public static readonly string Nx = "fbt2nx";
            /// <summary>
            /// PTC Creo用CAD再現コンポーネントの名前です。
            /// </summary>
            public static readonly string Proe = "fbt2proe";
            /// <summary>
            /// SolidWorks用CAD再現コンポーネントの名前です。
            /// </summary>
            public static readonly string SolidWorks = "fbt2sw";
            /// <summary>
            /// Builder counterpart of Capturer.Jt, following the same fbt2 naming pattern as the
            /// other builders.
            /// </summary>
            public static readonly string Jt = "fbt2jt";
        }
    }

}
