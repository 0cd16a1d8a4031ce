/*
 * Decodes a session acknowledgement payload: a status byte, a 4-byte session period and a 4-byte
 * CRC, 9 bytes in all as GetDataDize reports. SetBytes expects the payload without the common
 * header.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    //----------------------------------------------------
    // セッションコンファームクラス
    //----------------------------------------------------

    /// <summary>
    ///     Session Ack
    /// </summary>
    [Serializable()]
    public class SOLNELIOSessionConfirm
    {
        //----------------------------------------------------
        //コンストラクタ
        public SOLNELIOSessionConfirm()
        {
            Header = new SOLNELIOCommonHeader();
        }

        //----------------------------------------------------
        //フィールド

        public SOLNELIOCommonHeader Header { get; set; }

        /// <summary>
        ///     要求結果
        ///     SAP_SUCCESS	0		正常
        ///     ERROR_SAP_SESSION_TIMEOUT	135	Sessionパラメータ不正
        ///     ERROR_SAP_EXIST_SESSION	141	Session状態不正
        ///     SAP_OUT_OF_MEMORY	250	異常
        ///     SAP_ERROR_OTHER			252	異常
        /// </summary>
        public byte Status { get; set; }

        /// <summary>
        ///     生存期間
        /// </summary>
        public int SessionPeriod { get; set; }

        /// <summary>
        ///     CRC
        /// </summary>
        public uint DataCRC { get; set; }

        public int GetDataDize()
        {
            return (1 + 4 + 4);
        }

        public void SetBytes(byte[] srcBytes)
        {
            int index = 0;

            Status = srcBytes[0]; //ステータス
            index += 1;

            byte[] byteBuffer = new byte[4];
            Array.Copy(srcBytes, index, byteBuffer, 0, 4);
            // The period arrives as 4 unsigned bytes and is cast to int, so in the default
            // unchecked context values above int.MaxValue become negative.
            SessionPeriod = (int)ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
            index += 4;

            byte[] byteBuffer2 = new byte[4];
            Array.Copy(srcBytes, index, byteBuffer2, 0, 4);
            // Read from offset 5; a buffer shorter than 9 bytes makes Array.Copy throw. The CRC is
            // stored as read, and nothing checks it here.
            DataCRC = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer2, 0));
        }
    }
}
