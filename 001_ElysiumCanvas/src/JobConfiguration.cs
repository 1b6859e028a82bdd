using Newtonsoft.Json;

namespace Elysium.Canvas
{
    /// <summary>
    /// Serialized as the payload of the enqueue_job RPC.
    /// </summary>
    public class JobConfiguration
    {
        /// <summary>
        /// パラメータセットを保持します。
        /// </summary>
        public ParameterSet ParameterSet { get; set; }
        /// <summary>
        /// コンポーネント識別名を保持します。
        /// </summary>
        public ServiceIdentifier ServiceIdentifier { get; set; }
        /// <summary>
        /// 作業ディレクトリを保持します。
        /// </summary>
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// クライアントで動作するコンポーネントのための連番を保持します。
        /// Notification.EventId.Idです。
        /// </summary>
        public int ClientComponentIndex { get; set; }
        /// <summary>
        /// セッションIDを保持します。
        /// </summary>
        public string SessionId { get; set; }
        /// <summary>
        /// 個別指定のコンポーネントディレクトリ名の末尾にスラッシュを区切り記号としてつけて作成されたディレクトリ名を保持します。
        /// </summary>
        public string ComponentWorkingDirectorySuffix { get; set; }
    }
}
