/*
 * Maps the Protocol value to an HttpProxy with TLS on or off, passing skipTlsVerification through
 * unchanged. A value outside the enum, such as (Protocol)2, makes Create return null instead of a
 * provider.
 */
namespace Elysium.JalsatoRemote.Client
{
    public static class ProviderProxy
    {
        public enum Protocol
        {
            Http = 0,
            Https = 1,
        }

        public static IProvider Create(string host, int port, Protocol protocol = Protocol.Https, bool skipTlsVerification =false)
        {
            if (protocol == Protocol.Http)
            {
                return new HttpProxy(host, port, false, skipTlsVerification);
            }
            else if (protocol == Protocol.Https)
            {
                return new HttpProxy(host, port, true, skipTlsVerification);
            }
            else
            {
                return null;
            }
        }
    }
}
