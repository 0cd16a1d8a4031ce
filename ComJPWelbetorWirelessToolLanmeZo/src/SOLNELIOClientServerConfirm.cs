/*
 * Parses reply bodies (the bytes after the common header) into confirm objects. SetBytes walks the
 * buffer with a read offset in a fixed order, turning each multi-byte field into a number with
 * BitConverter and then ByteSwap.swap. SOLNELIOClientServerConfirm reads read and execute replies,
 * which carry response data. SOLNELIOClientServerConfirmWrite reads write replies, whose request
 * echo appears only on success. Any exception is written to Trace and swallowed, so fields parsed
 * before the failure hold new values and the rest keep their old ones.
 */
using System;
using System.Diagnostics;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    [Serializable()]
    public class SOLNELIOClientServerConfirm
    {
        public SOLNELIOClientServerConfirm()
        {
            Header = new SOLNELIOCommonHeader();
            GSResponseData = new SOLNELIOResponseDataReadExecute();
        }

        public SOLNELIOCommonHeader Header { get; set; }   // メッセージ共通部

        public byte Status { get; set; }   // ステータス
        public uint TxSeconds { get; set; }	// Transmitted time ( seconds )
        public uint TxUseconds { get; set; }// Transmitted time ( nanoseconds )

        public SOLNELIOResponseDataReadExecute GSResponseData { get; set; }  // メッセージ個別部

        public uint DataCRC { get; set; }             // メッセージ個別部チェックサム

        /// <summary>
        /// Always returns 0; the reply size is not computed here.
        /// </summary>
        public int GetDataDize()
        {
            return 0;
        }

        /// <summary>
        /// Layout: Status (1), TxSeconds (4), TxUseconds (4), RequestType (1), ObjectID (2),
        /// ServiceFeedbackCode (1), ResponseLength (2), ResponseData, then the CRC (4). With
        /// ResponseLength 5 the CRC starts at offset 15 + 5 = 20, and the buffer needs 24 bytes.
        /// </summary>
        public void SetBytes(byte[] srcBytes)
        {
            try
            {
                this.Status = srcBytes[0];
                int rpoint = 1;
                byte[] b = new byte[4];
                Array.Copy(srcBytes, rpoint, b, 0, 4);
                this.TxSeconds = ByteSwap.swap(BitConverter.ToUInt32(b, 0));
                rpoint += 4;

                b = new byte[4];
                Array.Copy(srcBytes, rpoint, b, 0, 4);
                this.TxUseconds = ByteSwap.swap(BitConverter.ToUInt32(b, 0));
                rpoint += 4;

                this.GSResponseData.RequestType = srcBytes[rpoint];
                rpoint += 1;

                b = new byte[2];
                Array.Copy(srcBytes, rpoint, b, 0, 2);
                this.GSResponseData.ObjectID = ByteSwap.swap(BitConverter.ToUInt16(b, 0));
                rpoint += 2;

                this.GSResponseData.ServiceFeedbackCode = srcBytes[rpoint];
                rpoint += 1;

                b = new byte[2];
                Array.Copy(srcBytes, rpoint, b, 0, 2);
                this.GSResponseData.ResponseLength = ByteSwap.swap(BitConverter.ToUInt16(b, 0));
                rpoint += 2;

                // ResponseData is reallocated on every call to the length read from the buffer. If
                // that length runs past the end of the buffer, the loop throws
                // IndexOutOfRangeException, which the catch below takes.
                this.GSResponseData.ResponseData = new byte[this.GSResponseData.ResponseLength];
                for (int i = 0; i < this.GSResponseData.ResponseLength; i++)
                {
                    this.GSResponseData.ResponseData[i] = srcBytes[rpoint++];
                }
                // The received CRC is stored only; it is not compared with a computed value here.
                b = new byte[4];
                Array.Copy(srcBytes, rpoint, b, 0, 4);
                this.DataCRC = ByteSwap.swap(BitConverter.ToUInt32(b, 0));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message.ToString());
            }
        }
    } // end of SOLNELIOClientServerConfirm

    [Serializable()]
    public class SOLNELIOClientServerConfirmWrite
    {
        public SOLNELIOClientServerConfirmWrite()
        {
            Header = new SOLNELIOCommonHeader();
            GSResponseData = new SOLNELIOResponseDataWrite();
        }

        public SOLNELIOCommonHeader Header { get; set; }   // メッセージ共通部

        public byte Status { get; set; }   // ステータス
        public uint TxSeconds { get; set; }	// Transmitted time ( seconds )
        public uint TxUseconds { get; set; }// Transmitted time ( nanoseconds )

        public SOLNELIOResponseDataWrite GSResponseData { get; set; }  // メッセージ個別部

        public uint DataCRC { get; set; }             // メッセージ個別部チェックサム

        public int GetDataDize()
        {
            return 0;
        }

        /// <summary>
        /// Status, TxSeconds and TxUseconds are always read. RequestType, ObjectID and
        /// ServiceFeedbackCode are read only when Status equals SOLNELIO_STATUS_SUCCESS. So the CRC
        /// starts at offset 13 on success and at offset 9 otherwise; a failure reply fits in 13
        /// bytes.
        /// </summary>
        public void SetBytes(byte[] srcBytes)
        {
            try
            {
                this.Status = srcBytes[0];
                int rpoint = 1;
                byte[] b = new byte[4];
                Array.Copy(srcBytes, rpoint, b, 0, 4);
                this.TxSeconds = ByteSwap.swap(BitConverter.ToUInt32(b, 0));
                rpoint += 4;

                b = new byte[4];
                Array.Copy(srcBytes, rpoint, b, 0, 4);
                this.TxUseconds = ByteSwap.swap(BitConverter.ToUInt32(b, 0));
                rpoint += 4;

                if (Status == SOLNELIOCommon.SOLNELIO_STATUS_SUCCESS)
                {
                    this.GSResponseData.RequestType = srcBytes[rpoint];
                    rpoint += 1;

                    b = new byte[2];
                    Array.Copy(srcBytes, rpoint, b, 0, 2);
                    this.GSResponseData.ObjectID = ByteSwap.swap(BitConverter.ToUInt16(b, 0));
                    rpoint += 2;

                    this.GSResponseData.ServiceFeedbackCode = srcBytes[rpoint];
                    rpoint += 1;
                }

                // rpoint here depends on the branch above, so the CRC is read from the right place
                // in both layouts.
                b = new byte[4];
                Array.Copy(srcBytes, rpoint, b, 0, 4);
                this.DataCRC = ByteSwap.swap(BitConverter.ToUInt32(b, 0));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message.ToString());
            }
        }
    } // end of SOLNELIOClientServerConfirmWrite
}
