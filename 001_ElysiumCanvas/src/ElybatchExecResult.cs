/*
 * Carries the outcome of a batch conversion run as returned inside an RPC result: return code,
 * output paths, an optional incremental MCX file parsed as XML, parameters and an error message.
 */
using System.Xml;
using System.IO;

namespace Elysium.Canvas
{
    public class ElybatchExecResult
    {
        /// <summary>
        /// Elybatchの戻り値
        /// </summary>
        public int? ReturnCode { get; set; }

        public string OutputTopFilePath { get; set; }
        public string OutputDirectory { get; set; }
        public string IncrementalMcxFile
        { 
            get { 
                return incrementalMcxFile; 
            }
            set
            {
                // The file is read and parsed only when the path changes, so assigning the same
                // path again keeps the loaded document.
                if (incrementalMcxFile != value)
                {
                    incrementalMcxFile = value;
                    McxDocument = new XmlDocument();
                    McxDocument.LoadXml(File.ReadAllText(incrementalMcxFile));
                }
            }
        }
		public XmlDocument McxDocument { get; set; }

        /// <summary>
        /// Elybatchの戻り値を正常、異常で表します。
        /// 正常時はtrue
        /// </summary>
        public bool Succeeded
        {
            // A missing return code counts as failure: null == 0 is false, so only an explicit 0
            // succeeds.
            get { return ReturnCode == 0; }
        }

        string incrementalMcxFile;

        public ParameterSet ParameterSet { get; set; }

        public string ErrorMessage { get; set; }
    }
}
