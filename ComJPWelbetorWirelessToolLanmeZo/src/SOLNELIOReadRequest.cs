/*
 * Holds the request part of a read. GetSize returns 9, the bytes for RequestType (1) plus
 * ObjectID, AttributeID, AttrIndex1 and AttrIndex2 (2 each), matching the order the read request
 * writes them.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    [Serializable()]
    public class SOLNELIOReadRequest
    {
        public byte RequestType { get; set; }
        public ushort ObjectID { get; set; }
        public ushort AttributeID { get; set; }
        public ushort AttrIndex1 { get; set; }
        public ushort AttrIndex2 { get; set; }
        public int GetSize()
        {
            return (9);
        }

    } // end of class SOLNELIOReadRequest
}
