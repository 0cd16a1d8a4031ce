namespace Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool.Properties {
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
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool.Properties.Resour" +
                            "ces", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   &lt;system.drawing.simpleicon&gt; に類似した型 System.Drawing.Icon のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon app {
            get {
                object obj = ResourceManager.GetObject("app", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string APPLICATION_COPYRIGHT {
            get {
                return ResourceManager.GetString("APPLICATION_COPYRIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   油田向けWirelessHART™デバイス/ルータ再起動ツール： に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string APPLICATION_TITLE {
            get {
                return ResourceManager.GetString("APPLICATION_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Version. に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string APPLICATION_VERSION_TEXT {
            get {
                return ResourceManager.GetString("APPLICATION_VERSION_TEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   &lt;system.drawing.bitmap&gt; に類似した型 System.Drawing.Bitmap のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap Clr72b1 {
            get {
                object obj = ResourceManager.GetObject("Clr72b1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   ネットワーク ID に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string HEADERTEXT_1_NETWORKID {
            get {
                return ResourceManager.GetString("HEADERTEXT_1_NETWORKID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   デバイスタグ に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string HEADERTEXT_2_DEVICETAG {
            get {
                return ResourceManager.GetString("HEADERTEXT_2_DEVICETAG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   機器型名 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string HEADERTEXT_3_MODEL {
            get {
                return ResourceManager.GetString("HEADERTEXT_3_MODEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   デバイス役割 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string HEADERTEXT_4_DEVICEROLE {
            get {
                return ResourceManager.GetString("HEADERTEXT_4_DEVICEROLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   デバイスアドレス（EUI64） に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string HEADERTEXT_5_EUI64 {
            get {
                return ResourceManager.GetString("HEADERTEXT_5_EUI64", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無線ファームウェア に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string HEADERTEXT_6_RADIOFIRM {
            get {
                return ResourceManager.GetString("HEADERTEXT_6_RADIOFIRM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   センサファームウェア に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string HEADERTEXT_7_SENSORFIRM {
            get {
                return ResourceManager.GetString("HEADERTEXT_7_SENSORFIRM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   電池残量 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string HEADERTEXT_8_BATTERYLIFE {
            get {
                return ResourceManager.GetString("HEADERTEXT_8_BATTERYLIFE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ステータス に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string HEADERTEXT_9_STATUS {
            get {
                return ResourceManager.GetString("HEADERTEXT_9_STATUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ツール終了 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_CAP_APPEXIT {
            get {
                return ResourceManager.GetString("MSGBOX_CAP_APPEXIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   警告 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_CAP_DISCONNECT {
            get {
                return ResourceManager.GetString("MSGBOX_CAP_DISCONNECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エラー に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_CAP_ERROR {
            get {
                return ResourceManager.GetString("MSGBOX_CAP_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   再起動実行 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_CAP_RESTART {
            get {
                return ResourceManager.GetString("MSGBOX_CAP_RESTART", resourceCulture);
            }
        }
        
        /// <summary>
        ///   警告 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_CAP_WARNING {
            get {
                return ResourceManager.GetString("MSGBOX_CAP_WARNING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ツールを終了しますか？ に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_MSG_APPEXIT {
            get {
                return ResourceManager.GetString("MSGBOX_MSG_APPEXIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   下記のデバイスを再起動しますか？
        ///機器型名: {0}
        ///デバイスタグ: {1}
        ///EUI64 : {2} に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_MSG_AREYOUSURE_RESTART {
            get {
                return ResourceManager.GetString("MSGBOX_MSG_AREYOUSURE_RESTART", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ゲートウェイとの通信に失敗しました。無線機器と接続している通信ポートを確認してください。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_MSG_COMMERROR {
            get {
                return ResourceManager.GetString("MSGBOX_MSG_COMMERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無線商品に問題が発生して処理が異常終了しました。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_MSG_DEVICEERROR {
            get {
                return ResourceManager.GetString("MSGBOX_MSG_DEVICEERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   再起動指令中にゲートウェイとの通信が切断されました。ゲートウェイ電源および無線機器との通信がされていることを確認して再起動処理を再度実行してください。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_MSG_DISCONNECT {
            get {
                return ResourceManager.GetString("MSGBOX_MSG_DISCONNECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   IOルータの再起動を行った場合現場機器の無線通信を終了させます、当該機器も再起動しますか？
        ///機器型名: {0}
        ///デバイスタグ: {1}
        ///EUI64 :  {2}
        ///CAUTION:IO機器を再起動して接続された現場機器と通信を切断すると網羅構造のため現場機器のJoinが確立できなくなります。
        ///再起動後に現場機器を再起動してJoin確立するようにオペレータにお伝え下さい。
        ///現場機器の再起動が抑止されない場合、アラームが発生する可能性がありますのでご確認ください。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_MSG_IOROUTER_RESTART {
            get {
                return ResourceManager.GetString("MSGBOX_MSG_IOROUTER_RESTART", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ツールアプリケーションを同時に複数個起動することはできません。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_MSG_NULTIPUL_LUNCH {
            get {
                return ResourceManager.GetString("MSGBOX_MSG_NULTIPUL_LUNCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無線機器への再起動指令が完了しました。一覧情報を最新の情報にしてください。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_MSG_RESTARTCOMPLETE {
            get {
                return ResourceManager.GetString("MSGBOX_MSG_RESTARTCOMPLETE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   予期せぬエラーが発生してアプリケーションが異常終了しました。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_MSG_UNEXPECTEDERROR {
            get {
                return ResourceManager.GetString("MSGBOX_MSG_UNEXPECTEDERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ゲートウェイとの通信に失敗しました に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STATUS_COMM_ERROR {
            get {
                return ResourceManager.GetString("STATUS_COMM_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一覧更新中 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STATUS_GETDEVICEINFO {
            get {
                return ResourceManager.GetString("STATUS_GETDEVICEINFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   未Join に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STATUS_NOT_JOIN {
            get {
                return ResourceManager.GetString("STATUS_NOT_JOIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   非対応 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STATUS_NOTSUPPORTED {
            get {
                return ResourceManager.GetString("STATUS_NOTSUPPORTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   再起動指令が完了しました。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STATUS_RESTART {
            get {
                return ResourceManager.GetString("STATUS_RESTART", resourceCulture);
            }
        }
        
        /// <summary>
        ///   再起動に失敗しました。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STATUS_RESTARTERROR {
            get {
                return ResourceManager.GetString("STATUS_RESTARTERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   192.168.30.253 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STRING_DEFAULT_GATEWAY_IPADDRESS {
            get {
                return ResourceManager.GetString("STRING_DEFAULT_GATEWAY_IPADDRESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   1 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STRING_DEFAULT_GATEWAY_TYPE {
            get {
                return ResourceManager.GetString("STRING_DEFAULT_GATEWAY_TYPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   I/O に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STRING_ROLE_IO {
            get {
                return ResourceManager.GetString("STRING_ROLE_IO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   I/O＆ルータ に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STRING_ROLE_IOROUTER {
            get {
                return ResourceManager.GetString("STRING_ROLE_IOROUTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ルータ に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STRING_ROLE_ROUTER {
            get {
                return ResourceManager.GetString("STRING_ROLE_ROUTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   不明 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STRING_ROLE_UNKNOWN {
            get {
                return ResourceManager.GetString("STRING_ROLE_UNKNOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   不明 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STRING_UNKNOWN_SUBNET {
            get {
                return ResourceManager.GetString("STRING_UNKNOWN_SUBNET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   YFGW410 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STRING_YFGW410 {
            get {
                return ResourceManager.GetString("STRING_YFGW410", resourceCulture);
            }
        }
        
        /// <summary>
        ///   YFGW710 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string STRING_YFGW710 {
            get {
                return ResourceManager.GetString("STRING_YFGW710", resourceCulture);
            }
        }
        
        internal static string STRING_WELBETOR {
            get {
                return ResourceManager.GetString("STRING_WELBETOR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ゲートウェイと接続できません に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string TOOLSTATUS_CANTCONNECT {
            get {
                return ResourceManager.GetString("TOOLSTATUS_CANTCONNECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続完了 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string TOOLSTATUS_CONNECTCOMPLETE {
            get {
                return ResourceManager.GetString("TOOLSTATUS_CONNECTCOMPLETE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ゲートウェイに未接続 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string TOOLSTATUS_CONNECTERROR {
            get {
                return ResourceManager.GetString("TOOLSTATUS_CONNECTERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ゲートウェイとの通信が切断されました に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string TOOLSTATUS_CONNECTIONLOST {
            get {
                return ResourceManager.GetString("TOOLSTATUS_CONNECTIONLOST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ゲートウェイ未接続中 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string TOOLSTATUS_DISCONNECT {
            get {
                return ResourceManager.GetString("TOOLSTATUS_DISCONNECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ゲートウェイから無線機器情報を取得中 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string TOOLSTATUS_GETDEVICEINFO {
            get {
                return ResourceManager.GetString("TOOLSTATUS_GETDEVICEINFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無線機器情報を取得中 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string TOOLSTATUS_IR_GETDEVICEINFO {
            get {
                return ResourceManager.GetString("TOOLSTATUS_IR_GETDEVICEINFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   非対応 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string TOOLSTATUS_NOTSUPPORTED {
            get {
                return ResourceManager.GetString("TOOLSTATUS_NOTSUPPORTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   再起動指令送出中 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string TOOLSTATUS_RESTART {
            get {
                return ResourceManager.GetString("TOOLSTATUS_RESTART", resourceCulture);
            }
        }
    }
}
