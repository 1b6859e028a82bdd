/*
 * Keeps ordered pairs of key and value text for a component.
 */
using System.Collections.Generic;

namespace Elysium.Canvas
{
    /// <summary>
    /// コンポーネントに渡すキーと値の組を保持します。
    /// </summary>
    public class ParameterFile
    {
        public List<KeyValuePair<string, string>> ParameterList { get; set; }

        public ParameterFile()
        {
            ParameterList = new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// 同じキーの値を置き換えてパラメータを追加します。
        /// </summary>
        public void AddPrimaryParameter(string key, string value)
        {
            // Removing all matches first keeps keys unique and moves a re-added key to the end:
            // adding a=1, b=2, then a=3 leaves b=2, a=3.
            ParameterList.RemoveAll(keyValue => keyValue.Key == key);
            ParameterList.Add(new KeyValuePair<string, string>(key, value));
        }
    }
}
