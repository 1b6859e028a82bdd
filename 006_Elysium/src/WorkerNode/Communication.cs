/*
 * Describes how a worker listens: CommunicationBase derives the bind address and TLS flag from a
 * settings source, and Communication adds a port to that pair and gives the triple value equality.
 * StatusChecker copies a Communication and compares against it to decide whether its connection
 * must be rebuilt.
 */
namespace Elysium.WorkerNode
{
    public class CommunicationBase : ICommunicationBase
    {
        private readonly ICommunicationBaseSource source;

        public CommunicationBase(ICommunicationBaseSource source)
        {
            this.source = source;
        }

        public static CommunicationBase Create(ICommunicationBaseSource source) => new CommunicationBase(source);

        public string BindAddress => source.BindAddress;
        /// <summary>
        /// TLS counts as on only when both the certificate path and the private key path are
        /// non-empty; either one alone leaves it off.
        /// </summary>
        public bool UseTls => !string.IsNullOrEmpty(source.TlsCertificatePath) && !string.IsNullOrEmpty(source.TlsPrivateKeyPath);
    }

    public class Communication : ICommunication, ICommunicationBase
    {
        /// <summary>
        /// Ports default to -1, which InvalidPort reports as invalid until a real port is set.
        /// </summary>
        private const int _defaultPort = -1;

        public string BindAddress { get; private set; }
        public bool UseTls { get; private set; }
        public int Port { get; set; }
        /// <summary>
        /// Valid ports are 0 through 65535 inclusive, so -1 and 65536 are both invalid.
        /// </summary>
        public bool InvalidPort => Port < 0 || Port > 65535;

        public Communication(string bindAddress, bool useTls, int port = _defaultPort)
        {
            BindAddress = bindAddress;
            UseTls = useTls;
            Port = port;
        }

        public Communication(ICommunication communication)
        {
            BindAddress = communication.BindAddress;
            UseTls = communication.UseTls;
            Port = communication.Port;
        }

        public Communication(ICommunicationBase communicationBase, int port = _defaultPort)
        {
            BindAddress = communicationBase.BindAddress;
            UseTls = communicationBase.UseTls;
            Port = port;
        }

        /// <summary>
        /// Any ICommunication with the same address, TLS flag and port is equal, not only another
        /// Communication.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ICommunication target)
            {
                return (this.BindAddress == target.BindAddress) && (this.UseTls == target.UseTls) && (this.Port == target.Port);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (this.BindAddress == null ? 0 : this.BindAddress.GetHashCode()) ^ this.UseTls.GetHashCode() ^ this.Port;
        }
    }
}
