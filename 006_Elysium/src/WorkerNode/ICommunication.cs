/*
 * Endpoint settings: bind address and TLS flag, plus a settable port with validity flag.
 */
namespace Elysium.WorkerNode
{
	public interface ICommunication : ICommunicationBase
	{
		int Port { get; set; }
		bool InvalidPort { get; }
	}

	public interface ICommunicationBase
	{
		string BindAddress { get; }
		bool UseTls { get; }
	}
}
