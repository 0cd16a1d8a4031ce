/*
 * Decodes a system diagnostics acknowledgement that lists gateway and BBR diagnostic records.
 * SetBytes reads a status and two 2-byte counts, then that many fixed-size gateway records, then
 * that many fixed-size BBR records, and finally the CRC. One running offset advances through the
 * buffer in wire order. Arrays are allocated from the counts in the payload, so a zero count gives
 * an empty array. Multi-byte numbers are decoded with BitConverter and passed through
 * ByteSwap.swap.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    //----------------------------------------------------
    // システム状態コンファームクラス
    //----------------------------------------------------

    /// <summary>
    ///     System diagnostics Ack
    /// </summary>
    [Serializable()]
    public class SOLNELIOSystemDiagnosticsConfirm
    {
        public SOLNELIOSystemDiagnosticsConfirm()
        {
            Header = new SOLNELIOCommonHeader();
        }

        //----------------------------------------------------
        //フィールド

        public SOLNELIOCommonHeader Header { get; set; }

        /// <summary>
        ///     要求結果
        /// </summary>
        public byte Status { get; set; }

        /// <summary>
        ///     報告するゲートウェイ機器数
        /// </summary>
        public ushort NumberOfGateway { get; set; }

        /// <summary>
        ///     報告するBBR機器数
        /// </summary>
        public ushort NumberOfBBRs { get; set; }

        public SOLNELIOGatewayDiagnostics[] GatwayDiagnostics { get; set; }

        public YGSAPBBRDiagnostics[] BBRDiagnostics { get; set; }

        /// <summary>
        ///     誤り検出符号
        /// </summary>
        public uint DataCRC { get; set; }

        /// <summary>
        /// Expects the payload only, starting at the status byte. The layout is 5 bytes of status
        /// and counts, 19 bytes per gateway, 50 per BBR and 4 bytes of CRC. One gateway and two
        /// BBRs make 5 + 19 + 100 + 4 = 128 bytes. A short buffer throws midway with earlier fields
        /// already set, and the CRC is stored without a check here.
        /// </summary>
        public void SetBytes(byte[] srcBytes)
        {
            int index = 0;

            Status = srcBytes[index]; //ステータス
            index += 1;

            byte[] byteBuffer = new byte[2];
            Array.Copy(srcBytes, index, byteBuffer, 0, 2);
            NumberOfGateway = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer, 0));
            index += 2;

            byte[] byteBuffer2 = new byte[2];
            Array.Copy(srcBytes, index, byteBuffer2, 0, 2);
            NumberOfBBRs = ByteSwap.swap(BitConverter.ToUInt16(byteBuffer2, 0));
            index += 2;

            GatwayDiagnostics = new SOLNELIOGatewayDiagnostics[NumberOfGateway];
            for (int i = 0; i < NumberOfGateway; i++)
            {
                GatwayDiagnostics[i] = new SOLNELIOGatewayDiagnostics();
                byte[] byteBuffer3 = new byte[8];
                Array.Copy(srcBytes, index, byteBuffer3, 0, 8);
                // The 8-byte gateway ID is decoded as a ulong.
                GatwayDiagnostics[i].GWID = ByteSwap.swap(BitConverter.ToUInt64(byteBuffer3, 0));
                index += 8;

                GatwayDiagnostics[i].Status = srcBytes[index];
                index += 1;

                GatwayDiagnostics[i].OperationMode = srcBytes[index];
                index += 1;

                GatwayDiagnostics[i].MaintenanceMode = srcBytes[index];
                index += 1;

                byte[] byteBuffer4 = new byte[4];
                Array.Copy(srcBytes, index, byteBuffer4, 0, 4);
                GatwayDiagnostics[i].SystemDiagnosticsDetail0 = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer4, 0));
                index += 4;

                // byteBuffer4 is reused for the second detail word, and Array.Copy overwrites all
                // four bytes first, so nothing carries over from the first word.
                Array.Copy(srcBytes, index, byteBuffer4, 0, 4);
                GatwayDiagnostics[i].SystemDiagnosticsDetail1 = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer4, 0));
                index += 4;
            }

            BBRDiagnostics = new YGSAPBBRDiagnostics[NumberOfBBRs];
            for (int i = 0; i < NumberOfBBRs; i++)
            {
                BBRDiagnostics[i] = new YGSAPBBRDiagnostics();

                // NetworkAddress here is the raw 16-byte array created by the YGSAPBBRDiagnostics
                // constructor, not an in6_Addr.
                Array.Copy(srcBytes, index, BBRDiagnostics[i].NetworkAddress, 0, 16);
                index += 16;

                int strSize = 0;
                strSize = srcBytes[index];
                index += 1;

                // The tag is a fixed-width field: one size byte, then always 16 text bytes
                // whatever the size byte says, so the offset advances by 17 in total.
                BBRDiagnostics[i].DeviceTag = new SOLNELIOVisibleString(16) {Size = (byte)strSize};
                Array.Copy(srcBytes, index, BBRDiagnostics[i].DeviceTag.Text, 0, 16);
                index += 16;

                byte[] byteBuffer5 = new byte[8];
                Array.Copy(srcBytes, index, byteBuffer5, 0, 8);
                BBRDiagnostics[i].EUI64 = ByteSwap.swap(BitConverter.ToUInt64(byteBuffer5, 0));
                index += 8;

                // The post-increment reads the join status and advances the offset in one step.
                BBRDiagnostics[i].JoinStatus = srcBytes[index++];

                byte[] byteBuffer6 = new byte[4];
                Array.Copy(srcBytes, index, byteBuffer6, 0, 4);
                BBRDiagnostics[i].DeviceDiagnosticsDetail0 = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer6, 0));
                index += 4;

                Array.Copy(srcBytes, index, byteBuffer6, 0, 4);
                BBRDiagnostics[i].DeviceDiagnosticsDetail1 = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer6, 0));
                index += 4;
            }

            // The CRC follows the last BBR record, or the last gateway record when there are no
            // BBRs.
            byte[] byteBuffer7 = new byte[4];
            Array.Copy(srcBytes, index, byteBuffer7, 0, 4);
            DataCRC = ByteSwap.swap(BitConverter.ToUInt32(byteBuffer7, 0));
        }
    }

    /// <summary>
    ///     BBRシステム状態情報のクラス
    /// </summary>
    public class YGSAPBBRDiagnostics
    {
        /// <summary>
        /// Allocates the 16-byte address buffer that SetBytes copies into; DeviceTag stays null
        /// until SetBytes assigns it.
        /// </summary>
        public YGSAPBBRDiagnostics()
        {
            NetworkAddress = new byte[16];
        }

        /// <summary>
        ///     NWアドレス
        /// </summary>
        public byte[] NetworkAddress { get; set; }

        /// <summary>
        ///     デバイスタグ
        /// </summary>
        public SOLNELIOVisibleString DeviceTag { get; set; }

        /// <summary>
        ///     EUI64
        /// </summary>
        public ulong EUI64 { get; set; }

        /// <summary>
        ///     参加ステータス
        /// </summary>
        public byte JoinStatus { get; set; }
        
        /// <summary>
        ///     システム状態の詳細０
        /// </summary>
        public uint DeviceDiagnosticsDetail0 { get; set; }
        
        /// <summary>
        ///     システム状態の詳細１
        /// </summary>
        public uint DeviceDiagnosticsDetail1 { get; set; }

        public int GetSize()
        {
            return (16
                        + DeviceTag.GetSize()
                        + 8
                        + 1
                        + 8);
        }
    }

    /// <summary>
    ///     ゲートウェイ状態情報のクラス
    /// </summary>
    public class SOLNELIOGatewayDiagnostics
    {
        public SOLNELIOGatewayDiagnostics()
        {
        }

        /// <summary>
        ///     ゲートウェイのEUI64
        /// </summary>
        public ulong GWID { get; set; }

        /// <summary>
        ///     ゲートウェイのステータス
        /// </summary>
        public byte Status { get; set; }
        
        /// <summary>
        ///     操作モード
        /// </summary>
        public byte OperationMode { get; set; }
        
        /// <summary>
        ///     保守モード
        /// </summary>
        public byte MaintenanceMode { get; set; }
        
        /// <summary>
        ///     システム状態の詳細０
        /// </summary>
        public uint SystemDiagnosticsDetail0 { get; set; }
        
        /// <summary>
        ///     システム状態の詳細１
        /// </summary>
        public uint SystemDiagnosticsDetail1 { get; set; }

        /// <summary>
        /// 8 + 1 + 1 + 1 + 4 + 4 = 19, the per-gateway stride SetBytes reads.
        /// </summary>
        public int GetSize()
        {
            return (8
                        + 1
                        + 1
                        + 1
                        + 4
                        + 4);
        }
    }
}
