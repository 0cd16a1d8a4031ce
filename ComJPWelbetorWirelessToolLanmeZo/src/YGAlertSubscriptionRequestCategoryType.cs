/*
 * Holds one category-based subscription entry of four single-byte fields. It is used both for
 * outgoing category requests and for entries decoded from subscription replies.
 */
namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    /// <summary>
    /// Alert Subscription 要求の構造体クラス(Category)
    /// </summary>
    public class YGAlertSubscriptionRequestCategoryType
    {
        /// <summary>
        /// Constractor
        /// </summary>
        public YGAlertSubscriptionRequestCategoryType()
        {
            // The default of 1 marks the entry as category-based, and
            // YGAlertSubscriptionConfirm.SetBytes overwrites it with the received byte.
            subscriptionType = 1;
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
        /// アラートカテゴリー
        /// </summary>
        /// <remarks>
        /// 1：Device Status Alert(ID:DAI)
        /// 2：Process Alerts(ID:PAI)
        /// </remarks>
        public byte category { get; set; }

        /// <summary>
        /// サイズ取得
        /// </summary>
        /// <returns>1要素のバイトサイズ</returns>
        public int GetSize()
        {
            // 4 is the number of byte fields that the category request writes and the confirm
            // decoder reads back per entry. GetDataDize multiplies it by the entry count.
            return 4;
        }
    }
}
