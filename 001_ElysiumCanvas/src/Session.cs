/*
 * Holds the state a Canvas script works with: configuration, a RabbitMQ connection, a GUID session
 * id and the components the script creates. Runner.OpenSession constructs it and calls
 * ConnectToQueueHost, which opens the connection and attaches a CanvasTraceListener to the session
 * logger. Dispose releases the listener, connection and logger. CreateComponent advances the
 * shared event id and records components unless FindingFirstServiceMode is set. ParseConfig reads
 * the task JSON whose path Runner passes to scripts as ARGV.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using IronRuby;
using Microsoft.Scripting.Hosting;
using Newtonsoft.Json;
using RabbitMQ.Client;
using Elysium;
using Elysium.Notification;

namespace Elysium.Canvas
{
    public sealed class Session : IDisposable
    {
        public List<ClientComponent> ClientComponentList { get; set; }

        private readonly CanvasConfiguration _configuration;
        private readonly EventId _eventId;
        private readonly Logger _logger;

        /// <summary>
        /// The setter writes into the configuration object itself, so anything else holding that
        /// configuration sees the new value.
        /// </summary>
        public string SharedWorkdir
        {
            get { return _configuration.SharedWorkdir; }
            set
            {
                _configuration.SharedWorkdir = value;
            }
        }

        /// <summary>
        /// The keys are fixed snake_case strings. Fields missing from the JSON come through as null
        /// values.
        /// </summary>
        public Dictionary<string,string> ParseConfig(string taskFilePath)
        {
            var task = JsonConvert.DeserializeObject<ScenarioTask>(File.ReadAllText(taskFilePath));
            return new Dictionary<string, string>
            {
                {"shared_workdir", SharedWorkdir},
                {"inputfile", task.InputFile},
                {"outputdir", task.OutputDir}
            };
        }

        public ClientComponent CreateComponent(string serviceId, string cadVersion = null)
        {
            var id = new ServiceIdentifier
            {
                ServiceId = serviceId
                , CadVersion = cadVersion
            };

            _eventId.Increment();
            var clientComponent = ClientComponent.Create(this, id, _eventId);

            // In finding mode, components are created but not recorded, so a traversal leaves
            // ClientComponentList unchanged.
            if (!FindingFirstServiceMode)
            {
                ClientComponentList.Add(clientComponent);
            }

            return clientComponent;
        }

        /// <summary>
        /// ジョブワーカーグループ
        /// </summary>
        public string WorkerGroup { get { return _configuration.WorkerGroup; } }

        /// <summary>
        /// 各種RPCやサービスキャッシュにつなぐためのコネクション
        /// </summary>
        public IConnection Connection { get; private set; }

        /// <summary>
        /// ルート処理（ClientComponentを発見しても実行せず名前を返す）
        /// </summary>
        public bool FindingFirstServiceMode { get; set; }

        /// <summary>
        /// セッションID
        /// </summary>
        public string Id { get; private set; }

        public Session(EventId eventId, CanvasConfiguration configuration)
        {
            _eventId = eventId;
            _configuration = configuration;
            // This GUID is also given to the trace listener created in ConnectToQueueHost.
            Id = System.Guid.NewGuid().ToString();
            ClientComponentList = new List<ClientComponent>();
            FindingFirstServiceMode = false;
            _logger = new Logger("Canvas.Session");
        }

        /// <summary>
        /// The listener is attached only when the connection is first created, so repeated calls
        /// add no duplicates. With an existing connection, the method returns true without checking
        /// IsOpen.
        /// </summary>
        internal bool ConnectToQueueHost()
        {
            // オプション等で From file された場合は既に Connection がある
            if (Connection == null)
            {
                var factory = new ConnectionFactory() { HostName = _configuration.QueueHostName };
                Connection = factory.CreateConnection();

                var traceListener = new CanvasTraceListener(_configuration, Connection, Id);
                _logger.TraceSource.Listeners.Add(traceListener);

                return Connection.IsOpen;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// This overload writes to the session logger, while LogInfo(object) goes to the notifier.
        /// </summary>
        public void LogInfo(string message, EventId eventId)
        {
            _logger.LogInfo(message, eventId);
        }

        public Notifier Notifier { get; set; }

        /// <summary>
        /// If no Notifier is set, the message is dropped. Runner uses this overload to surface
        /// script errors.
        /// </summary>
        public void LogInfo(object message)
        {
            if (Notifier != null)
            {
                Notifier.NotifyInfo(message.ToString());
            }
        }

        /// <summary>
        /// Listeners are disposed before the connection they were created with, and only
        /// CanvasTraceListener instances are disposed here.
        /// </summary>
        public void Dispose()
        {
            foreach (var listener in _logger.TraceSource.Listeners)
            {
                var canvasListener = listener as CanvasTraceListener;
                if (canvasListener != null)
                    canvasListener.Dispose();
            }

            if (Connection != null)
                Connection.Dispose();

            if (_logger != null)
                _logger.Dispose();
        }

        /// <summary>
        /// 複数言語でセッション例外を発生させる
        /// </summary>
        public class FoundFirstServiceInScriptException : Exception
        {
            /// <summary>
            /// スクリプト中で初めて生成されたクライアントコンポーネント
            /// セッション起動時にはスクリプトがこれを参照するもよう
            /// </summary>
            public ComponentDefinition FirstComponentDefinitionInScript { get; set; }
        }
    }
}
