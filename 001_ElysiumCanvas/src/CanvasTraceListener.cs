/*
 * Publishes trace output as JSON log messages to a fanout exchange on a RabbitMQ connection, named
 * after the worker group. TraceEvent, Write and WriteLine all pass into Log, which tags each entry
 * with role C and the session id given at construction. Log reuses one channel and opens a fresh
 * one from Connection when it is missing or closed. It does nothing while no connection is set.
 * Dispose closes the current channel.
 */
using System;
using RabbitMQ.Client;
using System.Text;
using Newtonsoft.Json;
using System.Net.Security;

namespace Elysium.Canvas
{
	public class CanvasTraceListener : System.Diagnostics.TraceListener
	{
		private IModel _channel;
		readonly CanvasConfiguration _configuration;
		readonly string _sessionId;
		public IConnection Connection { private get; set; }

		/// <summary>
		/// Leaves Connection and the session id unset, so Log publishes nothing until a connection
		/// is assigned through the Connection property.
		/// </summary>
		public CanvasTraceListener(string workerGroup)
		{
			_configuration = new CanvasConfiguration(null, workerGroup, null);
		}

		public CanvasTraceListener(CanvasConfiguration configuration, IConnection connection, string sessionId)
		{
			this._configuration = configuration;
			this._sessionId = sessionId;
			// Log publishes through this connection.
			this.Connection = connection;
			this._channel = connection.CreateModel();
		}

		public override void TraceEvent(System.Diagnostics.TraceEventCache eventCache, string source, System.Diagnostics.TraceEventType eventType, int id, string format, params object[] args)
		{
			// The event time supplied by the tracing framework in eventCache is sent as the entry
			// time, unlike Write, which uses the local clock.
			var text = string.Format(format, args);
			Log(eventType, text, "C", this._sessionId, id, eventCache.DateTime);
		}

		public override void Write(string message)
		{
			// Plain Write calls are published as information entries without an event id.
			Log(System.Diagnostics.TraceEventType.Information, message, "C", this._sessionId, 0, DateTime.Now);
		}

		public override void WriteLine(string message)
		{
			Write(message);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this._channel != null)
			{
				this._channel.Close();
			}
		}

		public void Log(System.Diagnostics.TraceEventType eventType, string text, string role, string sessionId, int eventId, DateTime dateTime)
		{
			if (this.Connection == null)
				return;

			if (this._channel == null)
			{
				this._channel = this.Connection.CreateModel();
			}
			else if (this._channel.IsClosed)
			{
				// A closed channel is replaced only while the connection is still open; otherwise
				// the entry is dropped.
				if (!this.Connection.IsOpen)
					return;
				this._channel = this.Connection.CreateModel();
			}
			if (this._channel == null)
			{
				return;
			}

			// to avoid ".IsClosed property indicates true, but the IModel event hadn't been received"
			// https://www.assembla.com/spaces/rabbitmq-dotnet-client/tickets/3044
			lock (this._channel)
			{
				if (this._channel.IsClosed)
				{
					return;
				}

				// Declared on every call so the exchange exists before publishing; for worker
				// group g the name is asfalis.g.logs, durable, and fanout so every bound queue
				// receives each entry.
				var exchangeName = $"asfalis.{this._configuration.WorkerGroup}.logs";
				this._channel.ExchangeDeclare(exchangeName, "fanout", true);
				var traceLevel = 0;
				// Maps event types to levels 1 to 4; any other type, such as Critical, keeps level
				// 0.
				switch (eventType)
				{
					case System.Diagnostics.TraceEventType.Error:
						traceLevel = 1; break;
					case System.Diagnostics.TraceEventType.Warning:
						traceLevel = 2; break;
					case System.Diagnostics.TraceEventType.Information:
						traceLevel = 3; break;
					case System.Diagnostics.TraceEventType.Verbose:
						traceLevel = 4; break;
				}
				var message = JsonConvert.SerializeObject(new Message
				{
					Text = text,
					SessionId = sessionId,
					TraceLevel = traceLevel,
					EventId = eventId,
					Role = role,
					DateTime = dateTime
				});

				// Checked again because the channel may close while the message is being built.
				if (this._channel.IsClosed)
				{
					return;
				}

				this._channel.BasicPublish(exchangeName, "", null, Encoding.UTF8.GetBytes(message));
			}
		}
	}
}
