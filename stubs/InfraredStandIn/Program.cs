/*
 * Infrared device stand-in. A field device behind an infrared adapter cannot be had here, so this
 * program plays one device of the device data file on a terminal device: one end of a
 * pseudo-terminal pair made by socat, whose other end the tool opens as COM<n> (see
 * start-infrared.sh). It answers the frames that IRComm sends as IrDACommManager checks them: the
 * wake-up burst is skipped, a frame is the 0xC0 flags, the application header, the APDU (object
 * header, source and destination object, request ID and the service body), the CRC16 low byte
 * first and 0xFF. The answer carries the response bit, the request ID, a feedback code and the
 * data. Reads give the device's attributes, an attribute it lacks answers a non-zero feedback
 * code; executes run its methods; the writes 1 and then 3 to object 1 attribute 3 are a restart,
 * printed as "restart: <tag>".
 * Usage: mono InfraredStandIn.exe <device data file> <device tag> <terminal device>
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIn
{
	public class InfraredStandIn
	{
		/// <summary>Feedback code for an attribute, method or value the device does not have.</summary>
		private const byte FeedbackNotAvailable = 0x0B;
		private const byte ServiceRead = 0x03;
		private const byte ServiceWrite = 0x04;
		private const byte ServiceExecute = 0x05;

		private static readonly ushort[] CrcTable = {
			0x0000, 0xCC01, 0xD801, 0x1400, 0xF001, 0x3C00, 0x2800, 0xE401,
			0xA001, 0x6C00, 0x7800, 0xB401, 0x5000, 0x9C01, 0x8801, 0x4400 };

		public static void Main(string[] args)
		{
			RestartLatch restart = new RestartLatch();
			// Unbuffered: a terminal cannot seek, and a buffered stream would send read bytes back.
			using (FileStream port = new FileStream(args[2], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
			{
				Console.WriteLine("infrared stand-in: " + args[1] + " on " + args[2]);
				byte[] frame;
				while ((frame = ReadFrame(port)) != null)
				{
					// The file is read for every frame, so a device changed or swapped in it answers
					// from then on.
					DeviceData data = DeviceData.Load(args[0]);
					Entry device = data.Find(args[1]);
					if (device == null || device.Kind != "device")
					{
						continue;
					}
					byte[] answer = Answer(data, device, restart, frame);
					if (answer != null)
					{
						port.Write(answer, 0, answer.Length);
						port.Flush();
					}
				}
			}
		}

		/// <summary>
		/// The header and APDU of the next frame whose checksum holds, without flags, CRC or end
		/// byte. Bytes outside a frame, such as the wake-up burst, are skipped. Null at the end of
		/// the stream.
		/// </summary>
		private static byte[] ReadFrame(Stream port)
		{
			List<byte> body = new List<byte>();
			bool inFrame = false;
			int b;
			while ((b = port.ReadByte()) >= 0)
			{
				if (!inFrame || body.Count == 0)
				{
					if (b == 0xC0)
					{
						inFrame = true;
						continue;
					}
					if (!inFrame)
					{
						continue;
					}
				}
				// 0xFF ends the frame only where the checksum before it holds; elsewhere it is data.
				if (b == 0xFF && body.Count >= 5)
				{
					ushort crc = Crc(body.GetRange(0, body.Count - 2));
					if (body[body.Count - 2] == (byte)crc && body[body.Count - 1] == (byte)(crc >> 8))
					{
						return body.GetRange(0, body.Count - 2).ToArray();
					}
				}
				body.Add((byte)b);
			}
			return null;
		}

		private static byte[] Answer(DeviceData data, Entry device, RestartLatch restart, byte[] frame)
		{
			byte port = frame[1];
			byte service = (byte)(frame[3] & 0x1F);
			byte objectID = frame[5];
			byte requestID = frame[6];
			int member;
			byte[] value = null;
			byte feedback = 0;

			if (service == ServiceRead)
			{
				// A six-bit attribute takes one byte; a larger one two, the first with its top bits set.
				member = (frame[7] & 0xC0) == 0xC0 ? ((frame[7] & 0x3F) << 8 | frame[8]) : frame[7];
				value = data.Read(device, port, objectID, member);
				feedback = value == null ? FeedbackNotAvailable : (byte)0;
			}
			else if (service == ServiceWrite || service == ServiceExecute)
			{
				member = frame[7];
				byte[] argument = new byte[frame[8]];
				Array.Copy(frame, 9, argument, 0, argument.Length);
				if (service == ServiceWrite)
				{
					feedback = restart.Write(device.Name, objectID, member, argument) ? (byte)0 : FeedbackNotAvailable;
				}
				else
				{
					value = data.Execute(device, port, objectID, member, argument);
					feedback = value == null ? FeedbackNotAvailable : (byte)0;
				}
			}
			else
			{
				return null;
			}

			List<byte> apdu = new List<byte>() { 0x49, port, 0x00,
				(byte)(0x80 | 0x20 | service), objectID, frame[4], requestID, (byte)member, feedback };
			if (value != null)
			{
				apdu.Add((byte)(value.Length & 0x7F));
				apdu.AddRange(value);
			}
			ushort fcs = Crc(apdu);
			List<byte> answer = new List<byte>() { 0xC0, 0xC0, 0xC0 };
			answer.AddRange(apdu);
			answer.Add((byte)fcs);
			answer.Add((byte)(fcs >> 8));
			answer.Add(0xFF);
			return answer.ToArray();
		}

		/// <summary>
		/// The frame check sequence: four bits at a time, low nibble first, from 0xFFFF.
		/// </summary>
		private static ushort Crc(IEnumerable<byte> bytes)
		{
			ushort crc = 0xFFFF;
			foreach (byte b in bytes)
			{
				crc = (ushort)((crc >> 4) ^ CrcTable[(b ^ crc) & 0x0F]);
				crc = (ushort)((crc >> 4) ^ CrcTable[((b >> 4) ^ crc) & 0x0F]);
			}
			return crc;
		}
	}
}
