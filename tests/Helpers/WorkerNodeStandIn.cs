using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Elysium.Tests.Helpers
{
	/// <summary>Runs stubs/worker-node-standin.py on a free loopback port for one test.</summary>
	public sealed class WorkerNodeStandIn : IDisposable
	{
		public static string RepositoryRoot
		{
			get
			{
				// Walks up from the test output folder until the folder holding Elysium.slnx; if
				// it reaches the filesystem root without finding it, GetDirectoryName returns null
				// and Path.Combine throws.
				var dir = AppDomain.CurrentDomain.BaseDirectory;
				while (!File.Exists(Path.Combine(dir, "Elysium.slnx")))
				{
					dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
				}
				return dir;
			}
		}

		public static string Stub(string name) => Path.Combine(RepositoryRoot, "stubs", "bin", name);

		public int Port { get; }
		private readonly Process _process;

		public WorkerNodeStandIn(string extraArguments = "", int port = 0)
		{
			// Port 0 means a free port is chosen here.
			Port = port == 0 ? FreePort() : port;
			_process = Process.Start(new ProcessStartInfo("python3", $"\"{Stub("worker-node-standin.py")}\" {Port} {extraArguments}")
			{
				UseShellExecute = false,
				RedirectStandardError = true,
			});
			_process.ErrorDataReceived += (_, __) => { };
			_process.BeginErrorReadLine();
			WaitUntilListening(Port);
		}

		public static int FreePort()
		{
			// The OS assigns an ephemeral port, which is released again on Stop, so another
			// process could take it before the caller binds to it.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public static void WaitUntilListening(int port)
		{
			// 100 tries 100 ms apart give the listener about ten seconds, then TimeoutException.
			for (var i = 0; i < 100; i++)
			{
				try
				{
					using (var client = new TcpClient())
					{
						client.Connect(IPAddress.Loopback, port);
						return;
					}
				}
				catch (SocketException)
				{
					Thread.Sleep(100);
				}
			}
			throw new TimeoutException("worker-node stand-in did not listen on " + port);
		}

		/// <summary>Makes a self-signed certificate and key for 127.0.0.1 with openssl; returns the stand-in's TLS arguments.</summary>
		public static string CreateCertificate(TempFolder folder)
		{
			var cert = folder.File("node.crt");
			var key = folder.File("node.key");
			var openssl = Process.Start(new ProcessStartInfo("openssl",
				$"req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=127.0.0.1 -keyout \"{key}\" -out \"{cert}\"")
			{ UseShellExecute = false, RedirectStandardError = true });
			openssl.StandardError.ReadToEnd();
			openssl.WaitForExit();
			return $"--cert \"{cert}\" --key \"{key}\"";
		}

		public void Dispose()
		{
			// Kill throws InvalidOperationException when the process has already exited, and that
			// case is ignored.
			try { _process.Kill(); _process.WaitForExit(5000); } catch (InvalidOperationException) { }
		}
	}
}
