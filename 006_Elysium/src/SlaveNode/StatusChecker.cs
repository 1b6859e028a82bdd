/*
 * Checks whether a slave node answers at its configured address by pinging it through a provider
 * built from a Communication. The checker keeps its own copy of the settings and rebuilds the
 * provider only when Update receives different ones. An out-of-range port leaves it with no
 * provider; RunAsync then reports false and StopAsync does nothing.
 */
using System;
using System.Threading.Tasks;
using Elysium.JalsatoRemote.Client;

namespace Elysium.SlaveNode
{
    public class StatusChecker
    {
        private Communication _communication;
        private IProvider _provider;
        public int Port => _communication.Port;
        private string BindAddress => _communication.BindAddress;
        private bool UseTls => _communication.UseTls;
        private bool InvalidPort => _communication.InvalidPort;

        public StatusChecker(ICommunication communication)
        {
            // Copying into a new Communication keeps later changes to the caller's object, such as
            // a new Port, from reaching this checker until Update is called.
            _communication = new Communication(communication);
            _provider = CreateProvider();
        }

        /// <summary>
        /// Equals with an ICommunication compares settings, so an unchanged address, TLS flag and
        /// port keeps the existing provider.
        /// </summary>
        public void Update(ICommunication communication)
        {
            // 変わっていたら立て直し
            if (!Equals(communication))
            {
                _communication = new Communication(communication);
                _provider = CreateProvider();
            }
        }

        public override bool Equals(object obj)
        {
            // ICommunication interface に対しては通信オブジェクトを比較する
            if (obj is ICommunication)
            {
                return _communication.Equals(obj);
            }

            // For another checker, c.Equals(_communication) takes the ICommunication branch on c,
            // so two checkers are equal when their settings are.
            return (obj is StatusChecker c && c.Equals(_communication));
        }

        public override int GetHashCode()
        {
            return _communication.GetHashCode();
        }

        // 内部的にはクライアントアプリが使用しているプロバイダを動かしています
        public async Task<bool> RunAsync(bool withClose = false)
        {
            if (_provider == null)
            {
                // 通信情報が不正
                return false;
            }

            return await _provider.PingAsync(withClose);
        }

        public async Task StopAsync()
        {
            // 通信情報が不正
            if (_provider == null)
            {
                return;
            }

            await _provider.PingAsync(true); // ここまで到達したら一応終わったものと信じよう。
        }

        private IProvider CreateProvider()
        {
            // portが不正
            if (InvalidPort)
            {
                return null;
            }

            return ProviderProxy.Create(MonitorAddress,
                                        Port,
                                        UseTls ? ProviderProxy.Protocol.Https : ProviderProxy.Protocol.Http,
                                        true);
        }

        private string MonitorAddress
        {
            get
            {
                string monitorAddress;
                if (string.IsNullOrEmpty(BindAddress))
                {
                    monitorAddress = "0.0.0.0";
                }
                else
                {
                    monitorAddress = BindAddress;
                }

                switch (monitorAddress)
                {
                    case "0.0.0.0":
                        // ループバックの規定値は固定という風潮のよう
                        return "127.0.0.1";

                    case "::":
                        // ループバックの規定値は固定という風潮のよう
                        return "::1";

                    default:
                        return monitorAddress;

                }
            }
        }
    }
}
