/*
 * Holds the request part of a write. GetSize is 11 fixed bytes (RequestType 1 and five ushort
 * fields at 2 each) plus RequestData's length. The constructor sizes RequestData but leaves
 * RequestLen at 0 for the caller to set.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    [Serializable()]
    public class SOLNELIOWriteRequest
    {
        public SOLNELIOWriteRequest(int dataSize)
        {
            RequestData = new byte[dataSize];
        }

        public byte RequestType { get; set; }
        public ushort ObjectID { get; set; }
        public ushort AttributeID { get; set; }
        public ushort AttrIndex1 { get; set; }
        public ushort AttrIndex2 { get; set; }
        public ushort RequestLen { get; set; }
        public byte[] RequestData { get; set; }

        public int GetSize()
        {
            return (11 + RequestData.Length);
        }

    } // end of class SOLNELIOWriteRequest
}
