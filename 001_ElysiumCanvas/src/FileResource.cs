/*
 * Wraps a file path passed to or produced by a component and can copy that file into a directory.
 */
using System.IO;

namespace Elysium.Canvas
{
    /// <summary>
    /// コンポーネントに渡すファイルを表します。
    /// </summary>
    public class FileResource
    {
        /// <summary>
        /// ファイルへのフルパスです。
        /// </summary>
        public string PhysicalPath { get; set; }

        /// <summary>
        /// ファイルを指定したディレクトリに上書きコピーします。
        /// </summary>
        /// <param name="directory">コピー先ディレクトリ</param>
        internal void CopyTo(string directory)
        {
            // Does nothing without a path; otherwise the copy keeps the file name and overwrites a
            // same-named file in the target.
            if (PhysicalPath != null)
            {
                File.Copy(PhysicalPath, Path.Combine(directory, Path.GetFileName(PhysicalPath)), true);
            }
        }
    }
}
