/*
 * Holds a fixed 16-byte array allocated by the constructor; GetSize always reports 16.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    [Serializable()]
    public class in6_Addr
    {
        public in6_Addr()
        {
            Bytes = new byte[16];
        }

        public byte[] Bytes { get; set; }

        public int GetSize()
        {
            return 16;
        }

    }
}
