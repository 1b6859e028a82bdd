namespace SlaveNodeSetting.Properties {
    using System;
    
    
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
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SlaveNodeSetting.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての資源検索に対する現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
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
        ///   Adapter に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Adapter {
            get {
                return ResourceManager.GetString("Adapter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Already started the worker node. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string AlreadyStartNode {
            get {
                return ResourceManager.GetString("AlreadyStartNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The folder &apos;{0}&apos; that was specified as Asfalis module path does not exist. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string AsfalisModuleFolderNotFound {
            get {
                return ResourceManager.GetString("AsfalisModuleFolderNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Browse に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Browse {
            get {
                return ResourceManager.GetString("Browse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cancel に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Component Detailed Setting に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ComponetDetailedSetting {
            get {
                return ResourceManager.GetString("ComponetDetailedSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Configuration saved に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ConfigurationSaved {
            get {
                return ResourceManager.GetString("ConfigurationSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Worker Detailed Setting に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CustomComponent {
            get {
                return ResourceManager.GetString("CustomComponent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Do you want to cancel without saving the configuration?
        ///（変更を保存せずに終了しますか？）に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DoYouWantToCancelConfiguration {
            get {
                return ResourceManager.GetString("DoYouWantToCancelConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Do you want to save the configuration?
        ///（現在の設定を保存しますか？)に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DoYouWantToSaveConfiguration {
            get {
                return ResourceManager.GetString("DoYouWantToSaveConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Do you want to save the configuration and exit?
        ///（現在の設定を保存して終了しますか？)に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DoYouWantToSaveConfigurationAndExit {
            get {
                return ResourceManager.GetString("DoYouWantToSaveConfigurationAndExit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Editing Node Setting (Double-click to edit)に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string EditingSlaveNodeSetting {
            get {
                return ResourceManager.GetString("EditingSlaveNodeSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   This computer is not licensed. Change the host name on the License Server side or Workerside to match them. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string EmptyLicenseHost {
            get {
                return ResourceManager.GetString("EmptyLicenseHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Failed to delete service. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FailedToDeleteService {
            get {
                return ResourceManager.GetString("FailedToDeleteService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Unable to open file by application associated with Third-Party Notices file extension. Please register the association on extention &quot;.txt. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FailedToOpenThirdPartyNotices {
            get {
                return ResourceManager.GetString("FailedToOpenThirdPartyNotices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Failed to register service. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FailedToRegisterService {
            get {
                return ResourceManager.GetString("FailedToRegisterService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Failed to run service. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FailedToRunService {
            get {
                return ResourceManager.GetString("FailedToRunService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Failed to stop service. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FailedToStopService {
            get {
                return ResourceManager.GetString("FailedToStopService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Help に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Do you want to overwrite by importing?に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ImportConfirmation {
            get {
                return ResourceManager.GetString("ImportConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   This file is not valid configuration file.に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ImportInvalidFile {
            get {
                return ResourceManager.GetString("ImportInvalidFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Read configuration from the imported file without saving.に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ImportSuggestion {
            get {
                return ResourceManager.GetString("ImportSuggestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Licence PortNumber is invalid number. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string InvalidLicensePortNumber {
            get {
                return ResourceManager.GetString("InvalidLicensePortNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Keyword に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Keyword {
            get {
                return ResourceManager.GetString("Keyword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Worker node will run as mapped user.に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LogonUser {
            get {
                return ResourceManager.GetString("LogonUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Password for mapped User Scan の類似のローカライズされた文字列を検索します。
        /// </summary>
        public static string LogonUserPassword {
            get {
                return ResourceManager.GetString("LogonUserPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Re-enter Password に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LogonUserPassword2 {
            get {
                return ResourceManager.GetString("LogonUserPassword2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Specify Logon User に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LogonUserSetting {
            get {
                return ResourceManager.GetString("LogonUserSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Mapped user password should be entered. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MappedUserPasswordNotInput {
            get {
                return ResourceManager.GetString("MappedUserPasswordNotInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The passwords you enterd are incorrect. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MappedUserPasswordNotMatched {
            get {
                return ResourceManager.GetString("MappedUserPasswordNotMatched", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Add a configuration part of &quot;{0}&quot;.
        ///（”{0}”に関する設定情報を追加します。）に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MessageOnShowingSettingCadInformation {
            get {
                return ResourceManager.GetString("MessageOnShowingSettingCadInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Settings will be applied after restarting the node.
        ///Do you want to restart the node?
        ///（変更を適用するためサーバーを再起動する必要があります。再起動しますか？） に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MessageToPromptSlaveNodeRestart {
            get {
                return ResourceManager.GetString("MessageToPromptSlaveNodeRestart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Settings will be applied after restarting the node. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NeedRestartAfterApply {
            get {
                return ResourceManager.GetString("NeedRestartAfterApply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Either of network drive or local folder is not specified.
        ///Do you want to continue?に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NetworkDriveNotMounted {
            get {
                return ResourceManager.GetString("NetworkDriveNotMounted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Worker に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Node {
            get {
                return ResourceManager.GetString("Node", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Deleted the node. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NodeDeleted {
            get {
                return ResourceManager.GetString("NodeDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Do You really want to delete selected node?
        ///（選択中のノードを削除しますか？）に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NodeDeletionConfirmation {
            get {
                return ResourceManager.GetString("NodeDeletionConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   We have added empty settings to configure.
        ///（設定情報が設定されていない項目があるため変更して下さい。） に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NotConfiguredSettingExist {
            get {
                return ResourceManager.GetString("NotConfiguredSettingExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   You need to enter the path on network drive or local directory for upload source or download destination.
        ///（アップロード元、結果ダウンロード先のネットワークドライブまたはローカルドライブのパスを指定してください。） に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NotSetNetworkDrive {
            get {
                return ResourceManager.GetString("NotSetNetworkDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Optimizer に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Optimizer {
            get {
                return ResourceManager.GetString("Optimizer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Restarting worker node... に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string RestartingSlaveNode {
            get {
                return ResourceManager.GetString("RestartingSlaveNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Already registered the service. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ServiceAlreadyRegistered {
            get {
                return ResourceManager.GetString("ServiceAlreadyRegistered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Service is not registered. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ServiceNotRegistered {
            get {
                return ResourceManager.GetString("ServiceNotRegistered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Worker service is running. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ServiceRunning {
            get {
                return ResourceManager.GetString("ServiceRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Please specify the Asfalis module folder:に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SetAsfalisModule {
            get {
                return ResourceManager.GetString("SetAsfalisModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Configuration of &quot;{0}&quot;に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SetingConfigurationOf {
            get {
                return ResourceManager.GetString("SetingConfigurationOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   It has been canceled. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingCadInformationCanceled {
            get {
                return ResourceManager.GetString("SettingCadInformationCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Worker node has stopped. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SlaveNodeHasStopped {
            get {
                return ResourceManager.GetString("SlaveNodeHasStopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Worker node restarted. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SlaveNodeRestarted {
            get {
                return ResourceManager.GetString("SlaveNodeRestarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap SlaveNodeRunning {
            get {
                object obj = ResourceManager.GetObject("SlaveNodeRunning", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Worker node started. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SlaveNodeStarted {
            get {
                return ResourceManager.GetString("SlaveNodeStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap SlaveNodeStopped {
            get {
                object obj = ResourceManager.GetObject("SlaveNodeStopped", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Specify Logon User に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SpecifyLogonUser {
            get {
                return ResourceManager.GetString("SpecifyLogonUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Starting worker node... に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string StartingSlaveNode {
            get {
                return ResourceManager.GetString("StartingSlaveNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Stopping worker node ... に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string StoppingSlaveNode {
            get {
                return ResourceManager.GetString("StoppingSlaveNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Succeeded deleting service. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SucceededDeletingService {
            get {
                return ResourceManager.GetString("SucceededDeletingService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Succeeded registering service. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SucceededRegisteringService {
            get {
                return ResourceManager.GetString("SucceededRegisteringService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Succeeded running service. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SucceededRunningService {
            get {
                return ResourceManager.GetString("SucceededRunningService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Succeeded stopping service. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SucceededStoppingService {
            get {
                return ResourceManager.GetString("SucceededStoppingService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Legacy に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string UseLegacyAdapter {
            get {
                return ResourceManager.GetString("UseLegacyAdapter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   New に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string UseNewAdapter {
            get {
                return ResourceManager.GetString("UseNewAdapter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Use &quot;{0}&quot; as reader に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string UseReader {
            get {
                return ResourceManager.GetString("UseReader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Use &quot;{0}&quot; as writer に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string UseWriter {
            get {
                return ResourceManager.GetString("UseWriter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Value に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
    }
}
