/*
 * Decodes an incoming alert notice from a data-part byte array by moving one offset through
 * fixed-size fields and swapping each multi-byte value out of network order. Whether a device tag
 * block comes before the network address depends on SOLNELIOCommon.SOLNELIO_VERSION. The variable-length
 * payload is sized by the DataLen field read just before it, and the CRC follows it. SetBytes
 * leaves Header as the empty instance made by the constructor.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    /// <summary>
    /// Alert Notification 通報の構造体クラス
    /// </summary>
    /// <remarks>
    /// APプログラムからは、<code>YGAlertNotificationIndication</code> インスタンスを受け取る。
    /// 本構造体の生成は、SOLNELIOManager内で行われる。APプログラムは直接生成しない。
    /// </remarks>
    [Serializable]
    public class YGAlertNotificationIndication
    {
        /// <summary>
        /// Constractor 
        /// </summary>
        public YGAlertNotificationIndication()
        {
            Header = new SOLNELIOCommonHeader();
            // NetworkAddress and TAItime are allocated here because SetBytes copies into them
            // rather than creating them. DeviceTag and Data are created by SetBytes itself.
            NetworkAddress = new byte[16];
            TAItime = new YGSAPTAITime();
        }

        /// <summary>
        /// YGAP共通ヘッダー
        /// </summary>
        public SOLNELIOCommonHeader Header { get; set; }

        /// <summary>
        /// デバイスタグサイズ
        /// </summary>
        public byte DeviceTagSize { get; set; }

        /// <summary>
        /// デバイスタグ
        /// </summary>
        public byte[] DeviceTag { get; set; }

        /// <summary>
        /// ネットワークアドレス
        /// </summary>
        public byte[] NetworkAddress { get; set; }

        /// <summary>
        /// Endpoint Port
        /// </summary>
        public ushort EndpointPort { get; set; }

        /// <summary>
        /// Object ID
        /// </summary>
        public ushort ObjectID{ get; set; }

        /// <summary>
        /// TAI時刻
        /// </summary>
        public YGSAPTAITime TAItime { get; set; }

        /// <summary>
        /// Alert Class
        /// </summary>
        /// <remarks>
        /// 1:Notify
        /// 2:Mayday
        /// </remarks>
        public byte GS_Class { get; set; }

        /// <summary>
        /// Alert Direction
        /// </summary>
        /// <remarks>
        /// 1:From Publisher
        /// 2:From Subscriber
        /// </remarks>
        public byte GS_Direction { get; set; }

        /// <summary>
        /// アラートカテゴリー
        /// </summary>
        /// <remarks>
        /// 1：Device Status Alert(ID:DAI)
        /// 2：Process Alerts(ID:PAI)
        /// </remarks>
        public byte GS_Category { get; set; }

        /// <summary>
        /// アラートタイプ
        /// </summary>
        /// <remarks>
        /// 1:Device Status Alert
        /// 2:Discrete Alert
        /// 3:Block Alert
        /// 4:Process Alert
        /// </remarks>
        public byte GS_Type { get; set; }

        /// <summary>
        /// 優先度
        /// </summary>
        public byte GS_Priority { get; set; }

        /// <summary>
        /// データバイトの長さ
        /// </summary>
        public ushort DataLen { get; set; }

        /// <summary>
        /// データバイト
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// CRC
        /// </summary>
        public UInt32 DataCRC { get; set; }

        /// <summary>
        /// バイト列をセットする
        /// </summary>
        /// <param name="srcBytes">バイト列</param>
        public void SetBytes(byte[] srcBytes)
        {
            int idx = 0;
            // At version 4 the message has no tag block, so DeviceTag becomes an empty array and
            // the network address starts at offset 0. Any other version starts with a size byte
            // followed by a 16-byte tag field.
            if (SOLNELIOCommon.SOLNELIO_VERSION == 4)
            {
                this.DeviceTagSize = 0;
                this.DeviceTag = new byte[DeviceTagSize];
            }
            else
            {
                this.DeviceTagSize = (byte)srcBytes[idx];
                idx++;
                this.DeviceTag = new byte[DeviceTagSize];
                Array.Copy(srcBytes, idx, this.DeviceTag, 0, DeviceTagSize);
                // The offset always moves past the full 16-byte tag field while only DeviceTagSize
                // bytes are kept. A tag of size 5 therefore leaves the network address at offset
                // 17, just as a size of 16 does.
                idx += 16;
            }

            Array.Copy(srcBytes, idx, this.NetworkAddress, 0, 16);
            idx += 16;

            // These scratch buffers are reused for every 2- and 4-byte field, and each copy
            // overwrites them before conversion.
            byte[] byte2 = new byte[2];
            byte[] byte4 = new byte[4];

            Array.Copy(srcBytes, idx, byte2, 0, 2);
            this.EndpointPort = ByteSwap.swap(BitConverter.ToUInt16(byte2, 0));
            idx += 2;

            Array.Copy(srcBytes, idx, byte2, 0, 2);
            this.ObjectID = ByteSwap.swap(BitConverter.ToUInt16(byte2, 0));
            idx += 2;

            // The TAI time arrives as a 4-byte seconds count followed by a 2-byte fraction, both
            // big-endian.
            Array.Copy(srcBytes, idx, byte4, 0, 4);
            this.TAItime.Second = ByteSwap.swap(BitConverter.ToUInt32(byte4, 0));
            idx += 4;

            Array.Copy(srcBytes, idx, byte2, 0, 2);
            this.TAItime.Fraction = ByteSwap.swap(BitConverter.ToUInt16(byte2, 0));
            idx += 2;

            this.GS_Class = (byte)srcBytes[idx];
            idx++;
            this.GS_Direction = (byte)srcBytes[idx];
            idx++;
            this.GS_Category = (byte)srcBytes[idx];
            idx++;
            this.GS_Type = (byte)srcBytes[idx];
            idx++;
            this.GS_Priority = (byte)srcBytes[idx];
            idx++;


            Array.Copy(srcBytes, idx, byte2, 0, 2);
            this.DataLen = ByteSwap.swap(BitConverter.ToUInt16(byte2, 0));
            idx += 2;

            // In the tagged layout DataLen sits at offsets 48 and 49 and the payload starts at 50.
            // So DataLen 3 puts the payload at 50 to 52 and the CRC at 53 to 56, a 57-byte array.
            // Version 4 moves every offset down by 17.
            this.Data = new byte[this.DataLen];
            Array.Copy(srcBytes, idx, this.Data, 0, this.DataLen);
            idx += this.DataLen;

            Array.Copy(srcBytes, idx, byte4, 0, 4);
            // srcBytes must reach at least 4 bytes past the payload, or this copy throws
            // ArgumentException.
            this.DataCRC = ByteSwap.swap(BitConverter.ToUInt32(byte4, 0));
        }
    }
}
