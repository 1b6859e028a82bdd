/*
 * Carries a worker's registration data for WorkerProxy to deserialize. It also sends the RPC
 * request that asks a worker group's workers to register.
 */
using System.Collections.Generic;
using RabbitMQ.Client;

namespace Elysium.Canvas
{
    public class WorkerRegistration
    {
        public string WorkerQueueName { get; set; }

        public string WorkerHostname { get; set; }

        /// <summary>
        /// スレーブノードのIDを登録・送信する
        /// 1ホスト1ユーザーで複数のサービスを管理している場合は、
        /// それらを別々のワーカーに見せるためにPIDを含める
        /// </summary>
        public string SlaveNodeId { get; set; }

        public bool IsRebooted { get; set; }

        /// <summary>
        /// 登録・送信するサービスID（識別子の名前は用いない）
        /// </summary>
        public List<ServiceIdentifier> ComponentIdentityList { get; set; }
        public List<ComponentDefinition> ComponentDefinitionList { get; set; }

        /// <summary>
        /// For example, group "g1" targets exchange "asfalis.g1." plus the WorkerRpc suffix. The
        /// routing key and body are empty, and the RPC method travels only in the message header.
        /// </summary>
        public static void RequestWorkerRegistration(IModel channel, string workerGroup)
        {
            var exchangeName = string.Format("asfalis.{0}.{1}", workerGroup, Constants.ExchangeSuffix.WorkerRpc);
            var properties = channel.CreateBasicProperties();
            properties.Headers = new Dictionary<string, object>();
            properties.Headers[Constants.PropertyHeader.Method] = Constants.RpcMethod.RegisterWorker;
            channel.BasicPublish(exchangeName, "", properties, new byte[0]);
        }
    }

}
