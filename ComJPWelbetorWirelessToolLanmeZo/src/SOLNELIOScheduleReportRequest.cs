/*
 * Builds an outgoing schedule report request. The payload holds a target selector, a
 * length-prefixed device tag and a network address, followed by a CRC computed over them, and the
 * common header is placed in front. The constructor does not create DeviceTag, so it must be
 * assigned before GetDataDize or GetBytes is called.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    //----------------------------------------------------
    // スケジュールレポートクラス
    //----------------------------------------------------

    /// <summary>
    ///     Schedule information report Request
    /// </summary>
    [Serializable()]
    public class SOLNELIOScheduleReportRequest
    {
        public SOLNELIOScheduleReportRequest()
        {
            Header = new SOLNELIOCommonHeader();
            NetworkAddress = new in6_Addr();
        }

        /// <summary>
        ///     Common header
        /// </summary>
        public SOLNELIOCommonHeader Header { get; set; }

        /// <summary>
        ///     ターゲット選択
        ///     0x80（ゲートウェイ宛）
        ///     0x00（装置宛、タグまたはアドレス選択）
        /// </summary>
        public byte TargetSelector { get; set; }

        /// <summary>
        ///     宛先装置タグ（タグアドレス選択のとき）
        /// </summary>
        public SOLNELIOVisibleString DeviceTag { get; set; }

        /// <summary>
        ///     宛先装置ネットワークアドレス（NWアドレス選択のとき）
        /// </summary>
        public in6_Addr NetworkAddress { get; set; }

        /// <summary>
        ///     誤り検出符号
        /// </summary>
        public uint DataCRC { get; set; }

        /// <summary>
        /// GetBytes spends exactly DeviceTag.GetSize() bytes on the tag, a size byte then
        /// GetSize()-1 text bytes; the final 4 is room for the CRC.
        /// </summary>
        public int GetDataDize()
        {
            return (1 + DeviceTag.GetSize() + NetworkAddress.GetSize() + 4);
        }

        public byte[] GetBytes()
        {
            DataCRC = 0;
            Header.HeaderCRC = 0;

            byte[] DataBuffer = new byte[GetDataDize()];

            int PayloadPoint = 0;
            DataBuffer[PayloadPoint] = TargetSelector;
            PayloadPoint++;

            DataBuffer[PayloadPoint] = DeviceTag.Size;
            PayloadPoint++;

            for (int i = 0; i < DeviceTag.GetSize() - 1; i++)
            {
                DataBuffer[PayloadPoint++] = DeviceTag.Text[i];
            }

            for (int i = 0; i < NetworkAddress.GetSize(); i++)
            {
                DataBuffer[PayloadPoint++] = NetworkAddress.Bytes[i];
            }

            // PayloadPoint stops before the final four bytes, so the CRC covers only the selector,
            // tag and address and never the zeroed CRC slot.
            var dataCrcValue = SOLNELIOCommon.getCRC32(DataBuffer, PayloadPoint);
            SOLNELIOCommon.setCRC(DataBuffer, dataCrcValue);

            // DataSize is the payload length including the CRC slot, and it is set before the
            // header is serialized so the header carries that size.
            Header.DataSize = (uint)GetDataDize();
            byte[] HeaderBytes = Header.GetBytes(false);

            byte[] PacketBytes = new byte[HeaderBytes.Length + DataBuffer.Length];
            Array.Copy(HeaderBytes, 0, PacketBytes, 0, HeaderBytes.Length);
            Array.Copy(DataBuffer, 0, PacketBytes, HeaderBytes.Length, DataBuffer.Length);

            return PacketBytes;
        }
    }
}
