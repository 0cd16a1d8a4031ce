/*
 * Part of the gateway and infrared stand-ins: reads the device data file they answer from. One entry a
 * line, a word for its kind and then key=value fields; '#' starts a comment:
 *   gateway  sessions=1 leases=64                   (limits of the gateway; both optional)
 *   backbone name=BBR-A address=<32 hex> subnet=12
 *   device   tag=FT-101 address=<32 hex> role=1 join=20 parent=BBR-A ident=<16 hex>
 *            radio=R1.01 sensor=S2.00 battery=300 (model= manufacturer= serial= optional)
 * role is the device type word (1 I/O, 2 router, 3 I/O and router); join 20 means joined;
 * parent is the clock-source parent, a backbone's name or another device's tag. A device answers
 * the attributes that its line holds and no others, so a field left out is an attribute whose
 * read fails. The EUI64 of a device is the last eight bytes of its address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace StandIn
{
	public class Entry
	{
		public string Kind;
		public Dictionary<string, string> Fields = new Dictionary<string, string>();

		public string Get(string key)
		{
			string value;
			return Fields.TryGetValue(key, out value) ? value : null;
		}

		public string Name { get { return Get("tag") ?? Get("name"); } }
		public byte[] Address { get { return Hex(Get("address") ?? ""); } }
		public ushort Role { get { return ushort.Parse(Get("role") ?? "0"); } }
		public byte Join { get { return byte.Parse(Get("join") ?? "0"); } }

		public static byte[] Hex(string text)
		{
			byte[] bytes = new byte[text.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
			}
			return bytes;
		}
	}

	public class DeviceData
	{
		public List<Entry> Devices = new List<Entry>();
		public List<Entry> Backbones = new List<Entry>();
		public Entry Gateway = new Entry();

		public static DeviceData Load(string path)
		{
			DeviceData data = new DeviceData();
			foreach (string raw in File.ReadAllLines(path))
			{
				string line = raw.Split('#')[0].Trim();
				if (line.Length == 0)
				{
					continue;
				}
				string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				Entry entry = new Entry() { Kind = words[0] };
				for (int i = 1; i < words.Length; i++)
				{
					int eq = words[i].IndexOf('=');
					entry.Fields[words[i].Substring(0, eq)] = words[i].Substring(eq + 1);
				}
				if (entry.Kind == "device") data.Devices.Add(entry);
				else if (entry.Kind == "backbone") data.Backbones.Add(entry);
				else if (entry.Kind == "gateway") data.Gateway = entry;
				else throw new InvalidDataException("unknown entry: " + line);
			}
			return data;
		}

		/// <summary>
		/// A device or backbone by tag or name.
		/// </summary>
		public Entry Find(string name)
		{
			foreach (Entry e in Devices) if (e.Name == name) return e;
			foreach (Entry e in Backbones) if (e.Name == name) return e;
			return null;
		}

		/// <summary>
		/// The subnet of the backbone that the clock-source parents lead to, or null.
		/// </summary>
		public ushort? SubnetOf(Entry device)
		{
			Entry hop = device;
			for (int i = 0; hop != null && i < 32; i++)
			{
				if (hop.Kind == "backbone") return ushort.Parse(hop.Get("subnet"));
				hop = hop.Get("parent") == null ? null : Find(hop.Get("parent"));
			}
			return null;
		}

		/// <summary>
		/// The value of an attribute as the device sends it, by the port, object and attribute of
		/// the infrared frame (a read through the gateway is one on port 2). Null when the device
		/// has no such attribute.
		/// </summary>
		public byte[] Read(Entry device, int port, int objectID, int attribute)
		{
			string key = port + "/" + objectID + "/" + attribute;
			switch (key)
			{
				case "0/9/11":
					ushort? subnet = SubnetOf(device);
					return subnet == null ? null : BigEndian(subnet.Value);
				case "0/1/8": return Text(device.Get("tag"));
				case "0/1/5": return device.Get("role") == null ? null : BigEndian(device.Role);
				case "0/1/1":
					byte[] eui64 = new byte[8];
					Array.Copy(device.Address, 8, eui64, 0, 8);
					return eui64;
				case "0/1/22": return Text(device.Get("radio"));
				case "2/1/64": return device.Get("ident") == null ? null : Entry.Hex(device.Get("ident"));
				case "2/1/1": return Text(device.Get("sensor"));
				case "2/1/103": return device.Get("battery") == null ? null : BigEndian((ushort)short.Parse(device.Get("battery")));
			}
			return null;
		}

		/// <summary>
		/// Runs a method of the device. Method 1 of an object reads several of its attributes at
		/// once: each argument byte names an attribute, and the answer holds each value behind its
		/// length. Null when the method does not exist or an attribute is missing.
		/// </summary>
		public byte[] Execute(Entry device, int port, int objectID, int methodID, byte[] arguments)
		{
			if (methodID != 1)
			{
				return null;
			}
			List<byte> answer = new List<byte>();
			foreach (byte attribute in arguments)
			{
				byte[] value = Read(device, port, objectID, attribute);
				if (value == null)
				{
					return null;
				}
				answer.Add((byte)value.Length);
				answer.AddRange(value);
			}
			return answer.ToArray();
		}

		public static byte[] BigEndian(ushort value)
		{
			return new byte[] { (byte)(value >> 8), (byte)value };
		}

		private static byte[] Text(string value)
		{
			return value == null ? null : Encoding.UTF8.GetBytes(value);
		}
	}

	/// <summary>
	/// Remembers the restart writes (object 1, attribute 3) of each device: 1 and then 3 is a
	/// restart. Returns false for a write the device does not take.
	/// </summary>
	public class RestartLatch
	{
		private readonly HashSet<string> _armed = new HashSet<string>();

		public bool Write(string tag, int objectID, int attribute, byte[] value)
		{
			if (objectID != 1 || attribute != 3 || value.Length != 1)
			{
				return false;
			}
			if (value[0] == 1)
			{
				_armed.Add(tag);
				return true;
			}
			if (value[0] == 3 && _armed.Remove(tag))
			{
				Console.WriteLine("restart: " + tag);
				return true;
			}
			return false;
		}
	}
}
