/*
 * Holds a one-byte size and a text buffer that is always 16 bytes, whatever size the constructor
 * is given. GetSize is fixed at 17, and Clear zeroes the size and every buffer byte.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    [Serializable()]
    public class SOLNELIOVisibleString
    {
        public SOLNELIOVisibleString(int byteSize)
        {
            Size = (byte)byteSize;
            Text = new byte[16];
        }

        public byte Size { get; set; }
        public byte[] Text { get; set; }

        public int GetSize()
        {
            return (1 + 1 * 16);
        }

        public void Clear()
        {
            Size = 0;
            for (int i = 0; i < Text.Length; i++) Text[i] = 0;
        }

    } // end of class SOLNELIOVisibleString
}
