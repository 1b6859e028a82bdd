namespace Elysium.SlaveNode
{
    /// <summary>
    /// 通信オブジェクトのインターフェイス
    /// </summary>
    public interface ICommunication
    {
        /// <summary>
        /// アドレス
        /// </summary>
        string BindAddress { get; }

        /// <summary>
        /// tlsを使うか
        /// </summary>
        bool UseTls { get; }

        /// <summary>
        /// ポート番号
        /// </summary>
        int Port { get; set; }

        /// <summary>
        /// 不正なポート
        /// </summary>
        bool InvalidPort { get; }
    }
}
