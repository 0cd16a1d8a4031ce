/*
 * Holds the request part of an execute. The constructor allocates RequestData and sets RequestLen
 * from the same size. GetSize adds 7 fixed bytes (RequestType 1, ObjectID, MethodID and RequestLen
 * 2 each) to RequestData's length.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    [Serializable()]
    public class SOLNELIOExecuteRequest
    {
        public SOLNELIOExecuteRequest(int dataSize)
        {
            RequestLen = (ushort)dataSize;
            RequestData = new byte[dataSize];
        }

        public byte RequestType { get; set; }
        public ushort ObjectID { get; set; }
        public ushort MethodID { get; set; }
        public ushort RequestLen { get; set; }
        public byte[] RequestData { get; set; }

        public int GetSize()
        {
            return (7 + RequestData.Length);
        }

    } // end of class SOLNELIOExecuteRequest
}
