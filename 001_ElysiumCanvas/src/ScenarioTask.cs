/*
 * Holds a job's input file and output directory and serializes them with Json.NET.
 * Session.ParseConfig deserializes the same shape.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Elysium.Canvas
{
    /// <summary>
    /// ワーカーの実行するジョブの任務
    /// RabbitMQに渡すJson形式を生成・判別するもの
    /// </summary>
    public class ScenarioTask
    {
        public string InputFile { get; set; }
        public string OutputDir { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
