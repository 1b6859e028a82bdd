using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Elysium.JalsatoRemote.Client;
using Elysium.Tests.Helpers;
using Xunit;

namespace Elysium.Tests.JalsatoRemoteClient
{
	public class HttpProxyTests
	{
		[Fact]
		public void NodeInformationOverHttp()
		{
			using (var node = new WorkerNodeStandIn("--service adapter:CATIA_READ:V5"))
			{
				var provider = ProviderProxy.Create("127.0.0.1", node.Port, ProviderProxy.Protocol.Http);
				Assert.True(provider.PingAsync(true).Result);
				Assert.Equal(1, provider.ProtocolVersionAsync().Result);
				Assert.Equal(0, provider.QueueSizeAsync().Result);
				var info = provider.StaticInfoAsync().Result.Single();
				Assert.Equal("worker_node_" + node.Port, info.Label);
				Assert.Equal("CATIA_READ", info.ServiceList.Single().ServiceId);
				Assert.Equal("V5", info.ServiceList.Single().CadVersion);
			}
		}

		[Fact]
		public void EnqueuedComponentCanBeAskedForStatusAndOutputThenDeleted()
		{
			using (var node = new WorkerNodeStandIn())
			{
				var provider = ProviderProxy.Create("127.0.0.1", node.Port, ProviderProxy.Protocol.Http);
				// The output map's outputfile key is what OutputFileResultAsync returns later.
				var enqueue = new EnqueueInfo("CATIA_READ", "V5", "/work/job1",
					new Dictionary<string, string> { { "outputfile", "/work/job1/out.xml" } }, null, null, 60);
				var id = provider.EnqueueAsync(enqueue).Result;
				Assert.False(string.IsNullOrEmpty(id));
				Assert.Equal(1, provider.QueueSizeAsync().Result);
				Assert.Equal("queued", provider.StatusAsync(id).Result.Status);

				// Fetching the work moves the component from queued to finished with result code
				// 0.
				provider.FetchWorkAsync(id).Wait();
				var status = provider.StatusAsync(id).Result;
				Assert.Equal("finished", status.Status);
				Assert.Equal(0, status.ResultCode);
				Assert.Equal("/work/job1/out.xml", provider.OutputFileResultAsync(id).Result.KeyToMainFilePath["outputfile"]);

				// Terminating a finished component still changes its status to terminated.
				provider.TerminateAsync(new[] { id }).Wait();
				Assert.Equal("terminated", provider.StatusAsync(id).Result.Status);
				provider.DeleteComponentAsync(id).Wait();
				// Once the component is deleted, both status and output come back null instead of
				// throwing.
				Assert.Null(provider.StatusAsync(id).Result);
				Assert.Null(provider.OutputFileResultAsync(id).Result);
			}
		}

		[Fact]
		public void CheckAccessibilityAnswersWhetherThePathExists()
		{
			using (var temp = new TempFolder())
			using (var node = new WorkerNodeStandIn())
			{
				var provider = ProviderProxy.Create("127.0.0.1", node.Port, ProviderProxy.Protocol.Http);
				Assert.True(provider.CheckAccessibilityAsync(temp.Path).Result);
				Assert.False(provider.CheckAccessibilityAsync(temp.File("missing")).Result);
			}
		}

		[Fact]
		public void NoNodeOnThePortAnswersFalseAndDefaults()
		{
			// With nothing listening, the query calls return defaults (false, -1, empty, null),
			// while delete, terminate and fetch throw; GetAwaiter().GetResult() rethrows
			// HttpRequestException itself instead of wrapping it in an AggregateException.
			var provider = ProviderProxy.Create("127.0.0.1", WorkerNodeStandIn.FreePort(), ProviderProxy.Protocol.Http);
			Assert.False(provider.PingAsync().Result);
			Assert.Equal(-1, provider.QueueSizeAsync().Result);
			Assert.Empty(provider.StaticInfoAsync().Result);
			Assert.Null(provider.EnqueueAsync(new EnqueueInfo("X", null, null, null, null, null, 0)).Result);
			Assert.Throws<HttpRequestException>(() => provider.DeleteComponentAsync("id").GetAwaiter().GetResult());
			Assert.Throws<HttpRequestException>(() => provider.TerminateAsync(new[] { "id" }).GetAwaiter().GetResult());
			Assert.Throws<HttpRequestException>(() => provider.FetchWorkAsync("id").GetAwaiter().GetResult());
		}

		[Fact]
		public void HttpsWithSkippedVerificationReachesATlsNode()
		{
			using (var temp = new TempFolder())
			using (var node = new WorkerNodeStandIn(WorkerNodeStandIn.CreateCertificate(temp)))
			{
				// The fourth argument true skips certificate checks, so the self-signed
				// certificate is accepted; with false the ping fails, and plain HTTP to the TLS
				// port fails too.
				Assert.True(ProviderProxy.Create("127.0.0.1", node.Port, ProviderProxy.Protocol.Https, true).PingAsync().Result);
				Assert.False(ProviderProxy.Create("127.0.0.1", node.Port, ProviderProxy.Protocol.Https, false).PingAsync().Result);
				Assert.False(ProviderProxy.Create("127.0.0.1", node.Port, ProviderProxy.Protocol.Http).PingAsync().Result);
			}
		}
	}
}
