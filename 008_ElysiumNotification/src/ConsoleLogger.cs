using System;

namespace Elysium.Notification
{
	/// <summary>
	/// コンソールにログを出力するクラスです。
	/// </summary>
	public sealed class ConsoleLogger
	{
		/// <summary>
		/// アプリケーションの名称を取得します。
		/// </summary>
		public string ApplicationName { get; private set; }

		/// <summary>
		/// ログの出力先ファイルパスを取得または設定します。
		/// </summary>
		public string LogFilePath { get; set; }

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="applicationName">アプリケーションの名称。</param>
		public ConsoleLogger(string applicationName)
		{
			// ApplicationName is written into every dated line, so it should be set to the name
			// readers will search the log for.
			ApplicationName = applicationName;
		}

		/// <summary>
		/// デバッグログを出力します。
		/// </summary>
		/// <param name="message">ログに出力するメッセージ。</param>
		public void LogDebug(string message)
		{
			LogWithDate(message, "DEBUG");
		}

		/// <summary>
		/// 通知ログを出力します。
		/// </summary>
		/// <param name="message">ログに出力するメッセージ。</param>
		public void LogInfo(string message)
		{
			LogWithDate(message, "INFO");
		}

		/// <summary>
		/// 警告ログを出力します。
		/// </summary>
		/// <param name="message">ログに出力するメッセージ。</param>
		public void LogWarn(string message)
		{
			LogWithDate(message, "WARN");
		}

		/// <summary>
		/// エラーログを出力します。
		/// </summary>
		/// <param name="message">ログに出力するメッセージ。</param>
		public void LogError(string message)
		{
			LogWithDate(message, "ERROR");
		}

		/// <summary>
		/// エラーログを出力します。
		/// </summary>
		/// <param name="ex">ログに出力する例外オブジェクト。</param>
		public void LogError(Exception ex)
		{
			// A null exception writes nothing, so LogError(message, null) leaves only the message
			// line.
			if (ex != null)
			{
				LogError(ex.Message);
				// The stack trace goes through Log directly and gets no date, name or type prefix,
				// but its own newline. It can be null when the exception was never thrown.
				Log(ex.StackTrace + Environment.NewLine);
			}
		}

		/// <summary>
		/// エラーログを出力します。
		/// </summary>
		/// <param name="message">ログに出力するメッセージ。</param>
		/// <param name="ex">ログに出力する例外オブジェクト。</param>
		public void LogError(string message, Exception ex)
		{
			LogError(message);
			LogError(ex);
		}
		
		/// <summary>
		/// 日時を付加したログを指定のタイプで出力します。
		/// </summary>
		/// <param name="message">ログに出力するメッセージ。</param>
		/// <param name="type">ログのタイプ。</param>
		private void LogWithDate(string message, string type)
		{
			// Every dated entry carries its own newline, so the console and the file receive whole
			// lines. Example: "[date time] App (WARN) disk low".
			var text = $"[{DateTime.Now}] {ApplicationName} ({type}) {message}{Environment.NewLine}";
			Log(text);
		}

		/// <summary>
		/// 指定のメッセージをログに出力します。
		/// </summary>
		/// <param name="message">ログに出力するメッセージ。</param>
		private void Log(string message)
		{
			// A null or empty path sends output to the console. Setting LogFilePath later
			// redirects all further output without a new instance.
			if (string.IsNullOrEmpty(LogFilePath))
			{
				Console.Write(message);
				return;
			}
			try
			{
				// The file is opened and closed on every call, so entries reach disk at once but
				// each write pays the open cost.
				System.IO.File.AppendAllText(LogFilePath, message);
			}
			catch (Exception ex)
			{
				// If the append fails, the entry still reaches the console, followed by the
				// failure reason, so no message is silently lost.
				Console.Write(message);
				Console.Write(ex.Message);
			}
		}

		/// <summary>
		/// ラムダ式に組み込んで使用する、インスタンスを作成して返します。
		/// </summary>
		/// <returns>作成したインスタンス。</returns>
		public Notifier GetNotifier()
		{
			var notifier = new Notifier();

			notifier.SetNotifyingDebugAction(message =>
			{
				this.LogDebug(message);
			});
			notifier.SetNotifyingInfoAction(message =>
			{
				this.LogInfo(message);
			});
			notifier.SetNotifyingErrorAction((message, ex) =>
			{
				this.LogError(message, ex);
			});
			// Timing messages are logged at INFO level, the same as ordinary information.
			notifier.NotifyingTimeAction = message =>
			{
				this.LogInfo(message);
			};
			notifier.SetWarnAction(message =>
			{
				LogWarn(message);
			});
			// Every confirmation is answered yes so that unattended runs never block. No progress
			// action is set, so NotifyProgress does nothing here.
			notifier.SetConfirmFunc(message =>
			{
				// 非対話モードに対応させる
				return true;
			});

			return notifier;
		}
	}
}
