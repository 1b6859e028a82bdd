namespace Elysium.Tests.Helpers
{
	public static class Wait
	{
		/// <summary>Polls the condition for up to ten seconds.</summary>
		public static bool For(System.Func<bool> condition)
		{
			for (var i = 0; i < 100; i++)
			{
				if (condition())
				{
					return true;
				}
				System.Threading.Thread.Sleep(100);
			}
			return false;
		}
	}
}
