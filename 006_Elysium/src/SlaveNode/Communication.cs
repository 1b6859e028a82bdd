/*
 * Holds a bind address, a TLS flag and a port. It compares by value against any ICommunication, so
 * callers can tell whether connection settings changed.
 */
namespace Elysium.SlaveNode
{
    public class Communication : ICommunication
    {
        /// <summary>
        /// The default port of -1 falls outside 0 to 65535, so an instance built without a port
        /// reports InvalidPort.
        /// </summary>
        private const int _defaultPort = -1;

        /// <inheritdoc/>
        public string BindAddress { get; private set; }

        /// <inheritdoc/>
        public bool UseTls { get; private set; }

        /// <inheritdoc/>
        public int Port { get; set; }

        /// <inheritdoc/>
        public bool InvalidPort => (Port < 0 || Port > 65535);

        /// <summary>
        /// Communicationクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="bindAddress">バインドするアドレス</param>
        /// <param name="useTls">Tlsを利用するか</param>
        /// <param name="port">ポート</param>
        public Communication(string bindAddress, bool useTls, int port = _defaultPort)
        {
            BindAddress = bindAddress;
            UseTls = useTls;
            Port = port;
        }

        /// <summary>
        /// Communicationクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="communication">通信オブジェクト</param>
        public Communication(ICommunication communication)
        {
            BindAddress = communication.BindAddress;
            UseTls = communication.UseTls;
            Port = communication.Port;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Any ICommunication implementation can be equal to this one. The address comparison
            // is ordinal and case-sensitive, and two null addresses count as equal.
            var c = obj as ICommunication;
            // 違うオブジェクト
            if (c == null)
            {
                // 違う
                return false;
            }

            // 違う場合はfalse
            if (!string.Equals(BindAddress, c.BindAddress) ||
                UseTls != c.UseTls ||
                Port != c.Port)
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Values that are equal by Equals produce the same hash. A null address contributes 0;
            // for example, TLS on with port 443 XORs the address hash with 1 and with 443.
            return (BindAddress == null ? 0 : BindAddress.GetHashCode()) ^
                UseTls.GetHashCode() ^ Port;
        }
    }
}
