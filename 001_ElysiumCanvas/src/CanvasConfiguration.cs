namespace Elysium.Canvas
{
	/// <summary>
	/// Elysium Canvasが利用するクウィックファイルのコンフィグレーションです。
	/// </summary>
	public class CanvasConfiguration
	{
		/// <summary>
		/// キューホストの名前を取得します。
		/// </summary>
		public string QueueHostName { get; private set; }
		/// <summary>
		/// ワーカーグループの名前を取得します。
		/// </summary>
		public string WorkerGroup { get; private set; }
		/// <summary>
        /// ダウンロードされたジョブファイルが置かれた場所を示す共有格納場所に
        /// アクセスする際のルートパスを取得したり、値を設定したりします。
		/// </summary>
		public string SharedWorkdir { get; internal set; }

		/// <summary>
		/// 新規にCanvasConfigurationインスタンスを生成します。
		/// </summary>
		/// <param name="queueHostName">キューホストの名前</param>
		/// <param name="workerGroup">ワーカーグループの名前</param>
		/// <param name="sharedWorkDirRoot">ダウンロードされたジョブファイルが還される場所を示す共有格納場所にアクセスする際のルートパス</param>
		public CanvasConfiguration(string queueHostName, string workerGroup, string sharedWorkDirRoot)
		{
			// No argument is checked; the listener built from a worker group alone passes null for
			// host and workdir.
			this.QueueHostName = queueHostName;
			this.WorkerGroup = workerGroup;
			this.SharedWorkdir = sharedWorkDirRoot;
		}
	}
}
