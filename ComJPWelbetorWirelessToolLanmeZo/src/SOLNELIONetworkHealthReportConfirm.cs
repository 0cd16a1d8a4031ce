/*
 * Parses the payload of a network health report acknowledgement into a status, a device count, one
 * network-wide health record, a per-device health array and the trailing CRC. SetBytes walks the
 * buffer with a single running offset, so every field must be read in the exact wire order shown.
 * Each multi-byte field is copied out with Array.Copy, decoded with BitConverter and passed
 * through ByteSwap.swap. SOLNELIONetworkHealth and SOLNELIONetDeciceHealth are plain records
 * filled by that walk, and their GetSize methods add up the same field widths the parser reads.
 * The constructor must run first so that NetworkHealth and its two time objects exist before
 * SetBytes writes into them.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    //----------------------------------------------------
    // ネットワーク健全性クラス
    //----------------------------------------------------

    /// <summary>
    ///     Network health report Ack
    /// </summary>
    [Serializable()]
    public class SOLNELIONetworkHealthReportConfirm
    {
        //----------------------------------------------------
        //コンストラクタ
        public SOLNELIONetworkHealthReportConfirm()
        {
            Header = new SOLNELIOCommonHeader();
            NetworkHealth = new SOLNELIONetworkHealth();
        }

        //----------------------------------------------------
        //フィールド

        public SOLNELIOCommonHeader Header { get; set; }

        /// <summary>
        ///     要求結果
        ///     SAP_SUCCESS	0
        ///     SAP_OUT_OF_MEMORY	250
        ///     SAP_ERROR_OTHER	252
        /// </summary>
        public byte Status { get; set; }

        /// <summary>
        ///     健全性レポートを提供する装置のリスト
        /// </summary>
        public ushort NumberOfDevice { get; set; }

        /// <summary>
        /// SetBytes fills this in place rather than replacing it, so values from an earlier parse
        /// stay here if a later payload reports zero devices.
        /// </summary>
        public SOLNELIONetworkHealth NetworkHealth { get; set; }

        /// <summary>
        /// Stays null until SetBytes sees a nonzero device count, and is then reallocated with
        /// exactly NumberOfDevice entries.
        /// </summary>
        public SOLNELIONetDeciceHealth[] DeviceHealthList { get; set; }

        /// <summary>
        ///     CRC
        /// </summary>
        public uint DataCRC { get; set; }

        /// <summary>
        /// Expects the payload alone, starting at the status byte, with no common header in front;
        /// Header is not touched here. The layout is status 1 byte and device count 2 bytes. Only
        /// when the count is nonzero, a 34-byte network block and 43 bytes per device follow. A
        /// 4-byte CRC comes last. For two devices that is 3 + 34 + 86 + 4 = 127 bytes. A buffer
        /// shorter than this makes the indexer or Array.Copy throw partway through, and the fields
        /// read before that point stay set. The CRC is stored as read, and nothing checks it here.
        /// </summary>
        public void SetBytes(byte[] srcBytes)
        {
            int index = 0;
            byte[] byteBuffer;
            Status = srcBytes[index]; //ステータス
            index += 1;

            byteBuffer = new byte[2];
            Array.Copy(srcBytes, index, byteBuffer, 0, 2);
            NumberOfDevice = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
            index += 2;

            // With a zero count the network block is skipped as well, so the CRC is read straight
            // from offset 3.
            if (NumberOfDevice > 0)
            {
                DeviceHealthList = new SOLNELIONetDeciceHealth[NumberOfDevice];

                //NetworkID 4byte
                byteBuffer = new byte[4];
                Array.Copy(srcBytes, index, byteBuffer, 0, 4);
                NetworkHealth.NetworkID = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
                index += 4;

                //NetworkType 1byte
                NetworkHealth.NetworkType = srcBytes[index];
                index += 1;

                //DeviceCount 2byte
                byteBuffer = new byte[2];
                Array.Copy(srcBytes, index, byteBuffer, 0, 2);
                NetworkHealth.DeviceCount = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
                index += 2;

                //StartDate 6byte
                byteBuffer = new byte[4];
                // Each time stamp is 6 bytes: a 4-byte Second followed by a 2-byte Fraction, which
                // matches YGSAPTAITime.GetSize.
                Array.Copy(srcBytes, index, byteBuffer, 0, 4);
                NetworkHealth.StartDate.Second = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
                index += 4;
                byteBuffer = new byte[2];
                Array.Copy(srcBytes, index, byteBuffer, 0, 2);
                NetworkHealth.StartDate.Fraction = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
                index += 2;

                //CurrentDate 6byte
                byteBuffer = new byte[4];
                Array.Copy(srcBytes, index, byteBuffer, 0, 4);
                NetworkHealth.CurrentDate.Second = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
                index += 4;
                byteBuffer = new byte[2];
                Array.Copy(srcBytes, index, byteBuffer, 0, 2);
                NetworkHealth.CurrentDate.Fraction = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
                index += 2;

                //DpdusSent 4byte
                byteBuffer = new byte[4];
                Array.Copy(srcBytes, index, byteBuffer, 0, 4);
                NetworkHealth.DpdusSent = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
                index += 4;

                //DpdusLost 4byte
                byteBuffer = new byte[4];
                Array.Copy(srcBytes, index, byteBuffer, 0, 4);
                NetworkHealth.DpdusLost = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
                index += 4;

                //GpduLatency 1byte
                NetworkHealth.GpduLatency = srcBytes[index];
                index += 1;

                //GpduPathReliability 1byte
                NetworkHealth.GpduPathReliability = srcBytes[index];
                index += 1;

                //GpduDataReliability 1byte
                NetworkHealth.GpduDataReliability = srcBytes[index];
                index += 1;

                //JoinCount 4byte
                byteBuffer = new byte[4];
                Array.Copy(srcBytes, index, byteBuffer, 0, 4);
                NetworkHealth.JoinCount = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
                index += 4;

                for (int i = 0; i < NumberOfDevice; i++)
                { //健全性レポートを提供する装置のリスト
                    // Each entry gets a fresh record with its own in6_Addr, and 16 address bytes
                    // are copied directly into that address's Bytes array, so the array must hold
                    // at least 16 bytes.
                    DeviceHealthList[i] = new SOLNELIONetDeciceHealth();
                    //NetworkAddress 16byte
                    Array.Copy(srcBytes, index, DeviceHealthList[i].NetworkAddress.Bytes, 0, 16);
                    index += 16;

                    //StartDate 6byte
                    byteBuffer = new byte[4];
                    Array.Copy(srcBytes, index, byteBuffer, 0, 4);
                    DeviceHealthList[i].StartDate.Second = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
                    index += 4;
                    byteBuffer = new byte[2];
                    Array.Copy(srcBytes, index, byteBuffer, 0, 2);
                    DeviceHealthList[i].StartDate.Fraction = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
                    index += 2;

                    //CurrentDate 6byte
                    byteBuffer = new byte[4];
                    Array.Copy(srcBytes, index, byteBuffer, 0, 4);
                    DeviceHealthList[i].CurrentDate.Second = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
                    index += 4;
                    byteBuffer = new byte[2];
                    Array.Copy(srcBytes, index, byteBuffer, 0, 2);
                    DeviceHealthList[i].CurrentDate.Fraction = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
                    index += 2;

                    //DpdusSent 4byte
                    byteBuffer = new byte[4];
                    Array.Copy(srcBytes, index, byteBuffer, 0, 4);
                    DeviceHealthList[i].DpdusSent = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
                    index += 4;

                    //DpdusLost 4byte
                    byteBuffer = new byte[4];
                    Array.Copy(srcBytes, index, byteBuffer, 0, 4);
                    DeviceHealthList[i].DpdusLost = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
                    index += 4;

                    //GpduLatency 1byte
                    DeviceHealthList[i].GpduLatency = srcBytes[index];
                    index += 1;

                    //GpduPathReliability 1byte
                    DeviceHealthList[i].GpduPathReliability = srcBytes[index];
                    index += 1;

                    //GpduDataReliability 1byte
                    DeviceHealthList[i].GpduDataReliability = srcBytes[index];
                    index += 1;

                    //JoinCount 4byte
                    byteBuffer = new byte[4];
                    Array.Copy(srcBytes, index, byteBuffer, 0, 4);
                    DeviceHealthList[i].JoinCount = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
                    index += 4;
                }
            }
            // index is now just past the last device record, or 3 when there were no devices; the
            // CRC is the final four bytes consumed.
            byteBuffer = new byte[4];
            Array.Copy(srcBytes, index, byteBuffer, 0, 4);
            DataCRC = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
        }
    }

    /// <summary>
    ///     ネットワーク健全性クラス
    /// </summary>
    [Serializable()]
    public class SOLNELIONetworkHealth
    {
        /// <summary>
        /// Both time stamps are created here because SetBytes assigns their Second and Fraction
        /// members directly and would fail on null.
        /// </summary>
        public SOLNELIONetworkHealth()
        {
            StartDate = new YGSAPTAITime();
            CurrentDate = new YGSAPTAITime();
        }

        //ネットワークID
        public uint NetworkID { get; set; }

        //ネットワーク種別
        public byte NetworkType { get; set; }

        //ネットワーク内の機器数
        public ushort DeviceCount { get; set; }

        //開始時刻
        public YGSAPTAITime StartDate { get; set; }

        //最終時刻
        public YGSAPTAITime CurrentDate { get; set; }

        //ネットワーク内の送信DPDU数
        public uint DpdusSent { get; set; }

        //ネットワーク内の消失DPDU数
        public uint DpdusLost { get; set; }

        //ネットワーク遅延レポート(95%値)
        public byte GpduLatency { get; set; }

        //ネットワーク信頼性レポート（95%値）
        public byte GpduPathReliability { get; set; }

        //ネットワークデータ信頼性（95%値）
        public byte GpduDataReliability { get; set; }

        //ネットワークアクセス・LANAからの接続数
        public uint JoinCount { get; set; }

        /// <summary>
        /// Adds 4 for the ID, 1 for the type, 2 for the count, two 6-byte time stamps, 4 and 4 for
        /// sent and lost, three single bytes and 4 for joins: 34 bytes, the width SetBytes reads
        /// for the network block.
        /// </summary>
        public int GetSize()
        {
            return (4 + 1 + 2
                        + StartDate.GetSize() + CurrentDate.GetSize()
                        + 4 + 4 + 1 + 1 + 1 + 4);
        }
    }

    /// <summary>
    ///     装置健全性クラス
    /// </summary>
    [Serializable()]
    public class SOLNELIONetDeciceHealth
    {
        /// <summary>
        /// Creates the address and both time objects because SetBytes writes into them in place
        /// instead of assigning new ones.
        /// </summary>
        public SOLNELIONetDeciceHealth()
        {
            NetworkAddress = new in6_Addr();
            StartDate = new YGSAPTAITime();
            CurrentDate = new YGSAPTAITime();
        }

        //装置NWアドレス
        public in6_Addr NetworkAddress { get; set; }

        //開始時刻
        public YGSAPTAITime StartDate { get; set; }

        //最終時刻
        public YGSAPTAITime CurrentDate { get; set; }

        //装置内DPDU送信数
        public uint DpdusSent { get; set; }

        //装置内DPDU消失数
        public uint DpdusLost { get; set; }

        //ネットワーク遅延レポート(95%値)
        public byte GpduLatency { get; set; }

        //装置内信頼性
        public byte GpduPathReliability { get; set; }

        //装置内データ信頼性
        public byte GpduDataReliability { get; set; }

        //装置内アクセス要求数
        public uint JoinCount { get; set; }

        /// <summary>
        /// Uses the same sum as the network record, but the address size replaces ID, type and
        /// count; with a 16-byte address this is 43, the per-device stride SetBytes uses.
        /// </summary>
        public int GetSize()
        {
            return (NetworkAddress.GetSize()
                        + StartDate.GetSize() + CurrentDate.GetSize()
                        + 4 + 4 + 1 + 1 + 1 + 4);
        }
    }
}
