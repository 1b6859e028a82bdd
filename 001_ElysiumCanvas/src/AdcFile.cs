/*
 * Reads a memo value from settings text in INI form. The constructor keeps the raw text and also
 * parses it with IniParser. The Memo getter first scans the raw lines. It falls back to the Memo
 * key of the parsed Scenario section only when no line starts with the exact prefix.
 */
using System;

namespace Elysium.Canvas
{
    public class AdcFile
    {
        /// <summary>
        /// 設定内容
        /// </summary>
        private IniParser.Model.IniData iniData;
        private string contents;
        private readonly string sectionNameScenario = "Scenario";
        private readonly string keyNameMemo = "Memo";

        //-------------------------------------------
        #region [ property ]
        //-------------------------------------------
        /// <summary>
        /// 試験記述
        /// </summary>
        public string Memo
        {
            get
            {
                // The raw scan finds Memo= in any section, with no leading spaces, and keeps the
                // first match; for the line "Memo=abc\r" the result is "abc", because the trailing
                // carriage return is trimmed.
                if (!String.IsNullOrEmpty(contents))
                {
                    foreach (var line in contents.Split('\n'))
                    {
                        if (line.StartsWith("Memo="))
                        {
                            return line.Substring("Memo=".Length).TrimEnd('\r');
                        }
                    }
                }
                // Reached when the text is empty or has no line beginning with Memo=; null is
                // returned when neither the raw text nor the parsed section has the key.
                if (this.iniData != null && this.iniData.Sections.ContainsSection(this.sectionNameScenario))
                {
                    var section = this.iniData.Sections[this.sectionNameScenario];
                    if (section.ContainsKey(this.keyNameMemo))
                    {
                        return section[this.keyNameMemo];
                    }
                }
                return null;
            }
        }
        #endregion

        //-------------------------------------------
        #region [ constructor ]
        //-------------------------------------------
        public AdcFile(string contents)
        {
            this.contents = contents;

            var parser = new IniParser.StringIniParser();
            this.iniData = parser.ParseString(contents);

        }
        #endregion
    }
}
