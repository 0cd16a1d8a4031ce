/*
 * Decodes a schedule report acknowledgement into channel entries and a three-level tree of device
 * schedules, their superframes and each superframe's links. SetBytes reads the counts carried in
 * the payload and allocates every array from them as it goes, so array sizes come from the data
 * and not from any constructor argument. A single running offset moves through the buffer in wire
 * order, and multi-byte numbers are decoded with BitConverter and passed through ByteSwap.swap.
 * The GetDataDize helpers on the channel, link and superframe classes add up the same field widths
 * the parser consumes.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    /// <summary>
    ///     Schedule information report Ack
    /// </summary>
    [Serializable()]
    public class SOLNELIOScheduleReportConfirm
    {
        public SOLNELIOScheduleReportConfirm()
        {
            Header = new SOLNELIOCommonHeader();
        }

        /// <summary>
        /// Preallocates both arrays with null elements but does not set numberOfChannels or
        /// numberOfDevices; SetBytes later replaces both arrays with ones sized from the payload.
        /// </summary>
        public SOLNELIOScheduleReportConfirm(byte _numberOfChannels, byte _numberOfDevices)
        {
            Header = new SOLNELIOCommonHeader();
            cannelList = new SOLNELIOScheduleReportChannel[_numberOfChannels];
            deviceSchedule = new SOLNELIOScheduleReportDeviceSchedule[_numberOfDevices];
        }

        /// <summary>
        ///     Common header
        /// </summary>
        public SOLNELIOCommonHeader Header { get; set; }

        /// <summary>
        ///     要求結果
        ///     0 SAP_SUCCESS
        ///     255 SAP_OUT_OF_MEMORY
        ///     256 SAP_ERROR_OTHER
        /// </summary>
        public byte Status { get; set; }

        /// <summary>
        ///     チャネル情報数
        /// </summary>
        public byte numberOfChannels { get; set; }

        /// <summary>
        ///     スケジュール数　
        /// </summary>
        public byte numberOfDevices { get; set; }

        public SOLNELIOScheduleReportChannel[] cannelList { get; set; }

        public SOLNELIOScheduleReportDeviceSchedule[] deviceSchedule { get; set; }

        /// <summary>
        ///     誤り検出符号
        /// </summary>
        public uint DataCRC { get; set; }

        /// <summary>
        /// Takes the payload alone, beginning with the status byte. The layout starts with status,
        /// channel count and device count, one byte each, followed by 2 bytes per channel. Each
        /// device then has a 16-byte address, a 2-byte superframe count and its superframes, each
        /// 10 bytes plus 25 per link. A 4-byte CRC ends the payload. One channel and one device
        /// holding one superframe with two links gives 3 + 2 + 18 + 10 + 50 + 4 = 87 bytes. A
        /// buffer that is too short throws from the indexer or Array.Copy midway, and earlier
        /// fields stay set. The CRC is stored as read.
        /// </summary>
        public void SetBytes(byte[] srcBytes)
        {
            int index = 0;

            Status = srcBytes[index]; //ステータス
            index += 1;

            numberOfChannels = srcBytes[index]; //件数
            index += 1;

            numberOfDevices = srcBytes[index]; //件数 
            index += 1;

            // The counts are single bytes, so there are at most 255 channels and 255 devices; a
            // zero count yields an empty array, not null.
            cannelList = new SOLNELIOScheduleReportChannel[numberOfChannels];
            for (int i = 0; i < numberOfChannels; i++)
            {
                cannelList[i] = new SOLNELIOScheduleReportChannel();

                cannelList[i].ChannelNumber = srcBytes[index];
                index += 1;

                cannelList[i].ChannelStatus = srcBytes[index];
                index += 1;
            }

            deviceSchedule = new SOLNELIOScheduleReportDeviceSchedule[numberOfDevices];
            for (int i = 0; i < numberOfDevices; i++)
            {
                deviceSchedule[i] = new SOLNELIOScheduleReportDeviceSchedule();
                // The 16 address bytes go straight into the Bytes buffer of the in6_Addr that the
                // schedule's default constructor created.
                Array.Copy(srcBytes, index, deviceSchedule[i].NetworkAddress.Bytes, 0, 16);
                index += 16;
                byte[] byteBuffer = new byte[2];
                Array.Copy(srcBytes, index, byteBuffer, 0, 2);
                deviceSchedule[i].NumberOfSuperframe = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
                index += 2;

                // The superframe count is a 2-byte field, so this array can hold up to 65535
                // entries; it is allocated here because the default constructor leaves
                // SuperframeList null.
                deviceSchedule[i].SuperframeList = new SOLNELIOScheduleReportSuperframe[deviceSchedule[i].NumberOfSuperframe];
                for (int j = 0; j < deviceSchedule[i].NumberOfSuperframe; j++)
                {
                    deviceSchedule[i].SuperframeList[j] = new SOLNELIOScheduleReportSuperframe();
                    
                    byteBuffer = new byte[2];
                    Array.Copy(srcBytes, index, byteBuffer, 0, 2);
                    deviceSchedule[i].SuperframeList[j].SuperframeID = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
                    index += 2;

                    byteBuffer = new byte[2];
                    Array.Copy(srcBytes, index, byteBuffer, 0, 2);
                    deviceSchedule[i].SuperframeList[j].NumberOfTimeSlot = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
                    index += 2;

                    byteBuffer = new byte[4];
                    Array.Copy(srcBytes, index, byteBuffer, 0, 4);
                    // The 4-byte value is cast to int, so in the default unchecked context wire
                    // values above int.MaxValue come out negative in StartTime.
                    deviceSchedule[i].SuperframeList[j].StartTime = (int)ByteSwap.swap(BitConverter.ToUInt32(byteBuffer, 0));
                    index += 4;

                    byteBuffer = new byte[2];
                    Array.Copy(srcBytes, index, byteBuffer, 0, 2);
                    deviceSchedule[i].SuperframeList[j].NumberOfLinks = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
                    index += 2;

                    // LinkList is allocated from the NumberOfLinks just read, because the default
                    // superframe constructor leaves it null.
                    deviceSchedule[i].SuperframeList[j].LinkList = new SOLNELIOScheduleReportLink[deviceSchedule[i].SuperframeList[j].NumberOfLinks];
                    for (int k = 0; k < deviceSchedule[i].SuperframeList[j].NumberOfLinks; k++)
                    {
                        deviceSchedule[i].SuperframeList[j].LinkList[k] = new SOLNELIOScheduleReportLink();

                        // Each link record is 25 bytes: 16 address bytes, three 2-byte fields
                        // (slot index, period, length) and three single bytes (channel, direction,
                        // type).
                        Array.Copy(srcBytes, index, deviceSchedule[i].SuperframeList[j].LinkList[k].NetworkAddress.Bytes, 0, 16);
                        index += 16;

                        byteBuffer = new byte[2];
                        Array.Copy(srcBytes, index, byteBuffer, 0, 2);
                        deviceSchedule[i].SuperframeList[j].LinkList[k].SlotIndex = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
                        index += 2;

                        byteBuffer = new byte[2];
                        Array.Copy(srcBytes, index, byteBuffer, 0, 2);
                        deviceSchedule[i].SuperframeList[j].LinkList[k].LinkPeriod = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
                        index += 2;

                        byteBuffer = new byte[2];
                        Array.Copy(srcBytes, index, byteBuffer, 0, 2);
                        deviceSchedule[i].SuperframeList[j].LinkList[k].SlotLength = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
                        index += 2;

                        deviceSchedule[i].SuperframeList[j].LinkList[k].ChannelNumber = srcBytes[index];
                        index += 1;

                        deviceSchedule[i].SuperframeList[j].LinkList[k].Direction = srcBytes[index];
                        index += 1;

                        deviceSchedule[i].SuperframeList[j].LinkList[k].LinkType = srcBytes[index];
                        index += 1;
                    }
                }
            }

            // index now points just past the last link of the last device, so the CRC is the last
            // four bytes consumed.
            byte[] byteBuffer2 = new byte[4];
            Array.Copy(srcBytes, index, byteBuffer2, 0, 4);
            DataCRC = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer2, 0));
        }
    }

    /// <summary>
    ///     チャネル情報
    /// </summary>
    [Serializable()]
    public class SOLNELIOScheduleReportChannel
    {
        public SOLNELIOScheduleReportChannel()
        {
            ChannelNumber = 0;
            ChannelStatus = 0;
        }

        /// <summary>
        ///     チャネル番号　
        /// </summary>
        public byte ChannelNumber { get; set; }

        /// <summary>
        ///     チャネル状情報
        ///     FALSE //未割当
        ///     TRUE  //割当済み
        /// </summary>
        public byte ChannelStatus { get; set; }

        /// <summary>
        /// A channel entry is two single bytes, number then status, as SetBytes reads them.
        /// </summary>
        public int GetDataDize()
        {
            return 1 + 1;
        }
    }

    /// <summary>
    ///     リンク定義クラス
    /// </summary>
    [Serializable()]
    public class SOLNELIOScheduleReportLink
    {
        public SOLNELIOScheduleReportLink()
        {
            NetworkAddress = new in6_Addr();
        }

        /// <summary>
        ///     宛先のネットワークアドレス
        ///     リンクが接続する隣接機器のネットワークアドレスを指定する。
        /// </summary>
        public in6_Addr NetworkAddress { get; set; }

        /// <summary>
        ///     本リンクに対応するタイムスロットのインデックス
        ///     スーパーフレーム内でのリンクの位置を指定する。
        /// </summary>
        public ushort SlotIndex { get; set; }

        /// <summary>
        ///     リンク周期（スロット単位）
        ///     リンクの動作周期をスーパーフレーム周期に対するスロット数として指定する。
        /// </summary>
        public ushort LinkPeriod { get; set; }

        /// <summary>
        ///     リンク長さ（100us単位）
        ///     リンク長さを pic32 の TMR1値（10用秒毎に+1される)の100μｓ単位の値であらわす。
        /// </summary>
        public ushort SlotLength { get; set; }

        /// <summary>
        ///     使用無線チャネル
        ///     インデックスは 0 から始まる
        /// </summary>
        public byte ChannelNumber { get; set; }

        /// <summary>
        ///     リンクの方向情報
        /// </summary>
        public byte Direction { get; set; }

        /// <summary>
        ///     リンクの種別
        ///     DLME_NORMAL			A（ノーマル）
        ///     DLME_JOIN_FLOOD		B（フラッディング）
        ///     DLME_JOIN_SHARE		C（共有）H実際の設定は、安全な通信のために、専用（J）にする
        /// </summary>
        public byte LinkType { get; set; }


        /// <summary>
        /// Adds the address size to 9 bytes of fixed fields; with a 16-byte address this is 25.
        /// </summary>
        public int GetDataDize()
        {
            return (NetworkAddress.GetSize() + 2 + 2 + 2 + 1 + 1 + 1);
        }
    }

    /// <summary>
    ///     スーパーフレーム情報のクラス
    /// </summary>
    [Serializable()]
    public class SOLNELIOScheduleReportSuperframe
    {
        public SOLNELIOScheduleReportSuperframe()
        {
        }

        /// <summary>
        /// Allocates LinkList with null slots; SetBytes does not use this constructor and allocates
        /// and fills its own list.
        /// </summary>
        public SOLNELIOScheduleReportSuperframe(ushort numberOfLinks)
        {
            NumberOfLinks = numberOfLinks;
            LinkList = new SOLNELIOScheduleReportLink[numberOfLinks];
        }

        /// <summary>
        ///     スーパーフレーム_ID
        ///     スーパーフレームのID（バックオフセットの次の配列のインデックスに対応）を指定する
        /// </summary>
        public ushort SuperframeID { get; set; }

        /// <summary>
        ///     スーパーフレーム内のタイムスロット数
        ///     スーパーフレームの周期をタイムスロットの周期に対する数で指定する。
        /// </summary>
        public ushort NumberOfTimeSlot { get; set; }

        /// <summary>
        ///     スーパーフレームの開始機器
        ///     スーパーフレームの開始時間をTAI時間で指定する。
        /// </summary>
        public int StartTime { get; set; }

        /// <summary>
        ///     スーパーフレーム内のリンク条件
        ///     リンク条件の個数
        /// </summary>
        public ushort NumberOfLinks { get; set; }

        /// <summary>
        ///     スーパーフレーム内のリンク情報のリスト
        /// </summary>
        public SOLNELIOScheduleReportLink[] LinkList { get; set; }

        /// <summary>
        /// Sizes a superframe as 10 fixed bytes plus one link's size for each link, using a
        /// throwaway link to get that size. With 25-byte links and NumberOfLinks 3 this gives 10 +
        /// 75 = 85. The result depends only on NumberOfLinks, not on LinkList's actual length.
        /// </summary>
        public int GetDataDize()
        {
            return (2 + 2 + 4 + 2) + new SOLNELIOScheduleReportLink().GetDataDize() * NumberOfLinks;
        }
    }

    /// <summary>
    ///     機器ごとのリンク条件のクラス
    /// </summary>
    [Serializable()]
    public class SOLNELIOScheduleReportDeviceSchedule
    {
        public SOLNELIOScheduleReportDeviceSchedule()
        {
            NetworkAddress = new in6_Addr();
        }

        /// <summary>
        /// Sets the count and allocates SuperframeList with null entries; SetBytes instead uses the
        /// default constructor and fills the list itself.
        /// </summary>
        public SOLNELIOScheduleReportDeviceSchedule(ushort numberOfSuperframe)
        {
            NumberOfSuperframe = numberOfSuperframe;
            NetworkAddress = new in6_Addr();
            SuperframeList = new SOLNELIOScheduleReportSuperframe[numberOfSuperframe];
        }

        /// <summary>
        ///     対象機器ネットワークアドレス
        /// </summary>
        public in6_Addr NetworkAddress { get; set; }

        /// <summary>
        ///     スーパーフレーム数
        ///     機器内スーパーフレームの数または配列数
        /// </summary>
        public ushort NumberOfSuperframe { get; set; }

        /// <summary>
        ///     スーパーフレームリスト
        /// </summary>
        public SOLNELIOScheduleReportSuperframe[] SuperframeList { get; set; }
    }
}
