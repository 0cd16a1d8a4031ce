/*
 * Converts between byte arrays and the forms the tool shows or sends: lowercase hex text, and 16-
 * and 32-bit numbers stored most significant byte first. The number readers return 0 instead of
 * throwing when the array has too few bytes past the offset.
 */
using System;
using System.Linq;
using System.Text;

namespace Com.JP.Welbetor.Wireless.Tool.IrDAComLib
{
    /// <summary>
    /// value translator from byte to utilzatin typed value
    /// by reading each basic spec of byte array received from a IrDA comm.
    /// </summary>
    public static class ValueBuilder
    {

        /// <summary>
        /// Pads each byte to two lowercase digits, so {0x0A, 0xFF} gives "0aff".
        /// </summary>
        public static string ByteArrayToHexString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                if (b < 16)
                    sb.Append('0');
                sb.Append(Convert.ToString(b, 16));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads two characters per byte, case-insensitively. A trailing odd character is ignored,
        /// so "0aF" gives {0x0A}. A pair that is not hex throws FormatException.
        /// </summary>
        public static byte[] FromHexString(string str)
        {
            int numberChars = str.Length / 2;
            byte[] bytes = new byte[numberChars];
            int index = 0;
            for (int i = 0; i < numberChars; i++)
            {
                bytes[i] = Convert.ToByte(str.Substring(index, 2), 16);
                index = index + 2;
            }
            return bytes;
        }

        /// <summary>
        /// Needs offset + 2 &lt;= length; otherwise it returns 0, which cannot be told apart from a
        /// stored zero. Example: {0x12, 0x34} at offset 0 gives 0x1234.
        /// </summary>
        public static UInt16 BigEndianTransBytesToUshort(byte[] bytesMSB, int offset)
        {
            UInt16 uint16Value = 0;
            if ((offset + 1) <= (bytesMSB.Length - 1))
            {

                uint16Value = (UInt16)((bytesMSB[offset] << 8)
                                              | bytesMSB[offset + 1]);

            }
            else
            {
                uint16Value = 0;
            }
            return uint16Value;
        }

        /// <summary>
        /// Same bounds rule as the unsigned reader. The cast reinterprets the top bit as the sign,
        /// so {0xFF, 0xFE} gives -2.
        /// </summary>
        public static Int16 BigEndianTransBytesToShort(byte[] bytesMSB, int offset)
        {
            Int16 int16Value = 0;
            if ((offset + 1) <= (bytesMSB.Length - 1))
            {

                int16Value = (Int16)((bytesMSB[offset] << 8)
                                              | bytesMSB[offset + 1]);

            }
            else
            {
                int16Value = 0;
            }
            return int16Value;
        }

        /// <summary>
        /// Translate from big endian to little endian.
        /// </summary>
        /// <param name="bytesMSB">big endian byte array</param>
        /// <param name="offset">start index of byte array which stores value</param>
        /// <returns>UInt32 value converted from bytes</returns>
        public static uint BigEndianTransBytesToUint(byte[] bytesMSB, int offset)
        {
            uint uintValue = 0;
            // Needs four bytes from offset: {0x00, 0x01, 0x02, 0x03} at offset 0 gives 0x00010203,
            // and fewer bytes give 0.
            if ((offset + 3) <= (bytesMSB.Length - 1))
            {
                uintValue = ((uint)bytesMSB[offset] << 24)
                                 | ((uint)bytesMSB[offset + 1] << 16)
                                 | ((uint)bytesMSB[offset + 2] << 8)
                                 | (uint)bytesMSB[offset + 3];
            }
            else
            {
                uintValue = 0;
            }
            return uintValue;
        }

        /// <summary>
        /// Creates ushort's bytes with big endian.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] BigEndianTransUshortToBytes(UInt16 data)
        {
            var dataBytes = new byte[2];
            for (int iByte = 0; iByte < dataBytes.Length; ++iByte)
            {
                // Byte 0 gets the largest shift, so 0x1234 becomes {0x12, 0x34}.
                int shiftAmount = 8 * (dataBytes.Length - 1 - iByte);
                dataBytes[iByte] = (byte)((data >> shiftAmount) & 0xFF);
            }
            return dataBytes;
        }

        /// <summary>
        /// Creates UInt's bytes with big endian.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] BigEndianTransUintToBytes(UInt32 data)
        {
            var dataBytes = new byte[4];
            for (int iByte = 0; iByte < dataBytes.Length; ++iByte)
            {
                // The shifts are 24, 16, 8 and 0, so 0x01020304 becomes {0x01, 0x02, 0x03, 0x04}.
                int shiftAmount = 8 * (dataBytes.Length - 1 - iByte);
                dataBytes[iByte] = (byte)((data >> shiftAmount) & 0xFF);
            }
            return dataBytes;
        }
    }
}
