/*
 * Reverses the byte order of 16-, 32- and 64-bit unsigned values by masking each byte and shifting
 * it to the mirrored position. The message classes pair it with BitConverter, so on a
 * little-endian host multi-byte fields are written and read in big-endian network order.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    /// <summary>
    /// Byte order Swap Class
    /// </summary>
    public class ByteSwap
    {
        /// <summary>
        /// Byte order Swap of UInt16
        /// </summary>
        public static ushort swap(ushort input)
        {
            // The high byte moves down and the low byte moves up, so 0x1234 becomes 0x3412, and
            // applying swap twice gives back the input.
            return (ushort)((((UInt16)0xff00 & input) >> 8) | (((UInt16)0x00ff & input) << 8));
        }

        /// <summary>
        /// Byte order Swap of UInt32
        /// </summary>
        public static UInt32 swap(UInt32 input)
        {
            // Byte 3 trades places with byte 0 and byte 2 with byte 1, so 0x11223344 becomes
            // 0x44332211.
            return (UInt32)(
                ((((UInt32)0xff000000) & input) >> 24) |
                ((((UInt32)0x00ff0000) & input) >> 8) |
                ((((UInt32)0x0000ff00) & input) << 8) |
                ((((UInt32)0x000000ff) & input) << 24));

        }

        /// <summary>
        /// Byte order Swap of UInt64
        /// </summary>
        public static UInt64 swap(UInt64 input)
        {
            return (UInt64)(
                ((((UInt64)0xff00000000000000) & input) >> 56) |
                ((((UInt64)0x00ff000000000000) & input) >> 40) |
                ((((UInt64)0x0000ff0000000000) & input) >> 24) |
                ((((UInt64)0x000000ff00000000) & input) >> 8) |
                ((((UInt64)0x00000000ff000000) & input) << 8) |
                ((((UInt64)0x0000000000ff0000) & input) << 24) |
                ((((UInt64)0x000000000000ff00) & input) << 40) |
                ((((UInt64)0x00000000000000ff) & input) << 56)
                );
        }
    }
}
