/*
 * Sends JSON requests to the master service queue of a worker group and reads the JSON replies,
 * built on the RabbitMQ SimpleRpcClient. CallAsync publishes a request with a method name header,
 * a fresh correlation id and the reply queue, and stores that id. The Retrieve methods then wait
 * for the reply carrying the stored id. Only the latest id is kept, so each call must be retrieved
 * before the next call is made on the same client. RetrieveCanvasRpcResult also raises OnRetrieved
 * so listeners can read the decoded result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.MessagePatterns;
using RabbitMQ.Client.Events;

namespace Elysium.Canvas
{
	/// <summary>
	/// マルチコア・クイックサービスとマスター処理とのRPC通信に用います。
	/// </summary>
	public class MasterServiceRpcClient : SimpleRpcClient
	{
		/// <summary>
		/// MasterServiceRpcクライアントインスタンスを生成します。
		/// </summary>
		/// <param name="channel">メッセージングチャネル</param>
		/// <param name="workerGroup">ワーカーグループ名</param>
		/// <returns>MasterServiceRpcクライアントインスタンス</returns>
		public static MasterServiceRpcClient Create(IModel channel, string workerGroup)
		{
			// For worker group g the queue is asfalis.g.master_service_rpc, declared durable,
			// non-exclusive and not auto-deleted.
			string queueName = "asfalis." + workerGroup + "." + Constants.ExchangeSuffix.MasterServiceRpc;
			channel.QueueDeclare(queueName, true, false, false, null);
			return new MasterServiceRpcClient(channel, queueName);
		}
		/// <summary>
		/// MasterServiceRpcクライアントを生成します。
		/// </summary>
		/// <param name="channel">メッセージングチャネル</param>
		/// <param name="queueName">RPCキュー名</param>
		private MasterServiceRpcClient(IModel channel, string queueName) : base(channel, queueName)
		{

		}
		public ComponentDefinition FindComponentDefinition(ServiceIdentifier serviceIdentifier)
        {
            this.CallAsync(Constants.RpcMethod.FindComponentDefinition, serviceIdentifier);
            return Retrieve<ComponentDefinition>();
		}
        public List<ServiceIdentifier> GetEnabledServiceIdentifierList()
		{
            // The request body is an empty JSON string because this method needs no argument.
            CallAsync(Constants.RpcMethod.GetEnabledServiceIdentifierList, "");
            return Retrieve<List<ServiceIdentifier>>();
		}

        public CanvasRpcResult ExecuteJob(JobConfiguration jobConfiguration)
		{
            this.CallAsync(Constants.RpcMethod.EnqueueJob, jobConfiguration);
            return RetrieveCanvasRpcResult();
		}
        public CanvasRpcResult RetrieveCanvasRpcResult()
		{
            var envelope = this.RetrieveReply(_correlationId);
            // A null envelope becomes a failed result with one error message instead of a
            // deserialization attempt, and OnRetrieved is not raised.
            if (envelope == null)
                return new CanvasRpcResult
                {
                    Succeeded = false,
                    ErrorList = { new CanvasRpcResult.Error { Message = "NULL result is retrieved" } }
                };
            var result = JsonConvert.DeserializeObject<CanvasRpcResult>(Encoding.UTF8.GetString(envelope.Body));
            if (OnRetrieved != null)
            {
                OnRetrieved(this, new RetrievedEventArgs
                {
                    RpcResult = result
                });
            }
            return result;
		}
        private string _correlationId = null;
        public void CallAsync(string methodName, object obj)
		{
			// The reply subscription must exist before its queue name can be set as ReplyTo.
			EnsureSubscription();

			IBasicProperties requestProperties = Model.CreateBasicProperties();
			requestProperties.CorrelationId = Guid.NewGuid().ToString();
			requestProperties.ReplyTo = Subscription.QueueName;

			requestProperties.Headers = new Dictionary<string, object>
			{
				{ Constants.PropertyHeader.Method, methodName}
			};
			string message = JsonConvert.SerializeObject(obj);
			this.Cast(requestProperties, Encoding.UTF8.GetBytes(message));
            // Overwrites the id of any earlier call, so that call's reply can no longer be matched
            // by the Retrieve methods.
            _correlationId = requestProperties.CorrelationId;
		}

		public BasicDeliverEventArgs Retrieve()
		{
			return this.RetrieveReply(_correlationId);
		}
		
		private T Retrieve<T>()
		{
            BasicDeliverEventArgs _;
            return Retrieve<T>(out _);
		}

        private T Retrieve<T>(out BasicDeliverEventArgs eventArgs)
		{
            eventArgs = Retrieve();
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(eventArgs.Body));
		}

        internal delegate void OnRetrievedEventHandler(object sender, RetrievedEventArgs args);
        internal event OnRetrievedEventHandler OnRetrieved;

        public class RetrievedEventArgs : EventArgs
        {
            public CanvasRpcResult RpcResult { get; set; }
        }
	}
}
