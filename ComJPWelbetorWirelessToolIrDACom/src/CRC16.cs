/*
 * Computes the 16-bit frame check sequence that IRComm appends and IrDACommManager verifies. Each
 * byte is folded into a register that starts at 0xFFFF, four bits at a time, through a 16-entry
 * table.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.IrDAComLib
{
    internal static class CRC16
    {
        private static UInt16[] CRC16_LOOKUP = new UInt16[16] {
			0x0000,    0xCC01,    0xD801,    0x1400,    0xF001,    0x3C00,    0x2800,    0xE401,
		    0xA001,    0x6C00,    0x7800,    0xB401,    0x5000,    0x9C01,    0x8801,    0x4400
		};

        //1cell function for CRC computation
        private static UInt16 CRC16Update4bits(UInt16 ushort_crc, byte uchar_val)
        {
		    var index = (uchar_val ^ ushort_crc) & 0x0F;
		    return (UInt16)((ushort_crc >> 4) ^ CRC16_LOOKUP[index]);
	    }

        public static UInt16 CRC16Compute(byte[] buf)
        {
		    UInt16 crc = 0xffff;

		    foreach(var val in buf) {
			    // The low nibble goes first, then the high one; reversing the order gives a
			    // different checksum.
			    crc = CRC16Update4bits(crc, (byte)(val & 0x0f));
			    crc = CRC16Update4bits(crc, (byte)(val >> 4));
		    }

		    return crc;
	    }
    }
}
