/*
 * Serializes a session request: a payload of session period, network ID and a trailing CRC slot,
 * prefixed by the common header whose DataSize is set to that payload length. Multi-byte values
 * pass through ByteSwap.swap before BitConverter turns them into bytes.
 */
using System;
using System.Text;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    //----------------------------------------------------
    // セッションリクエストクラス
    //----------------------------------------------------

    /// <summary>
    ///     Session request
    /// </summary>
    [Serializable()]
    public class SOLNELIOSessionRequest
    {
        //----------------------------------------------------
        //コンストラクタ
        public SOLNELIOSessionRequest()
        {
            Header = new SOLNELIOCommonHeader();
        }

        //----------------------------------------------------
        //フィールド

        public SOLNELIOCommonHeader Header { get; set; }

        /// <summary>
        ///     生存期間
        /// </summary>
        public int SessionPeriod { get; set; }

        public ushort NetworkID { get; set; }

        /// <summary>
        ///     CRC
        /// </summary>
        public uint DataCRC { get; set; }
        //----------------------------------------------------

        public byte[] GetBytes()
        {
            DataCRC = 0;
            Header.HeaderCRC = 0;

            // The int period is cast to uint before swapping, so in the default unchecked context
            // a negative period keeps its bit pattern.
            byte[] temp1 = BitConverter.GetBytes(ByteSwap.swap((uint)SessionPeriod));
            byte[] temp2 = BitConverter.GetBytes(ByteSwap.swap(NetworkID));
            // DataCRC was just set to zero, so this only reserves four zero bytes at the end of
            // the payload.
            byte[] temp3 = BitConverter.GetBytes(DataCRC);

            uint llen = (uint)(temp1.Length + temp2.Length + temp3.Length);
            byte[] payloadBytes = new byte[llen];

            int index = 0;
            Array.Copy(temp1, 0, payloadBytes, index, temp1.Length);
            index += temp1.Length;
            Array.Copy(temp2, 0, payloadBytes, index, temp2.Length);
            index += temp2.Length;

            // index stops after the period and network ID, so the CRC covers those bytes but not
            // the reserved slot.
            var dataCrcValue = SOLNELIOCommon.getCRC32(payloadBytes, index);
            SOLNELIOCommon.setCRC(payloadBytes, dataCrcValue);

            // llen counts period, network ID and CRC slot, the same layout GetDataDize gives as 4
            // + 2 + 4.
            Header.DataSize = llen;
            byte[] header = Header.GetBytes(false);

            byte[] dataBytes = new byte[header.Length + payloadBytes.Length];

            Array.Copy(header, 0, dataBytes, 0, header.Length);
            Array.Copy(payloadBytes, 0, dataBytes, header.Length, payloadBytes.Length);

            return dataBytes;
        }

        public int GetDataDize()
        {
            return (4 + 2 + 4);
        }
    }
}
