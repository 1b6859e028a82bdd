/*
 * Collects what a component run needs. File paths are kept as FileResource objects by key. Primary
 * key and value parameters live in a ParameterFile. The target CAD, output folder, timeout and
 * sub-process list have their own members. The path and resource properties are views over one
 * private dictionary, so a path setter and a resource getter for the same key share one object. A
 * key read before it is set gets an empty FileResource, which stays stored.
 */
using System.Collections.Generic;

// to avoid warining CS1591: Missing XML comment for publicly visible type
#pragma warning disable CS1591 

namespace Elysium.Canvas
{
    /// <summary>
    /// コンポーネントに送信するパラメータの集合を表します。
    /// </summary>
    public class ParameterSet
    {
        /// <summary>
        /// Parameter key names; ClientComponent's indexer matches on these exact, case-sensitive
        /// strings.
        /// </summary>
        public static readonly string KeyInputfile = "inputfile";
        public static readonly string KeyOutputfile = "outputfile";
        public static readonly string KeyOutputFolder = "output_folder";
        public static readonly string KeyTransactionDbFile = "transaction_db_file";
        public static readonly string KeyToCad = "to_cad";
        public static readonly string KeySourcefile = "sourcefile";
        public static readonly string KeyTargetfile = "targetfile";
        public static readonly string KeyProcess = "Process";

        private Dictionary<string, FileResource> fileResourceSet = new Dictionary<string, FileResource>();

        public ParameterFile ParameterFile { get; set; }

        public int TimeoutSec { get; set; }

        public string ToCad { get; set; }

        public List<SubProcess> SubProcessList { get; set; }

        public ParameterSet()
        {
            this.ParameterFile = new ParameterFile();
            SubProcessList = new List<SubProcess>();
            TimeoutSec = 0;
        }

        public void AddPrimaryParameter(string key, string value)
        {
            this.ParameterFile.AddPrimaryParameter(key, value);
        }

        public string InputFilePath
        {
            get { return GetFilePath(KeyInputfile); }
            set { UpdateFileResource(KeyInputfile, value); }
        }

        public string SourceFilePath
        {
            get { return GetFilePath(KeySourcefile); }
            set { UpdateFileResource(KeySourcefile, value); }
        }

        public string TargetFilePath
        {
            get { return GetFilePath(KeyTargetfile); }
            set { UpdateFileResource(KeyTargetfile, value); }
        }

        public FileResource InputFileResource
        {
            get { return GetFileResource(KeyInputfile); }
            set { UpdateFileResource(KeyInputfile, value); }
        }

        public FileResource SourceFileResource
        {
            get { return GetFileResource(KeySourcefile); }
            set { UpdateFileResource(KeySourcefile, value); }
        }

        public FileResource TargetFileResource
        {
            get { return GetFileResource(KeyTargetfile); }
            set { UpdateFileResource(KeyTargetfile, value); }
        }

        public string OutputFolder { get; set; }

        /// <summary>
        /// Changes the path in place when the key exists, so any holder of the returned object,
        /// such as the outputfile resource read through ClientComponent, sees the update; otherwise
        /// adds a new resource.
        /// </summary>
        internal FileResource UpdateFileResource(string key, string filePath)
        {
            if (fileResourceSet.ContainsKey(key))
            {
                fileResourceSet[key].PhysicalPath = filePath;
            }
            else
            {
                fileResourceSet[key] = new FileResource { PhysicalPath = filePath };
            }
            return fileResourceSet[key];
        }

        internal FileResource UpdateFileResource(string key, FileResource fileResource)
        {
            // Replaces the entry with the caller's object, storing null if null is passed.
            fileResourceSet[key] = fileResource;
            return fileResourceSet[key];
        }

        private string GetFilePath(string key)
        {
            var fileResource = GetFileResource(key);
            // The null check matters only when a null resource was stored directly; a fresh key
            // yields an empty resource and so a null path.
            if (fileResource != null)
            {
                return fileResource.PhysicalPath;
            }
            return null;
        }

        internal FileResource GetFileResource(string key)
        {
            // Reading creates and keeps an empty entry, so even a getter such as InputFilePath
            // adds the key to the dictionary.
            if (!fileResourceSet.ContainsKey(key))
            {
                fileResourceSet[key] = new FileResource();
            }
            return fileResourceSet[key];
        }
    }
}
