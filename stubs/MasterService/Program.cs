// Stand-in for the master service, the server that dispatches a scripting session's jobs to the
// worker machines; it is not in this repository. It consumes asfalis.<group>.master_service_rpc on
// the broker and answers each call (reply to ReplyTo with the request's CorrelationId) from what it
// is asked, dispatching nothing:
//   find_component_definition            the definition of the asked service (a writer when its id ends in 2enf, 2fbt or 2epf)
//   get_enabled_service_identifier_list  the services given on its command line
//   enqueue_job                          runs the job here: the input file is copied into
//                                        <working directory>/<session>/<index><suffix>/ as the top
//                                        output, with a log beside it; a missing input fails the job
// Start: MasterServiceStandIn.exe <broker host> <worker group> [SERVICE_ID[/CAD_VERSION] ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Elysium.Canvas;
using Newtonsoft.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace Elysium.Canvas.MasterServiceStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var enabled = args.Skip(2).Select(a => a.Split('/'))
				.Select(p => new ServiceIdentifier { ServiceId = p[0], CadVersion = p.Length > 1 ? p[1] : null }).ToList();
			using (var connection = new ConnectionFactory { HostName = args[0] }.CreateConnection())
			using (var channel = connection.CreateModel())
			{
				var queueName = "asfalis." + args[1] + "." + Constants.ExchangeSuffix.MasterServiceRpc;
				channel.QueueDeclare(queueName, true, false, false, null);
				var consumer = new EventingBasicConsumer(channel);
				consumer.Received += (sender, request) =>
				{
					var method = Encoding.UTF8.GetString((byte[])request.BasicProperties.Headers[Constants.PropertyHeader.Method]);
					var body = Encoding.UTF8.GetString(request.Body);
					Console.WriteLine(method + " " + body);
					var reply = channel.CreateBasicProperties();
					reply.CorrelationId = request.BasicProperties.CorrelationId;
					channel.BasicPublish("", request.BasicProperties.ReplyTo, reply, Encoding.UTF8.GetBytes(Answer(method, body, enabled)));
					channel.BasicAck(request.DeliveryTag, false);
				};
				channel.BasicConsume(queueName, false, consumer);
				Console.WriteLine("master service stand-in on " + queueName);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}

		private static string Answer(string method, string body, List<ServiceIdentifier> enabled)
		{
			if (method == Constants.RpcMethod.FindComponentDefinition)
			{
				var id = JsonConvert.DeserializeObject<ServiceIdentifier>(body);
				var isWriter = new[] { "2enf", "2fbt", "2epf" }.Any(id.ServiceId.EndsWith);
				return JsonConvert.SerializeObject(new ComponentDefinition { ServiceId = id.ServiceId, IsWriter = isWriter });
			}
			if (method == Constants.RpcMethod.GetEnabledServiceIdentifierList)
			{
				return JsonConvert.SerializeObject(enabled);
			}
			if (method == Constants.RpcMethod.EnqueueJob)
			{
				return JsonConvert.SerializeObject(RunJob(JsonConvert.DeserializeObject<JobConfiguration>(body)));
			}
			return JsonConvert.SerializeObject(new CanvasRpcResult { ErrorList = { new CanvasRpcResult.Error { ErrorId = "unknown_method", Message = "Unknown method " + method } } });
		}

		private static CanvasRpcResult RunJob(JobConfiguration job)
		{
			var input = job.ParameterSet.InputFilePath ?? job.ParameterSet.SourceFilePath;
			if (input == null || !File.Exists(input))
			{
				return new CanvasRpcResult { ErrorList = { new CanvasRpcResult.Error { ErrorId = "input_not_found", Message = "Input file not found: " + input } } };
			}
			var outputDirectory = Path.Combine(job.WorkingDirectory ?? Path.GetTempPath(), job.SessionId, job.ClientComponentIndex + (job.ComponentWorkingDirectorySuffix ?? ""));
			Directory.CreateDirectory(outputDirectory);
			var output = Path.Combine(outputDirectory, Path.GetFileNameWithoutExtension(input) + "_" + job.ServiceIdentifier.ServiceId + Path.GetExtension(input));
			File.Copy(input, output, true);
			File.WriteAllText(Path.Combine(outputDirectory, "job.log"), JsonConvert.SerializeObject(job.ParameterSet, Formatting.Indented));
			return new CanvasRpcResult
			{
				Succeeded = true,
				ElybatchExecResult = new ElybatchExecResult { ReturnCode = 0, OutputTopFilePath = output, OutputDirectory = outputDirectory, ParameterSet = job.ParameterSet },
			};
		}
	}
}
