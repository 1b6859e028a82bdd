using System.Collections.Generic;

namespace Elysium.Canvas
{
    /// <summary>
    /// Canvasで実行されたコンポーネントの終了時の状態を格納するクラスです。
    /// </summary>
    public class CanvasRpcResult
    {
        /// <summary>
        /// 処理の成否。成功時はtrueを返します。
        /// </summary>
        public bool Succeeded { get; set; }
        /// <summary>
        /// コンポーネント処理結果のエラーリスト。
        /// </summary>
        public List<Error> ErrorList { get; set; }

        /// <summary>
        /// コンポーネントの処理結果に関連するエラーを格納するクラスです。
        /// </summary>
        public class Error
        {
            /// <summary>
            /// エラーIDです。
            /// </summary>
            public string ErrorId { get; set; }
            /// <summary>
            /// エラーメッセージです。
            /// </summary>
            public string Message { get; set; }
        }
        /// <summary>
        /// Elybatch処理の結果を格納します
        /// </summary>
        public ElybatchExecResult ElybatchExecResult { get; set; }

        /// <summary>
        /// CanvasRpcResultインスタンスを生成します。
        /// </summary>
        public CanvasRpcResult()
        {
            // Always non-null after construction, so callers can test ErrorList.Any() without a
            // null check.
            ErrorList = new List<Error>();
        }
    }
}
