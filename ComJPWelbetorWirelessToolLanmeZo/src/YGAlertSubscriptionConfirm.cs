/*
 * Decodes the data part of a subscription reply: a status byte, a run of 4-byte category entries,
 * then a big-endian CRC. The entry count comes from the data size the caller passes in, and
 * SetBytes leaves Header as the empty instance created here.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    /// <summary>
    /// Alert Subscription 応答の構造体クラス
    /// </summary>
    /// <remarks>
    /// APプログラムからは、<code>YGAlertSubscriptionConfirm</code> インスタンスを受け取る。
    /// 本構造体の生成は、SOLNELIOManager内で行われる。APプログラムは直接生成しない。
    /// </remarks>
    [Serializable]
    public class YGAlertSubscriptionConfirm
    {
        /// <summary>
        /// Constractor 
        /// </summary>
        public YGAlertSubscriptionConfirm()
        {
            Header = new SOLNELIOCommonHeader();
        }

        /// <summary>
        /// YGAP共通ヘッダー
        /// </summary>
        public SOLNELIOCommonHeader Header { get; set; }

        /// <summary>
        /// ステータス
        /// </summary>
        /// <remarks>
        /// 01＝成功
        /// 02＝失敗
        /// </remarks>
        public byte Status { get; set; }

        /// <summary>
        /// Category指定要求
        /// </summary>
        public YGAlertSubscriptionRequestCategoryType[] Subscription { get; set; }

        /// <summary>
        /// CRC
        /// </summary>
        public UInt32 DataCRC { get; set; }

        /// <summary>
        /// バイト列をセットする
        /// </summary>
        /// <param name="srcBytes">バイト列</param>
        /// <param name="dataSize">データサイズ</param>
        public void SetBytes(byte[] srcBytes, int dataSize)
        {
            byte[] byte4 = new byte[4];

            int idx = 0;
            this.Status = srcBytes[idx];
            idx++;

            // 設定項目数　（(データサイズの項目数 - 1(Statusの項目数)) - 4(DataCRC)） / Itemのサイズ
            int configCount = (dataSize - 1 - 4) / 4;

            // With dataSize 13 the count is (13-1-4)/4 = 2, so entries fill offsets 1..8 and the
            // CRC is read at 9. Integer division drops trailing bytes that do not fill a whole
            // entry, and a dataSize of 5 to 8 gives an empty array.
            this.Subscription = new YGAlertSubscriptionRequestCategoryType[configCount];
            for (int i = 0; i < configCount; i++)
            {
                // Each entry starts with the category type's default subscriptionType of 1, which
                // is then replaced by the received byte.
                this.Subscription[i] = new YGAlertSubscriptionRequestCategoryType();
                this.Subscription[i].subscriptionType = (byte)srcBytes[idx];
                idx++;
                this.Subscription[i].subscribe = (byte)srcBytes[idx];
                idx++;
                this.Subscription[i].enable = (byte)srcBytes[idx];
                idx++;
                this.Subscription[i].category = (byte)srcBytes[idx];
                idx++;
            }

            Array.Copy(srcBytes, idx, byte4, 0, 4);
            // srcBytes must hold at least 1 + 4 × count + 4 bytes, or this copy throws.
            DataCRC = ByteSwap.swap(BitConverter.ToUInt32(byte4, 0));
        }
    }
}
