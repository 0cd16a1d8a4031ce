/*
 * Decodes a time service acknowledgement payload: a status byte, a TAI time of 4-byte seconds and
 * 2-byte fraction, and a 4-byte CRC, 11 bytes in all. SetBytes writes into the time object the
 * constructor created, so that object must exist first.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    //----------------------------------------------------
    // 時刻サービスコンファームクラス
    //----------------------------------------------------

    /// <summary>
    ///     Time Service Confirm
    /// </summary>
    [Serializable()]
    public class SOLNELIOTimeServiceConfirm
    {
        public SOLNELIOTimeServiceConfirm()
        {
            Header = new SOLNELIOCommonHeader();
            time = new YGSAPTAITime();
        }

        //----------------------------------------------------
        //フィールド

        public SOLNELIOCommonHeader Header { get; set; }

        /// <summary>
        ///     要求結果
        ///     Status取りうる値
        ///     0 SAP_SUCCESS //正常
        ///     1 SAP_TIME_NOT_AVAILABLE //時刻が不明
        ///     250 SAP_OUT_OF_MEMORY //メモリー不足
        ///     251 SAP_ERROR_XBC_POST //送信バッファ取得失敗
        ///     252 SAP_ERROR_OTHER //その他エラー
        /// </summary>
        public byte Status { get; set; }

        /// <summary>
        ///     TAI時刻
        /// </summary>
        public YGSAPTAITime time { get; set; }

        /// <summary>
        ///     誤り検出符号
        /// </summary>
        public uint DataCRC { get; set; }

        /// <summary>
        /// The buffer must start at the status byte with the header already removed; fewer than 11
        /// bytes makes the indexer or Array.Copy throw.
        /// </summary>
        public void SetBytes(byte[] srcBytes)
        {
            int index = 0;

            Status = srcBytes[index]; //ステータス
            index += 1;

            byte[] byteBuffer = new byte[4];
            Array.Copy(srcBytes, index, byteBuffer, 0, 4);
            time.Second = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
            index += 4;

            byte[] byteBuffer2 = new byte[2];
            Array.Copy(srcBytes, index, byteBuffer2, 0, 2);
            time.Fraction = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer2, 0));
            index += 2;

            byte[] byteBuffer3 = new byte[4];
            Array.Copy(srcBytes, index, byteBuffer3, 0, 4);
            // The CRC is read from offset 7 and stored as read, and nothing checks it here.
            DataCRC = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer3, 0));
        }
    }
}
