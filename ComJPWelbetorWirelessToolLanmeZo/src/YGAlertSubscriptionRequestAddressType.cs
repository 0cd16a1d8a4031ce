/*
 * Holds one address-based subscription entry as settable fields.
 * YGAlertSubscriptionRequestAddress.GetBytes writes these fields in declaration order, 42 bytes
 * per entry.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    /// <summary>
    /// Alert Subscription 要求の構造体クラス(Address)
    /// </summary>
    public class YGAlertSubscriptionRequestAddressType
    {
        /// <summary>
        /// Constractor
        /// </summary>
        public YGAlertSubscriptionRequestAddressType()
        {
            // subscriptionType starts at 2, the address-based value. Both arrays are allocated at
            // 16 bytes because GetBytes copies exactly 16 bytes from each, and that copy throws if
            // either is replaced with a shorter array.
            subscriptionType = 2;
            deviceTag = new byte[16];
            networkAddress = new byte[16];
        }
        
        /// <summary>
        /// サイズ取得
        /// </summary>
        /// <returns>１要素のバイトサイズ</returns>
        public int GetSize()
		{
			// 42 is 5 single-byte fields + a 16-byte tag + a 16-byte address + a 2-byte port + a
			// 2-byte object ID + a 1-byte alert type, which matches what GetBytes writes. Any
			// change to that layout must change this constant too.
			return 42;
		}
        
        /// <summary>
        /// Subscription
        /// </summary>
        /// <remarks>
        /// 1：カテゴリベースのサブスクリプション
        /// 2：アドレスベースのサブスクリプション
        /// </remarks>
        public byte subscriptionType { get; set; }

        /// <summary>
        /// Subscribe
        /// </summary>
        /// <remarks>
        /// 1：サブスクリプション追加
        /// 2：サブスクリプション抹消
        /// </remarks>
        public byte subscribe { get; set; }

        /// <summary>
        /// Enable
        /// </summary>
        /// <remarks>
        ///	サブスクリプション追加/抹消の有効、無効
        /// 1：サブスクリプション要求を有効にする
        /// 2：サブスクリプション要求を無効にする
        /// </remarks>
        public byte enable { get; set; }

        /// <summary>
        /// Network Address Type
        /// </summary>
        /// <remarks>
        /// アラートを掴むために指定した機器が、どのデバイスタグ、ネットワークアドレスを使うか指定する。
        /// 1：Device Tag
        /// 2：Network Address
        /// </remarks>
        public byte targetSelector { get; set; }

        /// <summary>
        /// Device Tag Size
        /// </summary>
        /// <remarks>
        /// サブスクリプション要求で設定するデータのデバイスタグサイズ
        /// サブスクリプション種別を選択するブロックパラメーター Target Selector に
        /// Device Tagを選択している場合に、設定
        /// </remarks>
        public byte devicetagSize { get; set; }

        /// <summary>
        /// Device Tag
        /// </summary>
        public Byte[] deviceTag { get; set; }

        /// <summary>
        /// Network Address
        /// </summary>
        public byte[] networkAddress { get; set; }

        /// <summary>
        /// Enpoint Port
        /// </summary>
        public UInt16 endPointPort { get; set; }

        /// <summary>
        /// Object ID
        /// </summary>
        public UInt16 objectID { get; set; }

        /// <summary>
        /// Alert Type
        /// </summary>
        public byte alertType { get; set; }
    }
}
