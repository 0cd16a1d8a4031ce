/*
 * Gateway stand-in. The real gateway is a server that commands the field devices; it is not
 * rebuilt here. This TCP server on 127.0.0.1 (port 4902 unless a second argument names another)
 * speaks the gateway protocol as the LanmeZo classes write requests and parse confirms: an
 * 18-byte header whose version byte and transaction ID are echoed, the confirm's service type
 * being the request's with bit 7 set, and a body that ends in its CRC. It answers from the device
 * data file named by the first argument (see DeviceData.cs): sessions, the device list, the
 * topology, leases on devices by tag or address, and client/server reads, writes and executes on
 * a leased device. A restart (object 1, attribute 3: 1 then 3) is printed as "restart: <tag>".
 * Usage: mono GatewayStandIn.exe <device data file> [port]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Com.JP.Welbetor.Wireless.Tool.LanmeZo;

namespace StandIn
{
	public class GatewayStandIn
	{
		private const byte StatusSuccess = SOLNELIOCommon.SOLNELIO_STATUS_SUCCESS;
		private const byte StatusExistSession = 141;
		/// <summary>Feedback code for an attribute, method or value the device does not have.</summary>
		private const byte FeedbackNotAvailable = 0x0B;

		private readonly DeviceData _data;
		private readonly object _lock = new object();
		private readonly RestartLatch _restart = new RestartLatch();
		private int _sessions = 0;
		private uint _nextSessionID = 1;
		private uint _nextLeaseID = 1;

		public GatewayStandIn(DeviceData data)
		{
			_data = data;
		}

		public static void Main(string[] args)
		{
			DeviceData data = DeviceData.Load(args[0]);
			int port = args.Length > 1 ? int.Parse(args[1]) : 4902;
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			Console.WriteLine("gateway stand-in listening on 127.0.0.1:" + port);
			GatewayStandIn gateway = new GatewayStandIn(data);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Thread thread = new Thread(() => gateway.Serve(client)) { IsBackground = true };
				thread.Start();
			}
		}

		/// <summary>
		/// The state of one connection: its session and the leases taken on it.
		/// </summary>
		private class Connection
		{
			public NetworkStream Stream;
			public uint SessionID;
			public Dictionary<uint, Lease> Leases = new Dictionary<uint, Lease>();
		}

		private class Lease
		{
			public Entry Device;
			public byte Type;
		}

		private void Serve(TcpClient client)
		{
			Connection conn = new Connection() { Stream = client.GetStream() };
			try
			{
				byte[] head;
				while ((head = ReadExactly(conn.Stream, 18)) != null)
				{
					SOLNELIOCommonHeader header = new SOLNELIOCommonHeader();
					header.SetBytes(head);
					byte[] body = ReadExactly(conn.Stream, (int)header.DataSize);
					if (body == null)
					{
						break;
					}
					Handle(conn, header, body);
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				lock (_lock)
				{
					if (conn.SessionID != 0) _sessions--;
				}
				client.Close();
			}
		}

		private static byte[] ReadExactly(Stream stream, int count)
		{
			byte[] buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n <= 0) return null;
				read += n;
			}
			return buffer;
		}

		private void Handle(Connection conn, SOLNELIOCommonHeader header, byte[] body)
		{
			Reader r = new Reader(body);
			Writer w = new Writer();
			switch (header.ServiceType)
			{
				case 1: Session(conn, r, w); break;
				case 2: LeaseRequest(conn, r, w); break;
				case 3: DeviceList(r, w); break;
				case 4: Topology(w); break;
				case 10: ClientServer(conn, r, w); break;
				default:
					Console.WriteLine("unknown service type " + header.ServiceType);
					return;
			}
			Send(conn, header, (byte)(header.ServiceType | 0x80), w);
		}

		/// <summary>
		/// Sends a confirm or indication: the body closed by its CRC behind an 18-byte header that
		/// carries the request's version and transaction ID.
		/// </summary>
		private void Send(Connection conn, SOLNELIOCommonHeader request, byte serviceType, Writer w)
		{
			w.U32(0);
			byte[] body = w.ToArray();
			SOLNELIOCommon.setCRC(body, SOLNELIOCommon.getCRC32(body, body.Length - 4));
			SOLNELIOCommonHeader header = new SOLNELIOCommonHeader()
			{
				Version = request.Version,
				ServiceType = serviceType,
				SessionID = conn.SessionID,
				TransactionID = request.TransactionID,
				DataSize = (uint)body.Length
			};
			byte[] head = header.GetBytes();
			lock (conn)
			{
				conn.Stream.Write(head, 0, head.Length);
				conn.Stream.Write(body, 0, body.Length);
			}
		}

		private void Session(Connection conn, Reader r, Writer w)
		{
			int period = (int)r.U32();
			lock (_lock)
			{
				if (period == SOLNELIOCommon.SOLNELIO_SESSION_PERIOD_DELETE)
				{
					if (conn.SessionID != 0) _sessions--;
					conn.SessionID = 0;
					w.U8(StatusSuccess).U32(0);
					return;
				}
				int limit = int.Parse(_data.Gateway.Get("sessions") ?? "1");
				if (conn.SessionID == 0 && _sessions >= limit)
				{
					w.U8(StatusExistSession).U32(0);
					return;
				}
				if (conn.SessionID == 0)
				{
					_sessions++;
					conn.SessionID = _nextSessionID++;
				}
			}
			w.U8(StatusSuccess).U32((uint)period);
		}

		private void DeviceList(Reader r, Writer w)
		{
			byte selector = r.U8();
			byte tagSize = r.U8();
			string tag = Encoding.UTF8.GetString(r.Bytes(16), 0, tagSize);
			byte[] address = r.Bytes(16);
			List<Entry> devices = _data.Devices.FindAll(d =>
				tagSize == 0 && selector == SOLNELIOCommon.TARGET_SELECTOR_TAGID ? true :
				selector == SOLNELIOCommon.TARGET_SELECTOR_TAGID ? d.Name == tag :
				Equal(d.Address, address));
			w.U8(StatusSuccess).U16((ushort)devices.Count);
			foreach (Entry d in devices)
			{
				w.Bytes(d.Address).U16(d.Role).U64(BitConverter.ToUInt64(d.Address, 8)).U8(0).U8(d.Join);
				w.Text(d.Get("manufacturer") ?? "").Text(d.Get("model") ?? "").Text(d.Get("radio") ?? "")
					.Text(d.Name).Text(d.Get("serial") ?? "");
			}
		}

		private void Topology(Writer w)
		{
			List<Entry> nodes = new List<Entry>(_data.Devices);
			nodes.AddRange(_data.Backbones);
			w.U8(StatusSuccess).U16((ushort)nodes.Count).U16((ushort)_data.Backbones.Count);
			foreach (Entry node in nodes)
			{
				Entry parent = node.Get("parent") == null ? null : _data.Find(node.Get("parent"));
				w.Bytes(node.Address).U16((ushort)(parent == null ? 0 : 1)).U16(0);
				if (parent != null)
				{
					// 2 marks the neighbour as the node's clock source.
					w.Bytes(parent.Address).U8(2);
				}
			}
			foreach (Entry backbone in _data.Backbones)
			{
				w.Bytes(backbone.Address).U16(ushort.Parse(backbone.Get("subnet")));
			}
		}

		private void LeaseRequest(Connection conn, Reader r, Writer w)
		{
			uint leaseID = r.U32();
			uint period = r.U32();
			byte type = r.U8();
			r.U8();
			byte count = r.U8();
			Entry device = null;
			for (int i = 0; i < count; i++)
			{
				byte selector = r.U8();
				byte tagSize = r.U8();
				string tag = Encoding.UTF8.GetString(r.Bytes(16), 0, Math.Min((int)tagSize, 16)).TrimEnd('\0');
				byte[] address = r.Bytes(16);
				r.Bytes(8);
				if (i == 0)
				{
					device = selector == SOLNELIOCommon.TARGET_SELECTOR_TAGID
						? _data.Devices.Find(d => d.Name == tag)
						: _data.Devices.Find(d => Equal(d.Address, address));
				}
			}

			// A lease ID that is held, with a period of 0, ends that lease.
			if (leaseID != 0 && conn.Leases.ContainsKey(leaseID) && period == 0)
			{
				conn.Leases.Remove(leaseID);
				w.U8(StatusSuccess).U32(leaseID).U32(0);
				return;
			}
			int limit = int.Parse(_data.Gateway.Get("leases") ?? "64");
			bool needsDevice = type != SOLNELIOCommon.LEASE_TYPE_ALERT_SUBSCRIPTION;
			if (needsDevice && (device == null || device.Join != SOLNELIOCommon.STATUS_JOINED_AND_CONFIGURED))
			{
				w.U8(SOLNELIOCommon.SOLNELIO_STATUS_NOT_ACCESSIBLE).U32(0).U32(0);
				return;
			}
			if (conn.Leases.Count >= limit)
			{
				w.U8(SOLNELIOCommon.SOLNELIO_STATUS_FAILURE).U32(0).U32(0);
				return;
			}
			lock (_lock)
			{
				leaseID = _nextLeaseID++;
			}
			conn.Leases[leaseID] = new Lease() { Device = device, Type = type };
			w.U8(StatusSuccess).U32(leaseID).U32(period);
		}

		private void ClientServer(Connection conn, Reader r, Writer w)
		{
			Lease lease;
			bool leased = conn.Leases.TryGetValue(r.U32(), out lease) && lease.Device != null;
			r.U8();
			r.U8();
			byte requestType = r.U8();
			ushort objectID = r.U16();
			ushort memberID = r.U16();
			w.U8(leased ? StatusSuccess : SOLNELIOCommon.SOLNELIO_STATUS_INVALID_LEASE);
			DateTime now = DateTime.UtcNow;
			w.U32((uint)(now - new DateTime(1970, 1, 1)).TotalSeconds).U32((uint)(now.Ticks % TimeSpan.TicksPerSecond * 100));
			if (!leased)
			{
				return;
			}
			w.U8((byte)(requestType | 0x80)).U16(objectID);
			if (requestType == SOLNELIOCommon.GS_REQUEST_TYPE_WRITE)
			{
				r.U16();
				r.U16();
				byte[] value = r.Bytes(r.U16());
				w.U8(_restart.Write(lease.Device.Name, objectID, memberID, value) ? (byte)0 : FeedbackNotAvailable);
				return;
			}
			byte[] data = requestType == SOLNELIOCommon.GS_REQUEST_TYPE_READ
				? _data.Read(lease.Device, 2, objectID, memberID)
				: _data.Execute(lease.Device, 2, objectID, memberID, r.Bytes(r.U16()));
			w.U8(data == null ? FeedbackNotAvailable : (byte)0);
			w.U16((ushort)(data == null ? 0 : data.Length)).Bytes(data ?? new byte[0]);
		}

		private static bool Equal(byte[] a, byte[] b)
		{
			if (a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
			return true;
		}
	}

	/// <summary>
	/// Reads big-endian fields from a request body.
	/// </summary>
	public class Reader
	{
		private readonly byte[] _data;
		private int _pos;

		public Reader(byte[] data)
		{
			_data = data;
		}

		public byte U8() { return _data[_pos++]; }
		public ushort U16() { _pos += 2; return (ushort)(_data[_pos - 2] << 8 | _data[_pos - 1]); }
		public uint U32() { return (uint)(U16() << 16 | U16()); }

		public byte[] Bytes(int count)
		{
			byte[] bytes = new byte[count];
			Array.Copy(_data, _pos, bytes, 0, count);
			_pos += count;
			return bytes;
		}
	}

	/// <summary>
	/// Writes big-endian fields of a confirm body.
	/// </summary>
	public class Writer
	{
		private readonly MemoryStream _stream = new MemoryStream();

		public Writer U8(byte value) { _stream.WriteByte(value); return this; }
		public Writer U16(ushort value) { return U8((byte)(value >> 8)).U8((byte)value); }
		public Writer U32(uint value) { return U16((ushort)(value >> 16)).U16((ushort)value); }
		public Writer U64(ulong value) { return U32((uint)(value >> 32)).U32((uint)value); }
		public Writer Bytes(byte[] value) { _stream.Write(value, 0, value.Length); return this; }

		/// <summary>A visible string: its length, then its bytes.</summary>
		public Writer Text(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			return U8((byte)bytes.Length).Bytes(bytes);
		}

		public byte[] ToArray() { return _stream.ToArray(); }
	}
}
