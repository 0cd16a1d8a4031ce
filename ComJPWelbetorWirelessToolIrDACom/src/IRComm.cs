/*
 * Owns the serial port, turns read, write and execute requests into framed bytes, and polls the
 * port for the reply frame. A Send method packs an object header and a service body that both
 * carry the current request ID. SendAPDU wraps them with the application header, checksum, start
 * flags and end byte, and SerialWrite sends a wake-up burst first when the link has been idle.
 * Each send returns the request ID it used and then increments it, so the caller pairs that ID
 * with the next RecvAPDU. RecvAPDU returns the raw frame, flags included, for the caller to check.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace Com.JP.Welbetor.Wireless.Tool.IrDAComLib
{
    public class IRComm : IDisposable
    {
        /// <summary>
        /// Starts at 1 and goes up by one after every frame is written, wrapping from 255 to 0. It
        /// is embedded in each service body so that replies can be matched.
        /// </summary>
        private volatile byte _requestID;
        private const int BUFFER_SIZE = 1024;
        private SerialPort _serialPort = null;
        /// <summary>
        /// Holds one incoming frame. RecvClear empties it before each read, and ReadFrame returns a
        /// copy of its first _readBufferLength bytes.
        /// </summary>
        private readonly byte[] _readBuffer = new byte[BUFFER_SIZE];
        private int _readBufferLength = 0;
        private readonly object _lockObject = new object();
        /// <summary>
        /// Set by a 0xC0 seen before the body begins. The first non-flag byte after it clears this
        /// flag and sets _bodyStart, and from then on 0xC0 counts as data.
        /// </summary>
        private bool _frameStart = false; //Frame Start flag
        private bool _bodyStart = false;
        /// <summary>
        /// MinValue makes the first write after construction or Open look idle for more than 4000
        /// ms, so that write is always preceded by a wake-up burst.
        /// </summary>
        private DateTime _lastAccessTime = DateTime.MinValue;
        /// <summary>
        /// Used only to prefix trace messages in ReadFrame.
        /// </summary>
        private string _comPort = String.Empty;

        #region Constractor & Destractor & Dispose


        /// <summary>
        /// Creates an unopened port; Open later replaces it with a configured one.
        /// </summary>
        public IRComm()
        {
            _serialPort = new SerialPort();
            _requestID = 1;
        }

        #region IDisposable member
        private bool disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only the port is released, and repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                _serialPort.Dispose();
            }
            disposed = true;
        }
        #endregion
        #endregion

        /// <summary>
        /// The ID that the next request will carry.
        /// </summary>
        public byte RequestID {
            get { return _requestID; }
        }

        public bool IsOpen
        {
            get
            {
                return _serialPort.IsOpen;
            }
        }

        /// <summary>
        /// Opens at 9600 baud with 8 data bits, no parity and one stop bit; the timeouts are in
        /// milliseconds. The port it replaces is released first. Resetting the access time forces
        /// a wake-up before the first frame.
        /// </summary>
        public void Open(string portName, int readTimeout, int writeTimeout)
        {
            _serialPort.Dispose();
            _serialPort = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One)
            {
                ReadTimeout = readTimeout,
                WriteTimeout = writeTimeout,
            };
            this._serialPort.Open();
            _comPort = portName;
            _lastAccessTime = DateTime.MinValue;
        }


        public void Close()
        {
            _serialPort.Close();
        }

        /// <summary>
        /// Writes 1000 bytes of 0xFF, in ten blocks of 100, to wake the device. Write errors are
        /// only traced, so the caller cannot tell whether the burst went out.
        /// </summary>
        public void SendWakeup()
        {
            try
            {
                var wakeupWord = Enumerable.Repeat((byte)0xFF, 100).ToArray();
                for (int i = 0; i < 10; i++)
                {
                    _serialPort.Write(wakeupWord, 0, wakeupWord.Length);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
            }
        }

        #region IrDA TYPE CS Design

        /// <summary>
        /// Send CS Read Request Frame to USB
        /// </summary>
        /// <param name="dstPort"></param>
        /// <param name="attrID"></param>
        public byte SendCSReadRequest(byte dstPort, byte dstObjID, byte attrID)
        {
            var objByteArray = this.PackObj8bit(dstObjID, 9, (byte)EnumASLServiceType.ASL_READ_SERVICE);
            var serviceByteArray = this.PackServiceRead(attrID);
            var PADPU = new byte[objByteArray.Length + serviceByteArray.Length];
            Array.Copy(objByteArray, 0, PADPU, 0, objByteArray.Length);
            Array.Copy(serviceByteArray, 0,
                PADPU, objByteArray.Length, serviceByteArray.Length);
            // The ID is captured before SendAPDU increments the counter, so the returned ID is the
            // one packed into the frame. Example: with RequestID 1 the body carries 1, the method
            // returns 1, and the next request uses 2.
            var currentID = RequestID;
            this.SendAPDU(dstPort, PADPU);
            return currentID;
        }

        /// <summary>
        /// Send Request CS Write Frame to USB
        /// </summary>
        /// <param name="attrID"></param>
        /// <param name="writeData"></param>
        public byte SendCSWriteRequest(byte dstPort, byte dstObjID, byte attrID, byte[] writeData)
        {
            var objByteArray = this.PackObj8bit(dstObjID, 9, (byte)EnumASLServiceType.ASL_WRITE_SERVICE);
            // Same layout as a read, except that the body carries the attribute, the data length
            // and the data.
            var serviceByteArray = this.PackServiceWrite(attrID, writeData); //encode as Service
            var PADPU = new byte[objByteArray.Length + serviceByteArray.Length];
            Array.Copy(objByteArray, 0, PADPU, 0, objByteArray.Length);
            Array.Copy(serviceByteArray, 0,
                PADPU, objByteArray.Length,
                serviceByteArray.Length);
            var currentID = RequestID;
            this.SendAPDU(dstPort, PADPU);
            return currentID;
        }

        public byte SendCSExecuteRequest(byte dstPort, byte dstObjID, byte methodID, byte[] paramData)
        {
            var objByteArray = this.PackObj8bit(dstObjID, 9, (byte)EnumASLServiceType.ASL_EXECUTE_SERVICE);
            // The method ID takes the attribute's place in the body.
            var serviceByteArray = this.PackSericeExecute(methodID, paramData); //encode as Service
            var PADPU = new byte[objByteArray.Length + serviceByteArray.Length];
            Array.Copy(objByteArray, 0, PADPU, 0, objByteArray.Length);
            Array.Copy(serviceByteArray, 0,
                PADPU, objByteArray.Length,
                serviceByteArray.Length);
            var currentID = RequestID;
            this.SendAPDU(dstPort, PADPU);
            return currentID;
        }

        /// <summary>
        /// Receive and Decode APDU
        /// </summary>
        /// <returns> APDU or Empty byte array when time out</returns>
        public byte[] RecvAPDU(int timeout)
        {
            // ReadFrame blocks for up to timeout milliseconds while pumping Windows messages.
            var apdu = ReadFrame(timeout);
            if (apdu.Length != 0)
            {
                this._lastAccessTime = DateTime.Now;
            }
            return apdu;
        }
        #endregion

        #region IrDA frame & AL Header&USER data

        /// <summary>
        /// Spec:3.5.14
        /// </summary>
        /// <param name="dstPort">Device port number of destination</param>
        /// <param name="APDUbyteArray">Application</param>
        private void SendAPDU(byte dstPort, byte[] APDUbyteArray)
        {
            //2015/7/20 impliment only USB protocol only.Remove HDLC layer.

            //Header(3 Bytes) + APDU + FCS(2bytes)

            #region ASL Header Encording, Add Header(3 Bytes) 2015/7/20 This is Application Layer Header.This code doesn't depend to HDLC.Only assumed USB protocol.

            var header = new byte[3];
            // Application header: a fixed first byte, the destination port and a zero byte. It
            // lies inside the checksum.
            header[0] = 0x49;
            header[1] = dstPort;
            header[2] = 0; //for future extention?

            #endregion

            //Header + APDU + FCS

            #region Add APDY to ASL Header

            var crcTarget = new byte[header.Length + APDUbyteArray.Length];
            Array.Copy(header, crcTarget, header.Length);
            Array.Copy(APDUbyteArray, 0, crcTarget, header.Length, APDUbyteArray.Length);

            #endregion

            #region Add FCS to ASL Header + APDU

            // The checksum covers the header and APDU only, not the flags or the end byte. It is
            // sent low byte first, the order CheckResponse expects.
            var crc = CRC16.CRC16Compute(crcTarget);
            var fcs = new byte[2];
            fcs[0] = (byte)(crc & 0xFF);
            fcs[1] = (byte)(crc >> 8);

            #endregion

            #region Add Frame with End Byte 

            // The frame is 3 start flags, then the header and APDU, then 2 FCS bytes, then 0xFF.
            // Example: a read of attribute 5 on object 2 gives the 5-byte APDU 0x23, 9, 2, ID, 5,
            // an 8-byte checksum range and a 14-byte frame.
            var txframeByte = new byte[3 + crcTarget.Length + 2 + 1];
            txframeByte[0] = 0xC0; //Start Flag 1
            txframeByte[1] = 0xC0; //Start Flag 2
            txframeByte[2] = 0xC0; //Start Flag 3
            Array.Copy(crcTarget, 0, txframeByte, 3, crcTarget.Length);
            txframeByte[txframeByte.Length - 3] = fcs[0];
            txframeByte[txframeByte.Length - 2] = fcs[1];
            txframeByte[txframeByte.Length - 1] = 0xFF; //end Flag

            #endregion

            this.SerialWrite(txframeByte);
            // Incremented even when the write failed, because SerialWrite swallows write errors.
            _requestID++;
        }

        /// <summary>
        /// Two-byte attribute form: the top two bits of the first byte are set, then the ID
        /// follows. An ID of 0x40 gives 0xC0, 0x40.
        /// </summary>
        private byte[] PackAttr12bit(byte attrID)
        {
            var attr = new byte[2];
            attr[0] = (byte)(0xC0 | attrID >> 8);
            attr[1] = (byte)(attrID & 0xFF);
            return attr;
        }

        /// <summary>
        /// One-byte form that keeps only the low six bits, so the top two bits stay clear.
        /// </summary>
        private byte PackAttr6bit(byte attrID)
        {
            return (byte)(0x000000 | (attrID & 0x3F));
        }

        /// <summary>
        /// The 0x20 sets address-mode bits 5-6 to 01, which AnalyzeALHeader reads as 8-bit object
        /// IDs. The primitive bit stays clear for a request, and the service fills the low five
        /// bits. Example: a read gives 0x23, then the source ID, then the destination ID.
        /// </summary>
        private byte[] PackObj8bit(byte dstObjectID, byte srcObjectID, byte service)
        {
            var toReturn = new byte[3];
            toReturn[0] = (byte)(0x20 | service);
            toReturn[1] = srcObjectID;
            toReturn[2] = dstObjectID;

            return toReturn;
        }

        private byte[] PackServiceRead(byte attrId)
        {
            byte[] toReturn = new byte[0];
            // IDs above 0x3F do not fit in six bits, so the two-byte form is used. For example,
            // 0x05 gives ID, 0x05, while 0x40 gives ID, 0xC0, 0x40.
            if(attrId > 0x3F) //12 bit Attr
            {
                toReturn = new byte[1 + 2];
                toReturn[0] = this._requestID;
                var convertedAttr = PackAttr12bit(attrId);
                toReturn[1] = convertedAttr[0];
                toReturn[2] = convertedAttr[1];
            }
            else //6 bit Attr
            {
                toReturn = new byte[1 + 1];
                toReturn[0] = this._requestID;
                toReturn[1] = PackAttr6bit(attrId);
            }

            return toReturn;
        }

        /// <summary>
        /// Body: request ID, attribute ID, data length, then the data. Unlike in a read, the
        /// attribute ID is written as is, without the 6- or 12-bit packing.
        /// </summary>
        private byte[] PackServiceWrite(byte attrID, byte[] dataArray)
        {
            var toReturn = new byte[dataArray.Length + 3];
            toReturn[0] = this._requestID;
            toReturn[1] = attrID;
            toReturn[2] = (byte)dataArray.Length;
            Array.Copy(dataArray, 0, toReturn, 3, dataArray.Length);

            return toReturn;
        }

        /// <summary>
        /// Same layout as a write body, with the method ID in the attribute's place.
        /// </summary>
        private byte[] PackSericeExecute(byte methodID, byte[] paramData)
        {
            var toReturn = new byte[paramData.Length + 3];
            toReturn[0] = this._requestID;
            toReturn[1] = methodID;
            toReturn[2] = (byte)paramData.Length;
            Array.Copy(paramData, 0, toReturn, 3, paramData.Length);

            return toReturn;
        }
        #endregion

        #region Private Receive 

        /// <summary>
        /// Resets the buffer and the flag state so that nothing from an earlier frame carries into
        /// the next.
        /// </summary>
        private void RecvClear()
        {
            Array.Clear(_readBuffer, 0, BUFFER_SIZE);
            _readBufferLength = 0;
            _frameStart = false;
            _bodyStart = false;
        }
        #endregion

        #region Interface

        /// <summary>
        /// A gap of more than 4000 ms since the last write or received frame triggers a wake-up
        /// first. Exceptions are traced and swallowed, so a failed write looks like a sent one and
        /// the caller sees only an empty or late reply.
        /// </summary>
        private void SerialWrite(byte[] writeBuffer)
        {
            try
            {
                var currentTime = DateTime.Now;
                var duration = currentTime.Subtract(this._lastAccessTime);
                if (duration.TotalMilliseconds > 4000)
                    SendWakeup();
                _serialPort.Write(writeBuffer, 0, writeBuffer.Length);
                _lastAccessTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Polls the port byte by byte until a frame end arrives or timeOut milliseconds pass.
        /// Every byte, start flags included, is stored, so the result is the raw frame for
        /// CheckResponse to strip. On timeout it returns whatever was gathered, which is empty if
        /// nothing arrived. A closed port returns empty at once.
        /// </summary>
        private byte[] ReadFrame(int timeOut)
        {
            this.RecvClear();
            var startTime = DateTime.Now;
            var currentTime = 0;

            lock (_lockObject)
            {
                while (currentTime < timeOut)
                {
                    // Keeps the form responsive during the busy wait.
                    Application.DoEvents();
                    if (_serialPort == null || _serialPort.IsOpen == false)
                    {
                        return new byte[0];
                    }

                    // With nothing waiting, only the elapsed time is refreshed, so the loop spins
                    // until bytes arrive or time runs out.
                    if (_serialPort.BytesToRead <= 0)
                    {
                        currentTime = (int) DateTime.Now.Subtract(startTime).TotalMilliseconds;
                        continue;
                    }
                    try
                    {
                        _readBuffer[_readBufferLength++] = (byte) _serialPort.ReadByte();

                        if (_readBuffer[_readBufferLength - 1] == 0xC0)
                        {
                            // A 0xC0 before any body byte is a start flag. Once the body has
                            // begun, a 0xC0 is kept as ordinary data.
                            if (!_bodyStart)
                            {
                                _frameStart = true;
                                continue;
                            }
                        }
                        else if (_readBuffer[_readBufferLength - 1] == 0xFF)
                        {
                            // A 0xFF ends the frame only if no more bytes follow, checked again
                            // after a 15 ms pause. So a 0xFF inside the body with bytes behind it
                            // does not cut the frame short.
                            if (_serialPort.BytesToRead > 0)
                            {
                                continue;
                            }
                            Application.DoEvents();
                            Thread.Sleep(0xf); //Boost
                            if (_serialPort.BytesToRead > 0)
                            {
                                continue;
                            }
                            break;
                        }
                        else
                        {
                            if (_frameStart)
                            {
                                _frameStart = false;
                                _bodyStart = true;
                            }
                        }
                    }
                    catch (TimeoutException)
                    {
                        // A read timeout only refreshes the elapsed time and polling goes on. Any
                        // other error is traced with the port name and rethrown.
                        currentTime = (int)DateTime.Now.Subtract(startTime).TotalMilliseconds;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine( _comPort + ":" + ex.Message.ToString() + ex.StackTrace.ToString());
                        throw;
                    }
                }
            }

            var result = new byte[_readBufferLength];
            Array.Copy(_readBuffer, 0, result, 0, _readBufferLength);
            return result;
        }

        #endregion
    }
}
