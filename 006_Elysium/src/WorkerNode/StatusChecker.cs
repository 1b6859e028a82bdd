/*
 * Checks whether a worker answers on its configured address and port through a JalsatoRemote
 * client provider. The checker keeps its own copy of the communication settings and rebuilds the
 * provider only when Update receives settings that differ in address, TLS flag or port.
 */
using System.Threading.Tasks;
using Elysium.JalsatoRemote.Client;

namespace Elysium.WorkerNode
{
    public class StatusChecker
    {
        private Communication _communication;
        private IProvider _provider = null;

        public int Port => _communication.Port;
        private string BindAddress => _communication.BindAddress;
        private bool UseTls => _communication.UseTls;
        private bool InvalidPort => _communication.InvalidPort;

        public StatusChecker(ICommunication communication)
        {
            // Copying means later changes to the caller's object, whose Port is settable, do not
            // reach this checker.
            _communication = new Communication(communication);
            _provider = CreateProvider();
        }

        public void Update(ICommunication communication)
        {
            if (Equals(communication)) return;
            _communication = new Communication(communication);
            _provider = CreateProvider();
        }

        public override bool Equals(object obj)
        {
            if (obj is ICommunication) return _communication.Equals(obj);
            return obj is StatusChecker status && status.Equals(_communication);
        }

        public override int GetHashCode()
        {
            return _communication.GetHashCode();
        }

        public async Task<bool> RunAsync(bool withClose = false)
        {
            // No provider exists when the port is out of range, and the check then reports false.
            if (_provider == null)
            {
                return false;
            }
            return await _provider.PingAsync(withClose);
        }

        public async Task StopAsync()
        {
            if (_provider == null)
            {
                return;
            }
            // Stopping sends the same ping with withClose set to true.
            await _provider.PingAsync(true);
        }

        private IProvider CreateProvider()
        {
            if (InvalidPort) return null;
            return ProviderProxy.Create(MonitorAddress, Port, UseTls ? ProviderProxy.Protocol.Https : ProviderProxy.Protocol.Http, true);
        }

        private string MonitorAddress
        {
            get
            {
                var address = BindAddress;
                if (string.IsNullOrEmpty(address)) address = "0.0.0.0";

                switch (address)
                {
                    case "0.0.0.0":
                        return "127.0.0.1";
                    case "::":
                        return "::1";
                    default:
                        return address;
                }

            }
        }
    }
}
