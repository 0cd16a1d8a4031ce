/*
 * Wraps IRComm with a port name and timeouts, and runs one request-reply exchange per call: send,
 * wait for the frame, check it, and return the device's feedback code and data. CheckResponse
 * strips the flags, verifies the checksum and hands the header and APDU to GetValidData.
 * GetValidData decodes the object header to find the request ID, the feedback code and the user
 * data. A failure to receive or check a reply is reported as userException (0xFF), while a checked
 * frame reports the device's own code. Open must succeed before requests are sent.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;

namespace Com.JP.Welbetor.Wireless.Tool.IrDAComLib
{
    public class IrDACommManager : IDisposable
    {
        /// <summary>
        /// Write timeout in milliseconds, given to the port on Open.
        /// </summary>
        private const int _writeTimeout = 200;
        /// <summary>
        /// Layout of the first APDU byte: bit 7 is the primitive, bits 5-6 the object-ID addressing
        /// mode, and bits 0-4 the service type.
        /// </summary>
        private const byte ASLPrimitiveMask = 0x80;
        private const byte ASLPrimitiveOffset = 7;
        private const byte ASLObjectIDAddrModeMask = 0x60;
        private const byte ASLObjectIDAddrModeOffset = 5;
        private const byte ASLServiceTypeMask = 0x1F;
        private const byte ASLServiceTypeOffset = 0;

        private bool disposed = false;
        private readonly IRComm _irComm = null;
        private readonly string _comPortName = String.Empty;
        private int _receiveTimeout = 0;
        private int _retryTime = 0;

        #region Constractor & Destractor & Dispose


        /// <summary>
        /// The receive timeout serves as both the port's read timeout and the polling limit for
        /// each reply. Nothing is opened here.
        /// </summary>
        public IrDACommManager(string COMPortName, int RetryTime, int ReceiveTimeout)
        {
            _comPortName = COMPortName;
            _receiveTimeout = ReceiveTimeout;
            _retryTime = RetryTime;
            _irComm = new IRComm();
        }

        #region IDisposable member
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Closes the port before disposing it; errors from Close are only traced.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                this.Close();
                _irComm.Dispose();
            }
            disposed = true;
        }
        #endregion
        #endregion

        #region Property

        /// <summary>
        /// Applies to the next reply wait. The port's own read timeout changes only on the next
        /// Open.
        /// </summary>
        public int TimeoutInterval
        {
            set { this._receiveTimeout = value; }
        }

        public int RetryTimes
        {
            set { this._retryTime = value; }
        }

        public bool IsOpen {
            get
            {
                if (_irComm != null)
                    return _irComm.IsOpen;
                else return false;
            }
        }

        public string COMPortName {
            get { return _comPortName; }
        }
        #endregion

        /// <summary>
        /// Reopens from scratch if the port is already open, which also applies a changed timeout.
        /// Returns false instead of throwing when the port cannot be opened.
        /// </summary>
        public bool Open()
        {
            try
            {
                if (this._irComm.IsOpen)
                {
                    this._irComm.Close();
                }
                _irComm.Open(this._comPortName, this._receiveTimeout, _writeTimeout);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
                return false;
            }
        }
        public bool Close()
        {
            try
            {
                _irComm.Close();
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
                return false;
            }
        }


        /// <summary>
        /// On a checked reply, returns the device's feedback code and replaces readData with a copy
        /// of its user data, which may be empty. On a timeout or a bad frame, returns 0xFF and
        /// leaves readData as it was.
        /// </summary>
        public byte ReadRequest(byte dstPort, byte dstObjID, byte attrID, byte index1, byte index2, ref byte[] readData)
        {
            byte reqID = _irComm.SendCSReadRequest(dstPort, dstObjID, attrID);
            var responseData = _irComm.RecvAPDU(this._receiveTimeout);
            byte response = 0;
            byte[] payload = new byte[0];
            if (!this.CheckResponse(responseData, reqID, ref response, ref payload))
            {
                response = (byte)EnumServiceFeedBackCode.userException;
            }
            else
            {
                readData = new byte[payload.Length];
                Array.Copy(payload, 0, readData, 0, payload.Length);
            }
            return response;
        }

        /// <summary>
        /// Same exchange as ReadRequest but with an execute frame, where attrID is sent as the
        /// method ID.
        /// </summary>
        public byte ExecuteRequest(byte dstPort, byte dstObjID, byte attrID, byte[] writeData, ref byte[] readData)
        {
            byte reqID = _irComm.SendCSExecuteRequest(dstPort, dstObjID, attrID, writeData);
            var responseData = _irComm.RecvAPDU(this._receiveTimeout);
            byte response = 0;
            byte[] payload = new byte[0];
            if (!this.CheckResponse(responseData, reqID, ref response, ref payload))
            {
                response = (byte)EnumServiceFeedBackCode.userException;
            }
            else
            {
                readData = new byte[payload.Length];
                Array.Copy(payload, 0, readData, 0, payload.Length);
            }
            return response;
        }

        /// <summary>
        /// Same exchange as ReadRequest but with a write frame carrying writeData.
        /// </summary>
        public byte WriteRequest(byte dstPort, byte dstObjID, byte attrID, byte index1, byte index2, byte[] writeData, ref byte[] readData)
        {
            byte reqID = _irComm.SendCSWriteRequest(dstPort, dstObjID, attrID, writeData);
            var responseData = _irComm.RecvAPDU(this._receiveTimeout);
            byte response = 0;
            byte[] payload = new byte[0];
            if (!this.CheckResponse(responseData, reqID, ref response, ref payload))
            {
                response = (byte)EnumServiceFeedBackCode.userException;
            }
            else
            {
                readData = new byte[payload.Length];
                Array.Copy(payload, 0, readData, 0, payload.Length);
            }
            return response;
        }


        /// <summary>
        /// Expects the raw frame from RecvAPDU. Example: 3 flags, 3 header bytes, 6 APDU bytes, 2
        /// FCS bytes and 0xFF make 15 bytes. Dropping the end byte and flags leaves 11, so 9 bytes
        /// from index 3 are checksummed and compared with the FCS at indexes 12 (low) and 13
        /// (high).
        /// </summary>
        public bool CheckResponse(byte[] responseData, byte requestID, ref byte SFC, ref byte[] rData)
        {
            try
            {
                int pduLength = responseData.Length;
                if (pduLength < 1)
                {
                    return false;
                }
                if (responseData[pduLength - 1] == 0xFF)
                {
                    pduLength = pduLength - 1;
                }

                int headerCnt = 0;
                // Counts the leading 0xC0 start flags, each of which also shortens the data
                // length.
                for (int i = 0; i < pduLength; i++)
                {
                    if (responseData[i] == 0xC0)
                    {
                        pduLength = pduLength - 1;
                        headerCnt++;        //headerCnt is number of Start Flag (0xC0)

                    }
                    else
                    {
                        break;
                    }
                }
                var dataToCRC = new byte[pduLength - 2];                    //pduData - CRC(2 bytes)
                Array.Copy(responseData, headerCnt, dataToCRC, 0, pduLength - 2);

                var crc = CRC16.CRC16Compute(dataToCRC);
                var MSB = (byte)((crc & 0xff00) >> 8);
                var LSB = (byte)(crc & 0x00ff);

                // The FCS positions are counted from the end of the frame, assuming one trailing
                // end byte, with the low byte before the high byte as SendAPDU writes them.
                if (MSB != responseData[responseData.Length - 2] || LSB != responseData[responseData.Length - 3])
                {
                    Debug.WriteLine("CRC Error");
                    return false;
                }


                // A true result means only that the checksum matched. The request ID and feedback
                // code are judged in GetValidData, which may still give empty data.
                SFC = 0;
                rData = GetValidData(requestID, dataToCRC, ref SFC);
                return true;
            }
            catch (Exception ex)
            {
                // A frame too short to hold a header and FCS throws while the arrays are sized,
                // and is reported as false.
                Trace.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
                return false;
            }
        }

        /// <summary>
        /// srcData is the 3-byte application header followed by the APDU, so the object header byte
        /// is at index 3. The request ID sits at 1 + offset, the feedback code two bytes later, and
        /// the user-data length right after that. Example in 8-bit mode: ID at 6, code at 8, length
        /// at 9 (low seven bits), data from 10.
        /// </summary>
        private byte[] GetValidData(byte requestID, byte[] srcData, ref byte SFC)
        {
            var userData = new byte[0];
            var npsmType = EnumASLPrimitiveType.REQUEST_PRIMITIVE;
            var npsmService = EnumASLServiceType.ASL_READ_SERVICE;
            var objIDModeFlag = EnumASLObjectIDAddrMode.FOUR_BIT_OBJECTID_MODE;

            try
            {
                AnalyzeALHeader(srcData[3], out npsmType, out npsmService, out objIDModeFlag);

                var reqIdOffsetInPSDU = GetReqIDOffsetInPSDU(objIDModeFlag);
                var retRequestID = srcData[1 + reqIdOffsetInPSDU];
                SFC = srcData[1 + reqIdOffsetInPSDU + 2];

                // Data is taken only when the ID matches and the code is success or operation
                // accepted. Otherwise the code is still passed back, with empty data.
                if (retRequestID == requestID &&
                    (SFC == (byte)EnumServiceFeedBackCode.success || SFC == (byte)EnumServiceFeedBackCode.operaionAccepted))
                {

                    // With 8-bit addressing this is 9, the index of the length byte. The check
                    // below then needs more than 10 bytes: a length byte and at least one data
                    // byte.
                    var indexOpenDataLength = 1 + reqIdOffsetInPSDU + 3;

                    //userData will be exist only UDO length
                    //APDU is UDO length = 1
                    if (srcData.Length > indexOpenDataLength + 1)
                    {
                        var userDataLength = (srcData[1 + reqIdOffsetInPSDU + 3] & 0x7f);
                        userData = new byte[userDataLength];
                        Array.Copy(srcData,
                            1 + reqIdOffsetInPSDU + 4, userData, 0, userDataLength);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors, such as a length byte that points past the end, are traced and leave the
                // data empty. SFC keeps whatever was already read.
                Trace.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
            }
            //Decoding for User App
            return userData;
        }

        /// <summary>
        /// Splits the first APDU byte using the masks above. Example: 0xA3 gives the response
        /// primitive, 8-bit addressing and the read service.
        /// </summary>
        private void AnalyzeALHeader(byte flag, out EnumASLPrimitiveType primType, out EnumASLServiceType serviceType,
            out EnumASLObjectIDAddrMode objIDMode)
        {
            primType = (EnumASLPrimitiveType)((flag & ASLPrimitiveMask) >> ASLPrimitiveOffset);
            serviceType = (EnumASLServiceType)(flag & ASLServiceTypeMask);
            objIDMode = (EnumASLObjectIDAddrMode)((flag & ASLObjectIDAddrModeMask) >> ASLObjectIDAddrModeOffset);
        }

        /// <summary>
        /// The offset is the 3-byte application header plus the object-ID bytes (1, 2 or 4). Adding
        /// 1 for the object header byte gives the request ID's index in srcData. Inferred mode and
        /// unknown values fall back to 5.
        /// </summary>
        private int GetReqIDOffsetInPSDU(EnumASLObjectIDAddrMode objIDMode)
        {
            int offset = 0x05;
            switch (objIDMode)
            {
                case EnumASLObjectIDAddrMode.FOUR_BIT_OBJECTID_MODE:
                    offset = 0x04;
                    break;
                case EnumASLObjectIDAddrMode.EIGHT_BIT_OBJECTID_MODE:
                    offset = 0x05;
                    break;
                case EnumASLObjectIDAddrMode.SIXTEEN_BIT_OBJECTID_MODE:
                    offset = 0x07;
                    break;
                case EnumASLObjectIDAddrMode.INFERRED_OBJECTID_MODE://->Not implimented
                    break;
            }
            return offset;
        }
    }
}
