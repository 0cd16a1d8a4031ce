/*
 * Serializes a category-based alert subscription request in the same shape as the address request.
 * The data part is a big-endian lease time, then one 4-byte entry per category subscription, then
 * a CRC area, with the common header placed in front. GetBytes fills the data buffer, computes its
 * CRC and sets Header.DataSize, and only then takes the header bytes.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    /// <summary>
    /// Alert Subscription 要求(category)の構造体クラス
    /// </summary>
    /// <remarks>
    /// APプログラムからは、<code>YGAlertSubscriptionRequestCategory</code> インスタンスを受け取る。
    /// 本構造体の生成は、SOLNELIOManager内で行われる。APプログラムは直接生成しない。
    /// APプログラムからは、<code>YGAlertSubscriptionRequestCategoryType</code> インスタンスを渡す。
    /// 本クラスでは、その分のバイト列を生成する。
    /// </remarks>
    [Serializable]
    public class YGAlertSubscriptionRequestCategory
    {
        /// <summary>
        /// Constractor
        /// </summary>
        public YGAlertSubscriptionRequestCategory()
        {
            this.Header = new SOLNELIOCommonHeader();
        }

        /// <summary>
        /// Constractor
        /// </summary>
        /// <param name="subscriptionNum">Subscription 追加数</param>
        public YGAlertSubscriptionRequestCategory(int subscriptionNum)
        {
            this.Header = new SOLNELIOCommonHeader();
            // Every slot gets a fresh entry whose subscriptionType is already 1, so callers only
            // need to set subscribe, enable and category.
            this.Subscription = new YGAlertSubscriptionRequestCategoryType[subscriptionNum];
            for (int i = 0; i < subscriptionNum; i++)
            {
                this.Subscription[i] = new YGAlertSubscriptionRequestCategoryType();
            }
        }

        /// <summary>
        /// データ部の長さを返す
        /// </summary>
        /// <returns>データ部の長さ</returns>
        public int GetDataDize()
        {
            //データ部の長さ
            //　Lease + Subscription + Subscription.Count + DataCRC
            int count = Subscription.Length;
            // Two entries give 4 + 4 × 2 + 4 = 16 bytes. Element 0 supplies the entry size, so an
            // empty or null Subscription array throws here.
            return 4 + Subscription[0].GetSize() * count + 4;
        }

        /// <summary>
        /// YGAP共通ヘッダー
        /// </summary>
        public SOLNELIOCommonHeader Header { get; set; }

        /// <summary>
        /// リース時間
        /// </summary>
        /// <remarks>
        /// 0：リース時間無効
        /// 1～0xFFFFFFFF：ポートリース時間有効値（設定した時間が過ぎるとサブスクリプション要求解除）
        /// </remarks>
        public uint LeaseID { get; set; }

        /// <summary>
        /// Category指定要求
        /// </summary>
        public YGAlertSubscriptionRequestCategoryType[] Subscription { get; set; }

        /// <summary>
        /// CRC
        /// </summary>
        public UInt32 DataCRC { get; set; }

        /// <summary>
        /// データ部のバイト列を返す
        /// </summary>
        /// <returns>データ部のバイト列</returns>
        public byte[] GetBytes()
        {
            // Each call rebuilds the buffers from the current property values, so GetBytes can be
            // called again after fields change.
            this.DataCRC = 0;
            this.Header.HeaderCRC = 0;
            byte[] dataBytes = new byte[GetDataDize()];

            int idx = 0;
            // On a little-endian host a LeaseID of 0x0000003C is written as 00 00 00 3C at offsets
            // 0..3.
            byte[] leaseBytes = BitConverter.GetBytes(ByteSwap.swap(LeaseID));
            Array.Copy(leaseBytes, 0, dataBytes, idx, leaseBytes.Length);
            idx += leaseBytes.Length;

            for (int i = 0; i < Subscription.Length; i++)
            {
                //Subscription
                dataBytes[idx] = Subscription[i].subscriptionType;
                idx++;
                //Subscribe
                dataBytes[idx] = Subscription[i].subscribe;
                idx++;
                //Enable
                dataBytes[idx] = Subscription[i].enable;
                idx++;
                //Category
                dataBytes[idx] = Subscription[i].category;
                idx++;
            }
            // With two entries idx is 12 here, so the CRC covers bytes 0 to 11 and the final 4
            // bytes of the 16-byte buffer are not part of it.
            UInt32 dataCRC = SOLNELIOCommon.getCRC32(dataBytes,idx);
            SOLNELIOCommon.setCRC(dataBytes, dataCRC);

            //ここまで来てデータ CRC 計算が終わったので、ヘッダーのデータサイズを確定する。
            //ヘッダーの DataSize,DataCRC
            //  GetBytes()でヘッダー部を取りつつ、ヘッダー部分の CRC 計算も済ませる。
            //　ここで用いる DataSize と DataCRC は、データ部分のものを計算したものになっていなくてはならない。
            Header.DataSize = (UInt32)(GetDataDize());
            // Header.DataSize is set just before this call, so the serialized header carries the
            // same 16-byte length as the buffer built above.
            byte[] headerBytes = Header.GetBytes(false);

            // 最終的に送信するデータ列
            byte[] commandDataBytes = new byte[headerBytes.Length + dataBytes.Length];
            Array.Copy(headerBytes, 0, commandDataBytes, 0, headerBytes.Length);
            Array.Copy(dataBytes, 0, commandDataBytes, headerBytes.Length, dataBytes.Length);

            // The result is the header bytes followed directly by the data part, with no padding
            // between them.
            return commandDataBytes;
        }
    }
}
