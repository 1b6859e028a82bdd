namespace Elysium.Notification
{
	/// <summary>
	/// イベントIDのヘルパークラスです。
	/// </summary>
	public class EventId
	{
		/// <summary>
		/// イベントIDを取得します。
		/// </summary>
		public int Id { get; private set; }

		/// <summary>
		/// Guards Id so that concurrent Increment calls each get a distinct value.
		/// </summary>
		readonly object idLock = new object();
		/// <summary>
		/// IDを0で初期化します。
		/// </summary>
		public EventId()
		{
			Id = 0;
		}

		/// <summary>
		/// EventIDクラスの初期化の際、1から始めたくない数字が出たりした場合に利用してください。
		/// </summary>
		/// <param name="eventId">初期値</param>
		public EventId(EventId eventId)
		{
			// Copies the current value only. The two instances count independently afterwards.
			Id = eventId.Id;
		}

		/// <summary>
		/// IDをひとつ増やします。
		/// </summary>
		/// <returns>増えたIDです。</returns>
		public int Increment()
		{
			int currentId;
			lock (idLock)
			{
				Id = Id + 1;
				// Returns the value after the increment, so a fresh instance yields 1 first, then
				// 2.
				currentId = Id;
			}
			return currentId;
		}
	}

}
