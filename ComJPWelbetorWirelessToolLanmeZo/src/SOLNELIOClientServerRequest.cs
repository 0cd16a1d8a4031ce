/*
 * Builds the byte messages for the three client requests (read, execute and write): a common
 * header, then a body that ends in a four-byte checksum. Each GetBytes sizes the body with its
 * class's GetDataDize and writes the fields in a fixed order through a moving offset. Every
 * multi-byte field passes through ByteSwap.swap before BitConverter.GetBytes. It then computes
 * SOLNELIOCommon.getCRC32 over everything before the trailer and stores it with setCRC. Last, it
 * sets Header.DataSize and puts the header bytes in front. All three bodies start with the same
 * six bytes (lease ID, Buffer, TransferMode) and differ only in the request part after them.
 */
using System;
using System.Text;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    [Serializable()]
    public class SOLNELIOClientServerRequest
    {
        /// <summary>
        /// The constructor creates every part, so GetBytes never meets a null part. The default
        /// transaction info has size 0 and no data array, and the copy loop then simply does not
        /// run.
        /// </summary>
        public SOLNELIOClientServerRequest()
        {
            Header = new SOLNELIOCommonHeader();
            GSRequestData = new SOLNELIOReadRequest();
            GSTransactionInfo = new SOLNELIOTransactionInfo();
        }

        public SOLNELIOCommonHeader Header { get; set; }   // メッセージ共通部

        public uint LeaseID { get; set; }
        public byte Buffer { get; set; }
        public byte TransferMode { get; set; }

        public SOLNELIOReadRequest GSRequestData { get; set; }  // メッセージ個別部
        public SOLNELIOTransactionInfo GSTransactionInfo { get; set; }  // メッセージ個別部

        public uint DataCRC { get; set; }             // メッセージ個別部チェックサム

        /// <summary>
        /// Read body layout: lease ID (4), Buffer (1), TransferMode (1), RequestType (1), then
        /// ObjectID, AttributeID, AttrIndex1 and AttrIndex2 (2 each), the transaction-info size
        /// (2), its data, and the CRC (4). With no transaction data this is 6 + 9 + 2 + 4 = 21
        /// bytes.
        /// </summary>
        public byte[] GetBytes()
        {
            // Both checksum fields are reset on every call, so the header field is 0 when
            // Header.GetBytes runs below.
            DataCRC = 0;
            Header.HeaderCRC = 0;

            byte[] writeData = new byte[GetDataDize()];
            int wpoint = 0;

            byte[] b = null;

            b = BitConverter.GetBytes(ByteSwap.swap(this.LeaseID));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            writeData[wpoint] = this.Buffer;
            wpoint += 1;

            writeData[wpoint] = this.TransferMode;
            wpoint += 1;

            writeData[wpoint] = this.GSRequestData.RequestType;
            wpoint += 1;

            b = BitConverter.GetBytes(ByteSwap.swap(this.GSRequestData.ObjectID));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            b = BitConverter.GetBytes(ByteSwap.swap(this.GSRequestData.AttributeID));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            b = BitConverter.GetBytes(ByteSwap.swap(this.GSRequestData.AttrIndex1));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            b = BitConverter.GetBytes(ByteSwap.swap(this.GSRequestData.AttrIndex2));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            b = BitConverter.GetBytes(ByteSwap.swap(this.GSTransactionInfo.TransactionInfoSize));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            // TransactionInfoData must hold at least TransactionInfoSize bytes, or this loop
            // throws IndexOutOfRangeException.
            for (int i = 0; i < this.GSTransactionInfo.TransactionInfoSize; i++)
            {
                writeData[wpoint++] = this.GSTransactionInfo.TransactionInfoData[i];
            }

            // The checksum covers only the wpoint bytes written so far. setCRC fills the last four
            // bytes of writeData, which is exactly where wpoint stops when GetDataDize matches the
            // fields written above.
            uint check = SOLNELIOCommon.getCRC32(writeData, wpoint);
            SOLNELIOCommon.setCRC(writeData, check);

            // DataSize must be set before Header.GetBytes, so that the header bytes carry the body
            // length, trailer included.
            this.Header.DataSize = (uint)GetDataDize();

            byte[] headerBuffer = Header.GetBytes(false);
            byte[] sendBuffer = new byte[headerBuffer.Length + writeData.Length];
            Array.Copy(headerBuffer, 0, sendBuffer, 0, headerBuffer.Length);
            Array.Copy(writeData, 0, sendBuffer, headerBuffer.Length, writeData.Length);

            return sendBuffer;
        }

        /// <summary>
        /// The 6 covers lease ID, Buffer and TransferMode, and the 4 is the CRC trailer. The
        /// request part and the transaction part add their own GetSize.
        /// </summary>
        public int GetDataDize()
        {
            return (6 + GSRequestData.GetSize() + GSTransactionInfo.GetSize() + 4);
        }
    } // end of class SOLNELIOClientServerRequest

    [Serializable()]
    public class SOLNELIOClientServerExecuteRequest
    {

        public SOLNELIOClientServerExecuteRequest(int dataSize)
        {
            Header = new SOLNELIOCommonHeader();
            GSRequestData = new SOLNELIOExecuteRequest(dataSize);
            GSTransactionInfo = new SOLNELIOTransactionInfo();
        }

        public SOLNELIOCommonHeader Header { get; set; }   // メッセージ共通部

        public uint LeaseID { get; set; }
        public byte Buffer { get; set; }
        public byte TransferMode { get; set; }

        public SOLNELIOExecuteRequest GSRequestData { get; set; }  // メッセージ個別部
        public SOLNELIOTransactionInfo GSTransactionInfo { get; set; }  // メッセージ個別部

        public uint DataCRC { get; set; }             // メッセージ個別部チェックサム


        /// <summary>
        /// Execute body layout: the shared six bytes, RequestType (1), ObjectID (2), MethodID (2),
        /// RequestLen (2), RequestData, then the CRC (4). GSTransactionInfo is created but not
        /// written. With 3 data bytes this is 6 + 7 + 3 + 4 = 20 bytes.
        /// </summary>
        public byte[] GetBytes()
        {
            DataCRC = 0;
            Header.HeaderCRC = 0;

            byte[] writeData = new byte[GetDataDize()];
            int wpoint = 0;

            byte[] b = null;

            b = BitConverter.GetBytes(ByteSwap.swap(this.LeaseID));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            writeData[wpoint] = this.Buffer;
            wpoint += 1;

            writeData[wpoint] = this.TransferMode;
            wpoint += 1;

            writeData[wpoint] = this.GSRequestData.RequestType;
            wpoint += 1;

            b = BitConverter.GetBytes(ByteSwap.swap(this.GSRequestData.ObjectID));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            b = BitConverter.GetBytes(ByteSwap.swap(GSRequestData.MethodID));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            b = BitConverter.GetBytes(ByteSwap.swap(this.GSRequestData.RequestLen));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            // The whole RequestData array is copied, so the array's length, not RequestLen,
            // decides how many data bytes follow.
            Array.Copy(GSRequestData.RequestData, 0, writeData, wpoint, GSRequestData.RequestData.Length);
            wpoint += GSRequestData.RequestData.Length;

            uint check = SOLNELIOCommon.getCRC32(writeData, wpoint);
            SOLNELIOCommon.setCRC(writeData, check);

            Header.DataSize = (uint)GetDataDize();

            byte[] headerBuffer = Header.GetBytes(false);
            byte[] sendBuffer = new byte[headerBuffer.Length + writeData.Length];
            Array.Copy(headerBuffer, 0, sendBuffer, 0, headerBuffer.Length);
            Array.Copy(writeData, 0, sendBuffer, headerBuffer.Length, writeData.Length);
            return sendBuffer;
        }

        public int GetDataDize()
        {
            return (6 + GSRequestData.GetSize() + 4);
        }
    } // end of class SOLNELIOClientServerExecuteRequest

    [Serializable()]
    public class SOLNELIOClientServerWriteRequest
    {
        public SOLNELIOClientServerWriteRequest(int dataSize)
        {
            Header = new SOLNELIOCommonHeader();
            GSRequestData = new SOLNELIOWriteRequest(dataSize);
            GSTransactionInfo = new SOLNELIOTransactionInfo();
        }

        public SOLNELIOCommonHeader Header { get; set; }   // メッセージ共通部

        public uint LeaseID { get; set; }
        public byte Buffer { get; set; }
        public byte TransferMode { get; set; }

        public SOLNELIOWriteRequest GSRequestData { get; set; }  // メッセージ個別部
        public SOLNELIOTransactionInfo GSTransactionInfo { get; set; }  // メッセージ個別部

        public uint DataCRC { get; set; }             // メッセージ個別部チェックサム

        /// <summary>
        /// Write body layout: the shared six bytes, RequestType, then ObjectID, AttributeID,
        /// AttrIndex1, AttrIndex2 and RequestLen at two bytes each, RequestData, and the CRC. With
        /// 3 data bytes this is 6 + 11 + 3 + 4 = 24 bytes. RequestLen is sent as the caller sets
        /// it, since the constructor leaves it at 0.
        /// </summary>
        public byte[] GetBytes()
        {
            DataCRC = 0;
            Header.HeaderCRC = 0;

            byte[] writeData = new byte[GetDataDize()];
            int wpoint = 0;

            byte[] b = null;

            b = BitConverter.GetBytes(ByteSwap.swap(this.LeaseID));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            writeData[wpoint] = this.Buffer;
            wpoint += 1;

            writeData[wpoint] = this.TransferMode;
            wpoint += 1;

            writeData[wpoint] = this.GSRequestData.RequestType;
            wpoint += 1;

            b = BitConverter.GetBytes(ByteSwap.swap(this.GSRequestData.ObjectID));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            b = BitConverter.GetBytes(ByteSwap.swap(this.GSRequestData.AttributeID));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            b = BitConverter.GetBytes(ByteSwap.swap(this.GSRequestData.AttrIndex1));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            b = BitConverter.GetBytes(ByteSwap.swap(this.GSRequestData.AttrIndex2));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            b = BitConverter.GetBytes(ByteSwap.swap(this.GSRequestData.RequestLen));
            Array.Copy(b, 0, writeData, wpoint, b.Length);
            wpoint += b.Length;

            Array.Copy(GSRequestData.RequestData, 0, writeData, wpoint, GSRequestData.RequestData.Length);
            wpoint += GSRequestData.RequestData.Length;

            uint check = SOLNELIOCommon.getCRC32(writeData, wpoint);
            SOLNELIOCommon.setCRC(writeData, check);

            this.Header.DataSize = (uint)GetDataDize();

            byte[] headerBuffer = Header.GetBytes(false);
            byte[] sendBuffer = new byte[headerBuffer.Length + writeData.Length];
            Array.Copy(headerBuffer, 0, sendBuffer, 0, headerBuffer.Length);
            Array.Copy(writeData, 0, sendBuffer, headerBuffer.Length, writeData.Length);

            return sendBuffer;
        }

        /// <summary>
        /// Same formula as the execute request; the write part's GetSize already counts its data
        /// bytes.
        /// </summary>
        public int GetDataDize()
        {
            return (6 + GSRequestData.GetSize() + 4);
        }
    } // end of class SOLNELIOClientServerWriteRequest
}
