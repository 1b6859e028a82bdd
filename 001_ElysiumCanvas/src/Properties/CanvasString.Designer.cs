namespace Elysium.Canvas.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CanvasString {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CanvasString() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Elysium.Canvas.Properties.CanvasString", typeof(CanvasString).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   ALOBSERVER に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ApplicationToOpenLogFile {
            get {
                return ResourceManager.GetString("ApplicationToOpenLogFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Asfalis Component に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string AsfalisComponent {
            get {
                return ResourceManager.GetString("AsfalisComponent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cancel に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CanvasScript に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CanvasScript {
            get {
                return ResourceManager.GetString("CanvasScript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CanvasScript List に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CanvasScriptList {
            get {
                return ResourceManager.GetString("CanvasScriptList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CanvasScript Setting に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CanvasScriptSetting {
            get {
                return ResourceManager.GetString("CanvasScriptSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Common Configuration に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CommonConfiguration {
            get {
                return ResourceManager.GetString("CommonConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Start and Connect to RabbitMQ に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ConnectToRabbitMq {
            get {
                return ResourceManager.GetString("ConnectToRabbitMq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ドライブ文字が指定されていないか不正です に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DriveLetterInvalid {
            get {
                return ResourceManager.GetString("DriveLetterInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Elysec Configuration に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ElySecConfigTitle {
            get {
                return ResourceManager.GetString("ElySecConfigTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Elysec Port に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ElySecPort {
            get {
                return ResourceManager.GetString("ElySecPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Elysec Server に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ElySecServer {
            get {
                return ResourceManager.GetString("ElySecServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Exit に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   マスターサービスのセットアップを失敗 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string FailedToInitializeMasterService {
            get {
                return ResourceManager.GetString("FailedToInitializeMasterService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サービスの登録に失敗 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string FailedToRegisterService {
            get {
                return ResourceManager.GetString("FailedToRegisterService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   File に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }
        
        /// <summary>
        ///   有効なポート番号を入力して下さい に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string InputValidPortNumber {
            get {
                return ResourceManager.GetString("InputValidPortNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ジョブ に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Job {
            get {
                return ResourceManager.GetString("Job", resourceCulture);
            }
        }
        
        /// <summary>
        ///   待機中 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LocalQueuedJob {
            get {
                return ResourceManager.GetString("LocalQueuedJob", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ログ に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Log {
            get {
                return ResourceManager.GetString("Log", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ログオンユーザー に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogonUser {
            get {
                return ResourceManager.GetString("LogonUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Logon User のパスワード に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogonUserPassword {
            get {
                return ResourceManager.GetString("LogonUserPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パスワード（確認） に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogonUserPassword2 {
            get {
                return ResourceManager.GetString("LogonUserPassword2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Logon User Setting に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogonUserSetting {
            get {
                return ResourceManager.GetString("LogonUserSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ドライブ文字 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MappedDriveLetter {
            get {
                return ResourceManager.GetString("MappedDriveLetter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ネットワークアドレス に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MappedDriveUncPath {
            get {
                return ResourceManager.GetString("MappedDriveUncPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ユーザー名 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MappedUserName {
            get {
                return ResourceManager.GetString("MappedUserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パスワード に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MappedUserPassword {
            get {
                return ResourceManager.GetString("MappedUserPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パスワード（確認） に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MappedUserPassword2 {
            get {
                return ResourceManager.GetString("MappedUserPassword2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パスワードが入力されていません に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MappedUserPasswordNotInput {
            get {
                return ResourceManager.GetString("MappedUserPasswordNotInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パスワードが確認用と一致しません に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MappedUserPasswordNotMatched {
            get {
                return ResourceManager.GetString("MappedUserPasswordNotMatched", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Master Service に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MasterService {
            get {
                return ResourceManager.GetString("MasterService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メモ に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Memo {
            get {
                return ResourceManager.GetString("Memo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   その他 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Misc {
            get {
                return ResourceManager.GetString("Misc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   名前 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ノード に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Node {
            get {
                return ResourceManager.GetString("Node", resourceCulture);
            }
        }
        
        /// <summary>
        ///   未登録 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string NotRegistered {
            get {
                return ResourceManager.GetString("NotRegistered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   終了 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ProcessedJob {
            get {
                return ResourceManager.GetString("ProcessedJob", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キューホスト名 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string QueueHostname {
            get {
                return ResourceManager.GetString("QueueHostname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   RabbitMQ Configuration に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string RabbitMq {
            get {
                return ResourceManager.GetString("RabbitMq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   最新情報に更新 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   （稼動中のジョブは再起動時に削除する） に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string RefreshRunningJobOnNextBoot {
            get {
                return ResourceManager.GetString("RefreshRunningJobOnNextBoot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   登録済み に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Registered {
            get {
                return ResourceManager.GetString("Registered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   稼動中 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string RunningJob {
            get {
                return ResourceManager.GetString("RunningJob", resourceCulture);
            }
        }
        
        /// <summary>
        ///   スクリプトフォルダ に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ScriptDirectory {
            get {
                return ResourceManager.GetString("ScriptDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Node Installation Directory に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SlaveNodeInstallDirectory {
            get {
                return ResourceManager.GetString("SlaveNodeInstallDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Node Listen Port に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SlaveNodeListenPort {
            get {
                return ResourceManager.GetString("SlaveNodeListenPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Logon User を指定しろ に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SpecifyLogonUser {
            get {
                return ResourceManager.GetString("SpecifyLogonUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   実行中のジョブを再起動する に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string StartRabbitMq {
            get {
                return ResourceManager.GetString("StartRabbitMq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ステータス に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サービスの登録に成功 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string SucceededRegisteringService {
            get {
                return ResourceManager.GetString("SucceededRegisteringService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新しました に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Updated {
            get {
                return ResourceManager.GetString("Updated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   User Configuration に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string UserConfiguration {
            get {
                return ResourceManager.GetString("UserConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Worker Configuration に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string WorkerConfiguration {
            get {
                return ResourceManager.GetString("WorkerConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ジョブタイプ に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string WorkerGroup {
            get {
                return ResourceManager.GetString("WorkerGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ワーカータイプ に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string WorkerType {
            get {
                return ResourceManager.GetString("WorkerType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Working Directory Configuration に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string WorkingDirectoryConfiguration {
            get {
                return ResourceManager.GetString("WorkingDirectoryConfiguration", resourceCulture);
            }
        }
    }
}
