/*
 * Groups the fixed strings shared by the RPC and logging code: method names sent in a message
 * header, role and session markers, queue or exchange suffixes, and header keys.
 */
namespace Elysium.Canvas
{
	public class Constants
	{
		//[ fields ]---------------------------------------------
		/// <summary>
		/// RPCメソッド名を格納します。
		/// </summary>
		public class RpcMethod
		{
			/// <summary>
			/// Each value travels in the method header of a request built by
			/// MasterServiceRpcClient.CallAsync.
			/// </summary>
			public static readonly string RegisterWorker = "register_worker";
			public static readonly string FindComponentDefinition = "find_component_definition";
			public static readonly string GetEnabledServiceIdentifierList = "get_enabled_service_identifier_list";
			public static readonly string NotifyJobFinish = "notify_job_finish";
			public static readonly string NotifyJobProgress = "notify_job_progress";
			public static readonly string EnqueueJob = "enqueue_job";
			public static readonly string RequestWorkerJobStatus = "request_worker_job_status";
		}

		/// <summary>
		/// Role codes carried in log messages; the trace listener tags its own entries with C
		/// rather than this value.
		/// </summary>
		public class Role
		{
			/// <summary>
			/// マスターを表します。
			/// </summary>
			public static readonly string Master = "M";
		}
		
		public class SessionId
		{
			/// <summary>
			/// セッション名をマスター処理であることを示す値から算出する際に用いる文字列を表します。
			/// </summary>
			public static readonly string Master = "_master_";
		}
		
		/// <summary>
		/// Exchangをサフィックスを格納します。
		/// </summary>
		public class ExchangeSuffix
		{
			public static readonly string WorkerRpc = "worker_rpc";
			/// <summary>
			/// Appended to the worker group to form the master service queue name,
			/// asfalis.&lt;group&gt;.master_service_rpc.
			/// </summary>
			public static readonly string MasterServiceRpc = "master_service_rpc";
		}

        /// <summary>
        /// Header keys for request properties; CallAsync sets only the Method key.
        /// </summary>
        public class PropertyHeader
        {
            /// <summary>
            /// IBasicProperties.Headersのkeyにわたす。メソッドの名前
            /// </summary>
            public static readonly string Method = "x-asfalis-method";
            /// <summary>
            /// IBasicProperties.Headersのkeyにわたす。workeryキューの名前。レスポンスを受けつようのキューを指定する。
            /// </summary>
            public static readonly string WorkerQueueName = "x-asfalis-worker-queue-name";
        }
	}
}
