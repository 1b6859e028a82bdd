using System;
using System.Linq;
using System.Text;

namespace Elysium.Notification
{
	using System.Diagnostics;
	using System.IO;
	using System.Xml;

	/// <summary>
	/// ログ出力を扱うクラスです。
	/// </summary>
	public sealed class Logger : IDisposable
	{
		/// <summary>
		/// スレッドセーフなトレースを提供するクラスを取得します。
		/// </summary>
		public TraceSource TraceSource { get; private set; }
		/// <summary>
		/// ログの先頭に時刻を付加するかどうかを取得または設定します。
		/// trueを設定すると、時刻が先頭に付加されます。
		/// falseを設定すると元々のテキストだけを出力します。
		/// </summary>
		public bool PrependDateTime { get; set; }

		/// <summary>
		/// Loggerクラスを初期化します。
		/// </summary>
		/// <param name="logPath">ログパス</param>
		/// <param name="name">トレース識別名</param>
		public Logger(string logPath, string name)
			: this(name)
		{
			// The listener is added on top of the source's configured listeners, so output also
			// reaches any listeners set in the application config.
			var textWriterTraceListener = new TextWriterTraceListener(logPath);
			this.TraceSource.Listeners.Add(textWriterTraceListener);
		}
		/// <summary>
		/// Loggerクラスを初期化します。
		/// </summary>
		/// <param name="name">トレース識別名</param>
		public Logger(string name)
		{
			// SourceLevels.All lets Verbose events through, which LogDebug needs. Any configured
			// switch for this name can still override it.
			TraceSource = new TraceSource(name, SourceLevels.All);
			PrependDateTime = false;
		}

		/// <summary>
		/// 情報ログを出力します。
		/// </summary>
		/// <param name="message">ログメッセージ</param>
		/// <param name="eventId">イベントID</param>
		public void LogInfo(string message, EventId eventId)
		{
			Log(message, TraceEventType.Information, eventId);
		}

		/// <summary>
		/// 情報ログを出力します。
		/// </summary>
		/// <param name="xml">XML</param>
		/// <param name="eventId">イベントID</param>
		public void LogInfoXml(string xml, EventId eventId)
		{
			var doc = new XmlDocument();
			// Malformed XML throws XmlException here, before anything is logged.
			doc.LoadXml(xml);
			Log(doc, TraceEventType.Information, eventId);
		}

		/// <summary>
		/// デバッグログを出力します。
		/// </summary>
		/// <param name="message">ログメッセージ</param>
		/// <param name="eventId">イベントID</param>
		public void LogDebug(string message, EventId eventId)
		{
			Log(message, TraceEventType.Verbose, eventId);
		}

		/// <summary>
		/// デバッグログを出力します。
		/// </summary>
		/// <param name="xml">XML</param>
		/// <param name="eventId">イベントID</param>
		public void LogDebugXml(string xml, EventId eventId)
		{
			var doc = new XmlDocument();
			doc.LoadXml(xml);
			Log(doc, TraceEventType.Verbose, eventId);
		}

		/// <summary>
		/// エラーログを出力します。
		/// </summary>
		/// <param name="ex">例外オブジェクト</param>
		/// <param name="eventId">イベントID</param>
		public void LogError(Exception ex, EventId eventId)
		{
			if (ex != null)
			{
				LogError(ex.Message, eventId);
				// The message and the stack trace are traced as two separate Error events sharing
				// the same id.
				LogError(ex.StackTrace, eventId);
			}
		}

		/// <summary>
		/// エラーログを出力します。
		/// </summary>
		/// <param name="message">ログメッセージ</param>
		/// <param name="ex">例外オブジェクト</param>
		/// <param name="eventId">イベントID</param>
		public void LogError(string message, Exception ex, EventId eventId)
		{
			LogError(message, eventId);
			// When ex is null, only the message is written.
			if (ex != null)
			{
				LogError(ex.Message, eventId);
				LogError(ex.StackTrace, eventId);
			}
		}

		/// <summary>
		/// エラーログを出力します。
		/// </summary>
		/// <param name="message">ログメッセージ</param>
		/// <param name="eventId">イベントID</param>
		public void LogError(string message, EventId eventId)
		{
			Log(message, TraceEventType.Error, eventId);
		}

		/// <summary>
		/// ログメッセージを出力します。
		/// </summary>
		/// <param name="doc">ログメッセージ</param>
		/// <param name="eventType">ログタイプ</param>
		/// <param name="eventId">イベントID</param>
		private void Log(XmlDocument doc, TraceEventType eventType, EventId eventId)
		{
			using (var output = new StringWriterUTF8())
			{
				// Saving through a UTF-8 writer makes the XML declaration read utf-8 rather than
				// the UTF-16 a plain StringWriter reports.
				doc.Save(output);
				Log(output.ToString(), eventType, eventId);
			}
		}
		/// <summary>
		/// ログメッセージを出力します。
		/// </summary>
		/// <param name="message">ログメッセージ</param>
		/// <param name="eventType">ログタイプ</param>
		/// <param name="eventId">イベントID</param>
		private void Log(string message, TraceEventType eventType, EventId eventId)
		{
			if (TraceSource != null)
			{
				if (PrependDateTime)
				{
					// 読みやすさ向上のため"0000/00/00 00:00:00"とする
					var now = DateTime.Now;
					// The event id is read at call time, so a shared EventId that is incremented
					// elsewhere changes the id of later entries. A null eventId throws here.
					TraceSource.TraceEvent(eventType, eventId.Id, "[{0} {1}] : {2}", now.ToShortDateString(), now.ToLongTimeString(), message);
				}
				else
				{
					// 日時を出力しないと自由な形式のログが出せる
					TraceSource.TraceEvent(eventType, eventId.Id, "{0}", message);
				}
				// バッファ内のメッセージを書き出し
				TraceSource.Flush();
			}
		}

		/// <summary>
		/// 使用しているリソースを解放します。
		/// </summary>
		private void Close()
		{
			foreach (TraceListener traceListener in TraceSource.Listeners)
			{
				// Only text writer listeners are closed. Other listeners on the source are left
				// open.
				if (traceListener is TextWriterTraceListener textWriterTraceListener)
				{
					textWriterTraceListener.Close();
				}
			}
		}

		/// <summary>
		/// インスタンスが保持しているリソースを破棄します。
		/// </summary>
		public void Dispose()
		{
			// After disposal, the closed text writer listeners remain in the collection.
			Close();
		}

		/// <summary>
		/// ラムダ式に組み込んで使用する、インスタンスを作成して返します。
		/// </summary>
		/// <returns>インスタンス。</returns>
		public Notifier GetNotifier(EventId eventId)
		{
			var notifier = new Notifier();

			notifier.SetNotifyingDebugAction(message =>
			{
				this.LogDebug(message, eventId);
			});
			notifier.SetNotifyingInfoAction(message =>
			{
				this.LogInfo(message, eventId);
			});
			notifier.SetNotifyingErrorAction((message, ex) =>
			{
				// Only debug, info and error are wired up. Warn, NotifyTime and NotifyProgress do
				// nothing on this notifier, and Confirm keeps its default of yes.
				this.LogError(message, ex, eventId);
			});

			return notifier;
		}

		/// <summary>
		/// 出力の文字コードをUTF-8にしたStringWriter。
		/// </summary>
		internal class StringWriterUTF8 : StringWriter
		{
			/// <summary>
			/// 文字コードを取得します。
			/// </summary>
			public override Encoding Encoding
			{
				// Only the reported encoding changes. The text itself is still held in memory as a
				// .NET string.
				get { return Encoding.UTF8; }
			}
		}
	}

}
