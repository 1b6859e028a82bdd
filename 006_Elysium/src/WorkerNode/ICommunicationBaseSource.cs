/*
 * Source values for the bind address and the TLS certificate and key paths.
 */
namespace Elysium.WorkerNode
{

	public interface ICommunicationBaseSource
	{
		string BindAddress { get; }
		string TlsCertificatePath { get; }
		string TlsPrivateKeyPath { get; }
	}
}
