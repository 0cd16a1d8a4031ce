/*
 * Serializes a time service request: a command byte and a TAI time, a CRC over them, and the
 * common header in front with DataSize set to the payload length.
 */
using System;
namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    //----------------------------------------------------
    // 時刻サービスリクエストクラス
    //----------------------------------------------------

    /// <summary>
    ///     Time Service Request
    /// </summary>
    [Serializable()]
    public class SOLNELIOTimeServiceRequest
    {
        //----------------------------------------------------
        //コンストラクタ
        /// <summary>
        ///     クラスコンストラクタ
        /// </summary>
        public SOLNELIOTimeServiceRequest()
        {
            Header = new SOLNELIOCommonHeader();
            TAItime = new YGSAPTAITime();
        }

        //----------------------------------------------------
        //フィールド

        /// <summary>
        ///     共通ヘッダ領域
        /// </summary>
        public SOLNELIOCommonHeader Header { get; set; }

        /// <summary>
        ///     Command
        ///     時刻レポート要求の場合は、時刻同期時に0、
        ///     それ以外は１を指定する。
        /// </summary>
        public byte Command { get; set; }

        /// <summary>
        ///     TAI時刻
        /// </summary>
        public YGSAPTAITime TAItime { get; set; }

        /// <summary>
        ///     CRC
        /// </summary>
        public uint DataCRC { get; set; }
        //----------------------------------------------------


        public int GetDataDize()
        {
            // 1 command byte + 6 time bytes + 4 CRC bytes = 11.
            return (1 + TAItime.GetSize() + 4);
        }

        public byte[] GetBytes()
        {
            DataCRC = 0;
            Header.HeaderCRC = 0;

            byte[] DataBuffer = new byte[GetDataDize()];

            int PayloadPoint = 0;
            DataBuffer[PayloadPoint] = Command;
            PayloadPoint++;

            // Any command other than 1 zeroes the stored time, which changes TAItime on the object
            // itself and not only the bytes sent. With Command 0 the payload carries Second 0 and
            // Fraction 0.
            if (Command != 1)
            {
                TAItime.Second = 0;
                TAItime.Fraction = 0;
            }

            byte[] temp1 = BitConverter.GetBytes(ByteSwap.swap(TAItime.Second));
            Array.Copy(temp1, 0, DataBuffer, PayloadPoint, temp1.Length);
            PayloadPoint += temp1.Length;

            byte[] temp2 = BitConverter.GetBytes(ByteSwap.swap(TAItime.Fraction));
            Array.Copy(temp2, 0, DataBuffer, PayloadPoint, temp2.Length);
            PayloadPoint += temp2.Length;

            // PayloadPoint is 7 here, so the CRC covers the command and the time and leaves out
            // the last four bytes.
            var dataCrcValue = SOLNELIOCommon.getCRC32(DataBuffer, PayloadPoint);
            SOLNELIOCommon.setCRC(DataBuffer, dataCrcValue);

            Header.DataSize = (uint)GetDataDize();
            byte[] HeaderBytes = Header.GetBytes(false);

            byte[] PacketBytes = new byte[HeaderBytes.Length + DataBuffer.Length];
            Array.Copy(HeaderBytes, 0, PacketBytes, 0, HeaderBytes.Length);
            Array.Copy(DataBuffer, 0, PacketBytes, HeaderBytes.Length, DataBuffer.Length);

            return PacketBytes;
        }
    }
}
