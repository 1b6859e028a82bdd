/*
 * Holds a job's id, its target service and a progress value that callers update.
 */
using System;

namespace Elysium.Canvas
{
	public class Job
	{
		public Job(string id, ServiceIdentifier serviceIdentifier)
		{
			this.Id = id;
			this.ServiceIdentifier = serviceIdentifier;
		}

		public int Progress { get; set; }

		public string Id { get; set; }

		public ServiceIdentifier ServiceIdentifier { get; private set; }
	}
}
