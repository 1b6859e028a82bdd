/*
 * Log entry shape that the trace listener serializes to JSON; the time defaults to UTC now, but
 * the listener always sets it explicitly.
 */
using System;

namespace Elysium.Canvas
{
	/// <summary>
	/// シェルドキュメントのバッファのインスタンスのデータ構造とRPCを経由して送られるデータ構造とのブリッジ
	/// </summary>
	public class Message
	{
		public string Text { get; set; }

		public string SessionId { get; set; }

		public int EventId { get; set; }

		public string Role { get; set; }

		public DateTime DateTime {get; set;}
		
		public int TraceLevel { get; set; }

		public Message()
		{
			this.DateTime = System.DateTime.UtcNow;
		}
	}
}
