/*
 * Integration tests that drive the Canvas client through a RabbitMQ broker on localhost and the
 * master service helper, which answers the master's RPCs and runs each job by copying its input
 * into <work>/<session>/<index><suffix>/ with a job.log of the job's parameter set. Most tests
 * open a Session through a Runner, create components, set parameters, execute, and then read back
 * what the master wrote, so job.log shows which parameters the client sent. The listening tests
 * use server-named queues, and the registration test uses a random worker group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Elysium.Canvas;
using Elysium.Notification;
using Elysium.Tests.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RabbitMQ.Client;
using Xunit;

namespace Elysium.Tests.Canvas
{
	/// <summary>The Canvas library against Debian's RabbitMQ broker on this machine and the master service stand-in.</summary>
	public class CanvasTests
	{
		/// <summary>
		/// The work folder becomes the working directory sent with each job, and the master builds
		/// the output path from it; each runner gets its own logger name.
		/// </summary>
		private static Runner NewRunner(MasterServiceStandIn master, TempFolder work) =>
			new Runner(new CanvasConfiguration("localhost", master.WorkerGroup, work.Path), new Logger("CanvasTests" + Guid.NewGuid()));

		/// <summary>
		/// The master writes job.log as indented JSON of the ParameterSet, so the returned object
		/// has properties such as InputFilePath and ToCad.
		/// </summary>
		private static JObject JobLog(ClientComponent component) =>
			JObject.Parse(File.ReadAllText(Path.Combine(component.ElybatchExecResult.OutputDirectory, "job.log")));

		[Fact]
		public void SessionOpensOnTheBrokerAndClosesOnDispose()
		{
			using (var work = new TempFolder())
			using (var master = new MasterServiceStandIn())
			{
				// The session opens a broker connection when it is created, and disposing it
				// closes that connection.
				var session = NewRunner(master, work).OpenSession(new EventId());
				Assert.True(session.Connection.IsOpen);
				Assert.Equal(master.WorkerGroup, session.WorkerGroup);
				session.Dispose();
				Assert.False(session.Connection.IsOpen);
			}
		}

		[Fact]
		public void ComponentParametersGoToTheMasterAndTheResultGivesTheOutput()
		{
			using (var work = new TempFolder())
			using (var master = new MasterServiceStandIn())
			using (var session = NewRunner(master, work).OpenSession(new EventId()))
			{
				File.WriteAllText(work.File("part.CATPart"), "part");
				var component = session.CreateComponent("catv52enf", "V5R28");
				component["inputfile"] = work.File("part.CATPart");
				component["sourcefile"] = work.File("source.CATPart");
				component["targetfile"] = work.File("target.CATPart");
				component["output_folder"] = work.File("out");
				component["to_cad"] = "solidworks";
				// The second value replaces the first: the Single below would throw if both were
				// in ParameterList, and it expects "0.1".
				component["tolerance"] = 0.5;
				component["tolerance"] = 0.1;
				component.Execute();

				var job = JobLog(component);
				Assert.Equal(work.File("part.CATPart"), (string)job["InputFilePath"]);
				Assert.Equal(work.File("target.CATPart"), (string)job["TargetFilePath"]);
				Assert.Equal(work.File("out"), (string)job["OutputFolder"]);
				// The client is expected to send "solidworks" as "sw", and below "inventor" as
				// "inv".
				Assert.Equal("sw", (string)job["ToCad"]);
				Assert.Equal("0.1", (string)job["ParameterFile"]["ParameterList"].Single(p => (string)p["Key"] == "tolerance")["Value"]);
				// The master puts output under <work>/<session>/<index><suffix>; for part.CATPart
				// the file is named part_catv52enf.CATPart.
				Assert.StartsWith(Path.Combine(work.Path, session.Id), component.ElybatchExecResult.OutputTopFilePath);
				// After execution the component's "outputfile" is expected to point at the top
				// output file the master returned.
				Assert.Equal(component.ElybatchExecResult.OutputTopFilePath, ((FileResource)component["outputfile"]).PhysicalPath);
				Assert.Same(component, session.ClientComponentList.Single());

				var inventor = session.CreateComponent("enf2catv5");
				inventor["inputfile"] = work.File("part.CATPart");
				inventor["to_cad"] = "inventor";
				inventor.Execute();
				Assert.Equal("inv", (string)JobLog(inventor)["ToCad"]);
			}
		}

		[Fact]
		public void FailedJobRaisesCanvasRpcExceptionWithTheFirstError()
		{
			using (var work = new TempFolder())
			using (var master = new MasterServiceStandIn())
			using (var session = NewRunner(master, work).OpenSession(new EventId()))
			{
				var component = session.CreateComponent("catv52enf");
				// The master fails a job whose input file is missing with error input_not_found,
				// and leaves Succeeded false.
				component["inputfile"] = work.File("missing.CATPart");
				var error = Assert.Throws<CanvasRpcException>(() => component.Execute());
				// The exception message is expected to be the message of the result's first error.
				Assert.Equal("Input file not found: " + work.File("missing.CATPart"), error.Message);
				Assert.False(error.CanvasRpcResult.Succeeded);
				Assert.Equal("input_not_found", error.CanvasRpcResult.ErrorList[0].ErrorId);
			}
		}

		[Fact]
		public void ExecuteAsyncThenRetrieveAndCopyTheResults()
		{
			using (var work = new TempFolder())
			using (var master = new MasterServiceStandIn())
			using (var session = NewRunner(master, work).OpenSession(new EventId()))
			{
				File.WriteAllText(work.File("part.prt"), "part");
				var component = session.CreateComponent("nx2enf", "NX12");
				component["inputfile"] = work.File("part.prt");
				using (var channel = session.Connection.CreateModel())
				{
					// ExecuteAsync publishes on the caller's channel, and RetrieveCanvasRpcResult
					// waits for the reply, so the channel must stay open until the result arrives.
					var client = component.ExecuteAsync(channel);
					var result = client.RetrieveCanvasRpcResult();
					Assert.True(result.Succeeded);
					Assert.Equal(result.ElybatchExecResult.OutputTopFilePath, ((FileResource)component["outputfile"]).PhysicalPath);
				}
				component.CopyTopOutputFileTo(work.File("top"));
				// The master names the output <input name>_<service id><extension>, so part.prt
				// run by nx2enf becomes part_nx2enf.prt, and only that file is copied.
				Assert.Equal(new[] { "part_nx2enf.prt" }, Directory.GetFiles(work.File("top")).Select(Path.GetFileName));
				var images = Path.Combine(Path.GetDirectoryName(((FileResource)component["outputfile"]).PhysicalPath), "images");
				Directory.CreateDirectory(images);
				File.WriteAllText(Path.Combine(images, "view.png"), "png");
				component.CopyResultTo(work.File("all"));
				// The second copy onto the same folder is expected to succeed, so CopyResultTo
				// overwrites rather than failing on existing files.
				component.CopyResultTo(work.File("all"));
				Assert.Equal(new[] { "job.log", "part_nx2enf.prt" }, Directory.GetFiles(work.File("all")).Select(Path.GetFileName).OrderBy(n => n));
				// The images folder added beside the output is expected to be copied along with
				// its files.
				Assert.True(File.Exists(work.File("all/images/view.png")));
				// Assert.Throws matches the exact type, so a null target must raise a plain
				// Exception.
				Assert.Throws<Exception>(() => component.CopyResultTo(null));
			}
		}

		[Fact]
		public void MasterAnswersDefinitionsAndEnabledServicesAndTheFirstServiceOfAScript()
		{
			// These arguments become the master's enabled services: each is split at '/', giving
			// catv52enf with V5R28, and simplify with no CAD version.
			using (var work = new TempFolder())
			using (var master = new MasterServiceStandIn("catv52enf/V5R28 simplify"))
			using (var session = NewRunner(master, work).OpenSession(new EventId()))
			using (var channel = session.Connection.CreateModel())
			{
				var client = MasterServiceRpcClient.Create(channel, master.WorkerGroup);
				var definition = client.FindComponentDefinition(new ServiceIdentifier { ServiceId = "catv52enf" });
				// The master marks as a writer a service whose id ends in 2enf, 2fbt or 2epf, so
				// catv52enf is one and enf2catv5 is not.
				Assert.True(definition.IsWriter);
				Assert.False(client.FindComponentDefinition(new ServiceIdentifier { ServiceId = "enf2catv5" }).IsWriter);
				Assert.Equal(new[] { "catv52enf/V5R28", "simplify" }, client.GetEnabledServiceIdentifierList().Select(s => s.ToString()));

				session.FindingFirstServiceMode = true;
				var first = session.CreateComponent("enf2catv5");
				// In FindingFirstServiceMode the component is not added to the session's list.
				Assert.Empty(session.ClientComponentList);
				// Setting the first parameter is expected to stop the script with an exception
				// that carries the first component's definition.
				var found = Assert.Throws<Session.FoundFirstServiceInScriptException>(() => first["inputfile"] = "input");
				Assert.Equal("enf2catv5", found.FirstComponentDefinitionInScript.ServiceId);
				// The Ruby engine stand-in runs no script, so the runner finds no first service.
				Assert.Null(NewRunner(master, work).FindFirstComponentDefinition(session, "require 'canvas'\nputs 1"));
			}
		}

		[Fact]
		public void TraceEntriesArePublishedAsJsonToTheGroupsLogExchange()
		{
			using (var work = new TempFolder())
			using (var master = new MasterServiceStandIn())
			using (var connection = MasterServiceStandIn.Connect())
			using (var listen = connection.CreateModel())
			{
				var exchange = $"asfalis.{master.WorkerGroup}.logs";
				// The logs exchange is a fanout, and the queue is bound before the session opens,
				// so the entry logged below is caught.
				listen.ExchangeDeclare(exchange, "fanout", true);
				var queue = listen.QueueDeclare().QueueName;
				listen.QueueBind(queue, exchange, "");
				using (var session = NewRunner(master, work).OpenSession(new EventId()))
				{
					var eventId = new EventId();
					eventId.Increment();
					session.LogInfo("hello from the session", eventId);
					BasicGetResult entry = null;
					// Publishing is asynchronous, so the queue is polled until a message arrives.
					Assert.True(Helpers.Wait.For(() => (entry = listen.BasicGet(queue, true)) != null));
					var message = JsonConvert.DeserializeObject<Message>(Encoding.UTF8.GetString(entry.Body));
					Assert.Equal("hello from the session", message.Text);
					Assert.Equal(session.Id, message.SessionId);
					// One Increment on a new EventId gives 1, which the message is expected to
					// carry, together with trace level 3 for info and role "C".
					Assert.Equal(1, message.EventId);
					Assert.Equal(3, message.TraceLevel);
					Assert.Equal("C", message.Role);
				}
			}
		}

		[Fact]
		public void WorkerRegistrationIsRequestedAndParsed()
		{
			using (var connection = MasterServiceStandIn.Connect())
			using (var channel = connection.CreateModel())
			{
				var group = "test" + Guid.NewGuid().ToString("N").Substring(0, 8);
				var exchange = $"asfalis.{group}.worker_rpc";
				// The exchange is non-durable and deleted when unused, and the random group keeps
				// it apart from other runs.
				channel.ExchangeDeclare(exchange, "fanout", false, true, null);
				var queue = channel.QueueDeclare().QueueName;
				channel.QueueBind(queue, exchange, "");
				WorkerRegistration.RequestWorkerRegistration(channel, group);
				BasicGetResult request = null;
				Assert.True(Helpers.Wait.For(() => (request = channel.BasicGet(queue, true)) != null));
				// The method travels as a header of UTF-8 bytes, as the master service reads it.
				Assert.Equal("register_worker", Encoding.UTF8.GetString((byte[])request.BasicProperties.Headers["x-asfalis-method"]));
			}

			bool rebooted;
			// The registration is serialized and then parsed back, so this checks that the JSON
			// round trip keeps the hostname, the reboot flag and the services.
			var worker = WorkerProxy.ParseWorkerRegistration(JsonConvert.SerializeObject(new WorkerRegistration
			{
				WorkerQueueName = "q1",
				WorkerHostname = "host1",
				IsRebooted = true,
				ComponentIdentityList = new List<ServiceIdentifier> { new ServiceIdentifier { ServiceId = "nx2enf", CadVersion = "NX12" } },
			}), out rebooted);
			Assert.True(rebooted);
			Assert.Equal("host1", worker.Hostname);
			// A lookup by service id alone is expected to find the registered nx2enf and return
			// its CAD version NX12.
			Assert.Equal("NX12", worker.FindEnabledService(new ServiceIdentifier { ServiceId = "nx2enf" }).CadVersion);
			Assert.Null(worker.FindEnabledService(new ServiceIdentifier { ServiceId = "simplify" }));
		}

		[Fact]
		public void TaskFilesMemosNamesAndIdentifiers()
		{
			using (var work = new TempFolder())
			{
				File.WriteAllText(work.File("task.json"), new ScenarioTask { InputFile = "/in/a.prt", OutputDir = "/out" }.ToJson());
				// This session is built directly with a placeholder group, and ParseConfig is
				// expected to add the configured working directory as shared_workdir.
				var session = new Session(new EventId(), new CanvasConfiguration("localhost", "g", "/shared"));
				var config = session.ParseConfig(work.File("task.json"));
				Assert.Equal("/shared", config["shared_workdir"]);
				Assert.Equal("/in/a.prt", config["inputfile"]);
				Assert.Equal("/out", config["outputdir"]);
			}
			// Memo is read from the [Scenario] section whether lines end in \r\n or \n, and is
			// null when the key is absent.
			Assert.Equal("first memo", new AdcFile("[Scenario]\r\nMemo=first memo\r\nName=x\r\n").Memo);
			Assert.Null(new AdcFile("[Scenario]\nName=x\n").Memo);
			Assert.Equal("catiav52fbt", ComponentName.GetIncrementalCapturerComponentName("CATIAV5"));
			Assert.Equal("proe2fbt", ComponentName.GetIncrementalCapturerComponentName("Creo Parametric"));
			Assert.Null(ComponentName.GetIncrementalCapturerComponentName("Other"));
			// ToString joins the parts that are set with '/', so a lone service id prints as just
			// "simplify".
			Assert.Equal("nx2enf/NX12/NX", new ServiceIdentifier { ServiceId = "nx2enf", CadVersion = "NX12", Label = "NX" }.ToString());
			Assert.Equal("simplify", new ServiceIdentifier { ServiceId = "simplify" }.ToString());
		}
	}
}
