/*
 * Collects a child job's name and parameters from a Ruby Hash as string pairs.
 */
using System.Collections.Generic;
using IronRuby.Builtins;

namespace Elysium.Canvas
{
    /// <summary>
    /// 親ジョブから依頼される子ジョブの情報
    /// （当初はsubprocessを目標としていたが未着手）
    /// </summary>
    public class SubProcess
    {
        public string Name { get; set; }
        public List<KeyValuePair<string, string>> ParameterList { get; set; }

        public SubProcess()
        {
            ParameterList = new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Name is overwritten on each call but pairs are appended. Keys and values pass through
        /// ToString, for example "size" =&gt; 3 becomes ("size", "3").
        /// </summary>
        public void Add(string name, Hash value)
        {
            Name = name;
            foreach (var pair in value)
            {
                ParameterList.Add(new KeyValuePair<string, string>(pair.Key.ToString(), pair.Value.ToString()));
            }
        }
    }
}
