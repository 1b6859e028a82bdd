using System;
using System.Reflection;
using Elysium.WorkerLauncher.ViewModel;

namespace Elysium.Tests.LauncherDriver
{
	/// <summary>
	/// Test helper: does what 009's MainWindow does with its LauncherViewModel (OnLoaded on this
	/// process's command line, close on RequestClose), without the WPF window, which does not run
	/// under Mono. Prints Message and whether the window would close; exits with ErrorCode.
	/// </summary>
	public static class Program
	{
		public static int Main()
		{
			var viewModel = new LauncherViewModel();
			var closed = false;
			viewModel.RequestClose += delegate { closed = true; };
			viewModel.OnLoaded();
			Console.WriteLine(viewModel.Message);
			Console.WriteLine(closed ? "[window closed]" : "[window open]");
			return (int)typeof(LauncherViewModel).GetProperty("ErrorCode", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewModel);
		}
	}
}
