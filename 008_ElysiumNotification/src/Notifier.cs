using System;

namespace Elysium.Notification
{
	using System.Xml;

	/// <summary>
	/// 画面とログの両方に情報を書き込むクラスです。
	/// </summary>
	public class Notifier
	{
		/// <summary>
		/// エラー出力アクションです。
		/// </summary>
		private Action<string, Exception> notifyingErrorAction;

		/// <summary>
		/// 情報出力アクションです。
		/// </summary>
		private Action<string> notifyingInfoAction;

		/// <summary>
		/// デバッグ出力アクションです。
		/// </summary>
		private Action<string> notifyingDebugAction;

		/// <summary>
		/// プログレスバー更新のアクションです。
		/// </summary>
		private Action<int> notifyingProgressAction;

		/// <summary>
		/// 警告のアクションです。
		/// </summary>
		private Action<string> warnAction;

		/// <summary>
		/// エラー出力アクションを設定します。
		/// </summary>
		/// <param name="action">アクション。</param>
		public void SetNotifyingErrorAction(Action<string, Exception> action)
		{
			// Passing null disables error output. Every Notify method checks for a missing action
			// and does nothing.
			notifyingErrorAction = action;
		}

		/// <summary>
		/// 情報出力アクションを設定します。
		/// </summary>
		/// <param name="action">アクション。</param>
		public void SetNotifyingInfoAction(Action<string> action)
		{
			notifyingInfoAction = action;
		}

		/// <summary>
		/// デバッグ出力アクションを設定します。
		/// </summary>
		/// <param name="action">アクション。</param>
		public void SetNotifyingDebugAction(Action<string> action)
		{
			notifyingDebugAction = action;
		}

		/// <summary>
		/// プログレスバー更新アクションを設定します。
		/// </summary>
		/// <param name="action">アクション。</param>
		public void SetNotifyingProgressAction(Action<int> action)
		{
			notifyingProgressAction = action;
		}

		/// <summary>
		/// 確認のアクションを設定します。
		/// </summary>
		/// <param name="func">アクション。</param>
		public void SetConfirmFunc(Func<string,bool> func)
		{
			confirmFunc = func;
		}

		/// <summary>
		/// 警告のアクションを設定します。
		/// </summary>
		/// <param name="action">アクション。</param>
		public void SetWarnAction(Action<string> action)
		{
			warnAction = action;
		}

		/// <summary>
		/// 時刻出力アクションを取得または設定します。
		/// </summary>
		public Action<string> NotifyingTimeAction { get; set; }

		/// <summary>
		/// 情報出力アクションを取得します。
		/// </summary>
		public Action<string> NotifyInfoAction { get { return notifyingInfoAction; } }

		/// <summary>
		/// 通知エラーを行います。
		/// </summary>
		/// <param name="message">エラーメッセージ。</param>
		/// <param name="ex">例外。</param>
		public void NotifyError(string message, Exception ex = null)
		{
			if (notifyingErrorAction != null)
			{
				notifyingErrorAction(message, ex);
			}
		}

		/// <summary>
		/// 通知出力を行います。
		/// </summary>
		/// <param name="message">出力メッセージ。</param>
		/// <param name="indent">インデント。</param>
		public void NotifyInfo(string message, int indent = 0)
		{
			if (notifyingInfoAction != null)
			{
				notifyingInfoAction(this.CreateIndentedMessage(message, indent));
			}
		}

		/// <summary>
		/// 通知出力を行います。
		/// </summary>
		/// <param name="doc">XMLドキュメント。</param>
		/// <param name="indent">インデント。</param>
		public void NotifyInfo(XmlDocument doc, int indent = 0)
		{
			// The XML is serialized with a utf-8 declaration and then indented like ordinary text.
			// Only its first line receives the indent.
			using (var output = new Logger.StringWriterUTF8())
			{
				doc.Save(output);
				this.NotifyInfo(output.ToString(), indent);
			}
		}

		/// <summary>
		/// 時刻付き通知出力を行います。
		/// </summary>
		/// <param name="message">出力メッセージ。</param>
		/// <param name="indent">インデント。</param>
		public void NotifyTime(string message, int indent = 0)
		{
			if (this.NotifyingTimeAction != null)
			{
				// The message is only indented here. Any time stamp must come from the action
				// itself.
				this.NotifyingTimeAction(this.CreateIndentedMessage(message, indent));
			}
		}

		/// <summary>
		/// デバッグ出力を行います。
		/// </summary>
		/// <param name="message">出力メッセージ。</param>
		/// <param name="indent">インデント。</param>
		public void NotifyDebug(string message, int indent = 0)
		{
			if (notifyingDebugAction != null)
			{
				notifyingDebugAction(this.CreateIndentedMessage(message, indent));
			}
		}

		/// <summary>
		/// 通知出力を行います。
		/// </summary>
		/// <param name="doc">XMLドキュメント。</param>
		/// <param name="indent">インデント。</param>
		public void NotifyDebug(XmlDocument doc, int indent = 0)
		{
			using (var output = new Logger.StringWriterUTF8())
			{
				doc.Save(output);
				this.NotifyDebug(output.ToString(), indent);
			}
		}

		/// <summary>
		/// プログレスバーを更新します。
		/// </summary>
		/// <param name="progress">進捗状況。</param>
		public void NotifyProgress(int progress)
		{
			if (notifyingProgressAction != null)
			{
				// The value is passed on unchanged, with no range check.
				notifyingProgressAction(progress);
			}
		}

		/// <summary>
		/// By default every confirmation succeeds, so a notifier with no confirm function never
		/// blocks.
		/// </summary>
		private Func<string,bool> confirmFunc = message => true;
		/// <summary>
		/// 確認を行い、その結果によるコールバックを行います。
		/// </summary>
		/// <param name="message">メッセージ。</param>
		public bool Confirm(string message)
		{
			// Setting the function to null also means yes, matching the default.
			if (confirmFunc == null)
			{
				// 確認動作を定義していなかったら
				// 確認する必要もない場面だと思うので
				// 関数の処理として完遂させる
				return true;
			}
			return confirmFunc.Invoke(message);
		}

		/// <summary>
		/// 警告を行います。
		/// </summary>
		/// <param name="message">メッセージ。</param>
		public void Warn(string message)
		{
			if (warnAction != null)
			{
				warnAction(message);
			}
		}

		/// <summary>
		/// インデントしたメッセージを生成します。
		/// </summary>
		/// <param name="message">メッセージ。</param>
		/// <param name="indent">インデント。</param>
		/// <returns>インデントしたメッセージ。</returns>
		private string CreateIndentedMessage(string message, int indent)
		{
			// Each indent level adds two spaces, so indent 3 gives six leading spaces. A negative
			// indent throws ArgumentOutOfRangeException.
			return new string(' ', indent * 2) + message;
		}
	}
}
