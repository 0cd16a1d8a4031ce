/*
 * Serializes an address-based alert subscription request. The data part is a big-endian lease
 * time, then fixed 42-byte entries, then a 4-byte CRC area, and the common header is placed in
 * front of it. GetBytes sizes the buffer with GetDataDize, writes the fields in order and computes
 * the CRC over everything before the last 4 bytes. It then sets Header.DataSize and asks the
 * header for its bytes before joining the two parts. The parameterless constructor leaves
 * Subscription null, so it must be assigned before GetBytes is called.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    /// <summary>
    /// Alert Subscription 要求(Address)の構造体クラス
    /// </summary>
    /// <remarks>
    /// APプログラムからは、<code>YGAlertSubscriptionRequestAddress</code> インスタンスを受け取る。
    /// 本構造体の生成は、SOLNELIOManager内で行われる。APプログラムは直接生成しない。
    /// APプログラムからは、<code>YGAlertSubscriptionRequestAddressType</code> インスタンスを渡す。
    /// 本クラスでは、その分のバイト列を生成する。
    /// </remarks>
    [Serializable]
    public class YGAlertSubscriptionRequestAddress
    {
        /// <summary>
        /// Constractor
        /// </summary>
        public YGAlertSubscriptionRequestAddress()
        {
            this.Header = new SOLNELIOCommonHeader();
        }

        /// <summary>
        /// Constractor
        /// </summary>
        /// <param name="subscriptionNum">Subscription 追加数</param>
        public YGAlertSubscriptionRequestAddress(int subscriptionNum)
        {
            this.Header = new SOLNELIOCommonHeader();
            // Every slot is pre-created, so callers only set fields. Each entry already has
            // subscriptionType 2 and 16-byte tag and address buffers.
            this.Subscription = new YGAlertSubscriptionRequestAddressType[subscriptionNum];
            for (int i = 0; i < subscriptionNum; i++)
            {
                this.Subscription[i] = new YGAlertSubscriptionRequestAddressType();
            }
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
        /// 1～0xFFFFFFFF：アラートリース時間有効値（設定した時間が過ぎるとサブスクリプション要求解除）
        /// </remarks>
        public UInt32 LeaseID { get; set; }

        /// <summary>
        /// Address指定要求
        /// </summary>
        public YGAlertSubscriptionRequestAddressType[] Subscription { get; set; }

        /// <summary>
        /// CRC
        /// </summary>
        public UInt32 DataCRC { get; set; }

        /// <summary>
        /// データ部の長さを返す
        /// </summary>
        /// <returns>データ部の長さ</returns>
        public int GetDataDize()
        {
            //データ部の長さ
            //　Lease + Subscription + Subscription.Count + DataCRC
            int count = Subscription.Length;
            // The size is 4 lease bytes + 42 per entry + 4 CRC bytes, so two entries give 4 + 84 +
            // 4 = 92. The per-entry size is read from element 0, so an empty array throws
            // IndexOutOfRangeException and a null one throws NullReferenceException.
            return 4 + Subscription[0].GetSize() * count + 4;
        }

        /// <summary>
        /// データ部のバイト列を返す
        /// </summary>
        /// <returns>データ部のバイト列</returns>
        public byte[] GetBytes()
        {
            // Both CRC properties are zeroed before the bytes are built. The data CRC computed
            // below is kept in a local and is not stored back in DataCRC.
            this.DataCRC = 0;
            this.Header.HeaderCRC = 0;
            byte[] dataBytes = new byte[GetDataDize()];

            int idx = 0;
            byte[] leaseBytes = BitConverter.GetBytes(ByteSwap.swap(LeaseID));
            Array.Copy(leaseBytes, 0, dataBytes, idx, leaseBytes.Length);
            idx += leaseBytes.Length;

            for (int i = 0; i < Subscription.Length; i++)
            {
                dataBytes[idx] = Subscription[i].subscriptionType;
                idx++;
                dataBytes[idx] = Subscription[i].subscribe;
                idx++;
                dataBytes[idx] = Subscription[i].enable;
                idx++;
                dataBytes[idx] = Subscription[i].targetSelector;
                idx++;
                dataBytes[idx] = Subscription[i].devicetagSize;
                idx++;
                // deviceTag and networkAddress are each copied as exactly 16 bytes whatever
                // devicetagSize says, so each array must hold at least 16 bytes.
                Array.Copy(Subscription[i].deviceTag, 0, dataBytes, idx, 16);
                idx += 16;
                Array.Copy(Subscription[i].networkAddress, 0, dataBytes, idx, 16);
                idx += 16;
                byte[] endPointBytes = BitConverter.GetBytes(ByteSwap.swap(Subscription[i].endPointPort));
                Array.Copy(endPointBytes, 0, dataBytes, idx, endPointBytes.Length);
                idx += endPointBytes.Length;

                byte[] objIdBytes = BitConverter.GetBytes(ByteSwap.swap(Subscription[i].objectID));
                Array.Copy(objIdBytes, 0, dataBytes, idx, objIdBytes.Length);
                idx += objIdBytes.Length;

                dataBytes[idx] = Subscription[i].alertType;
                idx++;
            }

            // After the loop idx equals the buffer size minus 4, so with two entries the CRC
            // covers the first 88 of 92 bytes and leaves out the trailing 4.
            UInt32 dataCRC = SOLNELIOCommon.getCRC32(dataBytes, idx);
            SOLNELIOCommon.setCRC(dataBytes, dataCRC);

            //ここまで来てデータ CRC 計算が終わったので、ヘッダーのデータサイズを確定する。
            //ヘッダーの DataSize,DataCRC
            //  GetBytes()でヘッダー部を取りつつ、ヘッダー部分の CRC 計算も済ませる。
            //　ここで用いる DataSize と DataCRC は、データ部分のものを計算したものになっていなくてはならない。
            Header.DataSize = (UInt32)(GetDataDize());
            // DataSize is assigned just before this call, so the header serialized here carries
            // the final data length.
            byte[] headerBytes = Header.GetBytes(false);

            // 最終的に送信するデータ列
            byte[] commandDataBytes = new byte[headerBytes.Length + dataBytes.Length];
            Array.Copy(headerBytes, 0, commandDataBytes, 0, headerBytes.Length);
            Array.Copy(dataBytes, 0, commandDataBytes, headerBytes.Length, dataBytes.Length);

            return commandDataBytes;
        }
    }
}
