/*
 * Gateway stand-in. The real gateway is a server that commands the field devices; it is not
 * rebuilt here. This TCP server on 127.0.0.1 (port 4902 unless a second argument names another)
 * speaks the gateway protocol as the LanmeZo classes write requests and parse confirms: an
 * 18-byte header whose version byte and transaction ID are echoed, the confirm's service type
 * being the request's with bit 7 set, and a body that ends in its CRC. It answers from the device
 * data file named by the first argument (see DeviceData.cs): sessions, the device list, the
 * topology, leases on devices by tag or address, and client/server reads, writes and executes on
 * a leased device. A restart (object 1, attribute 3: 1 then 3) is printed as "restart: <tag>".
 * It also gives the reports: schedules (one superframe whose links follow the clock-source
 * parents), device, neighbour and network health (from the messages it has carried for each
 * device), system diagnostics (the gateway and its backbone routers), its clock (which a set
 * moves), and alert subscriptions, after which it reports each device that is not joined as a
 * device alert. A publisher lease gets a publish indication with the device's battery value, a
 * subscriber lease a subscribe timer indication.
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
		private readonly DateTime _started = DateTime.UtcNow;
		/// <summary>What a time set moved the clock by.</summary>
		private TimeSpan _clockOffset = TimeSpan.Zero;
		/// <summary>Per device tag: requests carried to it, answers from it, failed answers.</summary>
		private readonly Dictionary<string, uint[]> _traffic = new Dictionary<string, uint[]>();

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
				case 2: LeaseRequest(conn, header, r, w); return;
				case 3: DeviceList(r, w); break;
				case 4: Topology(w); break;
				case 10: ClientServer(conn, r, w); break;
				case 5: Schedule(r, w); break;
				case 6: DeviceHealth(r, w); break;
				case 7: NeighbourHealth(r, w); break;
				case 8: NetworkHealth(w); break;
				case 9: Time(r, w); break;
				case 0x13: AlertSubscription(conn, header, r, w); return;
				case 0x7E: Diagnostics(w); break;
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

		private void LeaseRequest(Connection conn, SOLNELIOCommonHeader header, Reader r, Writer w)
		{
			uint granted = Grant(conn, r, w);
			Send(conn, header, 0x82, w);
			Lease lease;
			if (granted == 0 || !conn.Leases.TryGetValue(granted, out lease))
			{
				return;
			}
			if (lease.Type == SOLNELIOCommon.LEASE_TYPE_PUBLISHER)
			{
				byte[] value = _data.Read(lease.Device, 2, 1, 103) ?? new byte[0];
				Send(conn, header, (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_PUBLISH_IND, Stamped(new Writer().U32(granted)).Bytes(value));
			}
			else if (lease.Type == SOLNELIOCommon.LEASE_TYPE_SUBSCRIBER)
			{
				Send(conn, header, (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_SUBSCRIBE_TIMER_IND, Stamped(new Writer().U32(granted)));
			}
		}

		/// <summary>Grants, ends or refuses a lease; the lease ID granted, or 0.</summary>
		private uint Grant(Connection conn, Reader r, Writer w)
		{
			uint leaseID = r.U32();
			uint period = r.U32();
			byte type = r.U8();
			r.U8();
			byte count = r.U8();
			Entry device = null;
			for (int i = 0; i < count; i++)
			{
				Entry target = ReadTarget(r);
				r.Bytes(8);
				if (i == 0)
				{
					device = target;
				}
			}

			// A lease ID that is held, with a period of 0, ends that lease.
			if (leaseID != 0 && conn.Leases.ContainsKey(leaseID) && period == 0)
			{
				conn.Leases.Remove(leaseID);
				w.U8(StatusSuccess).U32(leaseID).U32(0);
				return 0;
			}
			int limit = int.Parse(_data.Gateway.Get("leases") ?? "64");
			bool needsDevice = type != SOLNELIOCommon.LEASE_TYPE_ALERT_SUBSCRIPTION;
			if (needsDevice && (device == null || device.Join != SOLNELIOCommon.STATUS_JOINED_AND_CONFIGURED))
			{
				w.U8(SOLNELIOCommon.SOLNELIO_STATUS_NOT_ACCESSIBLE).U32(0).U32(0);
				return 0;
			}
			if (conn.Leases.Count >= limit)
			{
				w.U8(SOLNELIOCommon.SOLNELIO_STATUS_FAILURE).U32(0).U32(0);
				return 0;
			}
			lock (_lock)
			{
				leaseID = _nextLeaseID++;
			}
			conn.Leases[leaseID] = new Lease() { Device = device, Type = type };
			w.U8(StatusSuccess).U32(leaseID).U32(period);
			return leaseID;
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
				bool written = _restart.Write(lease.Device.Name, objectID, memberID, value);
				Count(lease.Device, written);
				w.U8(written ? (byte)0 : FeedbackNotAvailable);
				return;
			}
			byte[] data = requestType == SOLNELIOCommon.GS_REQUEST_TYPE_READ
				? _data.Read(lease.Device, 2, objectID, memberID)
				: _data.Execute(lease.Device, 2, objectID, memberID, r.Bytes(r.U16()));
			Count(lease.Device, data != null);
			w.U8(data == null ? FeedbackNotAvailable : (byte)0);
			w.U16((ushort)(data == null ? 0 : data.Length)).Bytes(data ?? new byte[0]);
		}

		/// <summary>Counts one request carried to a device and its answer.</summary>
		private void Count(Entry device, bool answered)
		{
			lock (_traffic)
			{
				uint[] counts = Traffic(device);
				counts[0]++;
				counts[answered ? 1 : 2]++;
			}
		}

		private uint[] Traffic(Entry device)
		{
			uint[] counts;
			if (!_traffic.TryGetValue(device.Name, out counts))
			{
				_traffic[device.Name] = counts = new uint[3];
			}
			return counts;
		}

		/// <summary>
		/// Reads a target (selector, tag size, 16-byte tag, address) and finds the device it names:
		/// by tag for selector 0, by address otherwise. Null when there is none.
		/// </summary>
		private Entry ReadTarget(Reader r)
		{
			byte selector = r.U8();
			byte tagSize = r.U8();
			string tag = Encoding.UTF8.GetString(r.Bytes(16), 0, Math.Min((int)tagSize, 16)).TrimEnd('\0');
			byte[] address = r.Bytes(16);
			return selector == SOLNELIOCommon.TARGET_SELECTOR_TAGID
				? _data.Devices.Find(d => d.Name == tag)
				: _data.Devices.Find(d => Equal(d.Address, address));
		}

		/// <summary>The gateway's clock: TAI seconds (from 1958) and a 16-bit fraction.</summary>
		private Writer Tai(Writer w, DateTime utc, bool shortFraction)
		{
			TimeSpan t = utc + _clockOffset - new DateTime(1958, 1, 1);
			ulong seconds = (ulong)Math.Max(0, Math.Floor(t.TotalSeconds));
			double fraction = t.TotalSeconds - Math.Floor(t.TotalSeconds);
			w.U32((uint)seconds);
			return shortFraction ? w.U16((ushort)(fraction * 65536)) : w.U32((uint)(fraction * 1000000));
		}

		/// <summary>Behind a lease ID: the time it is sent, in seconds and microseconds.</summary>
		private Writer Stamped(Writer w)
		{
			return Tai(w, DateTime.UtcNow, false);
		}

		private List<Entry> Neighbours(Entry device)
		{
			List<Entry> neighbours = _data.Devices.FindAll(d => d.Get("parent") == device.Name);
			Entry parent = device.Get("parent") == null ? null : _data.Find(device.Get("parent"));
			if (parent != null) neighbours.Insert(0, parent);
			return neighbours;
		}

		private void Schedule(Reader r, Writer w)
		{
			Entry device = ReadTarget(r);
			if (device == null)
			{
				w.U8((byte)SOLNELIOStatus.YGS_TAG_NOT_FOUND).U8(0).U8(0);
				return;
			}
			// Channels 11 to 25 in use, one superframe of 100 slots whose links go to each neighbour.
			w.U8(StatusSuccess).U8(15).U8(1);
			for (byte channel = 11; channel <= 25; channel++) w.U8(channel).U8(1);
			List<Entry> neighbours = Neighbours(device);
			w.Bytes(device.Address).U16(1).U16(1).U16(100).U32(0).U16((ushort)neighbours.Count);
			for (int i = 0; i < neighbours.Count; i++)
			{
				// The link to the clock-source parent transmits (1); links to children receive (0).
				bool toParent = neighbours[i].Name == device.Get("parent");
				w.Bytes(neighbours[i].Address).U16((ushort)(i * 2)).U16(100).U16(10).U8((byte)(11 + i % 15)).U8(toParent ? (byte)1 : (byte)0).U8(0);
			}
		}

		private void DeviceHealth(Reader r, Writer w)
		{
			ushort count = r.U16();
			List<Entry> devices = new List<Entry>();
			for (int i = 0; i < count; i++)
			{
				Entry device = ReadTarget(r);
				if (device != null) devices.Add(device);
			}
			w.U8(devices.Count == count ? StatusSuccess : (byte)SOLNELIOStatus.YGS_TAG_NOT_FOUND).U16((ushort)devices.Count);
			lock (_traffic)
			{
				foreach (Entry device in devices)
				{
					uint[] counts = Traffic(device);
					w.Bytes(device.Address).U32(counts[0]).U32(counts[1]).U32(0).U32(counts[2]);
				}
			}
		}

		private void NeighbourHealth(Reader r, Writer w)
		{
			Entry device = ReadTarget(r);
			if (device == null)
			{
				w.U8((byte)SOLNELIOStatus.YGS_TAG_NOT_FOUND).U16(0);
				return;
			}
			List<Entry> neighbours = Neighbours(device);
			w.U8(StatusSuccess).U16((ushort)neighbours.Count);
			lock (_traffic)
			{
				foreach (Entry neighbour in neighbours)
				{
					uint[] counts = neighbour.Kind == "device" ? Traffic(neighbour) : new uint[3];
					short rssi = short.Parse(neighbour.Get("rssi") ?? "0");
					w.Bytes(neighbour.Address).U8(1).U32(counts[0]).U32(counts[1]).U32(0).U32(counts[2]).U16((ushort)rssi).U8(0);
				}
			}
		}

		private void NetworkHealth(Writer w)
		{
			List<Entry> joined = _data.Devices.FindAll(d => d.Join == SOLNELIOCommon.STATUS_JOINED_AND_CONFIGURED);
			uint sent = 0, lost = 0;
			lock (_traffic)
			{
				foreach (uint[] counts in _traffic.Values)
				{
					sent += counts[0];
					lost += counts[2];
				}
			}
			w.U8(StatusSuccess).U16((ushort)joined.Count);
			if (joined.Count == 0)
			{
				return;
			}
			w.U32(SOLNELIOCommon.SOLNELIO_NETWORK_ID).U8(0).U16((ushort)joined.Count);
			Tai(w, _started, true);
			Tai(w, DateTime.UtcNow, true);
			w.U32(sent).U32(lost).U8(0).U8(100).U8(100).U32((uint)joined.Count);
			lock (_traffic)
			{
				foreach (Entry device in joined)
				{
					uint[] counts = Traffic(device);
					w.Bytes(device.Address);
					Tai(w, _started, true);
					Tai(w, DateTime.UtcNow, true);
					w.U32(counts[0]).U32(counts[2]).U8(0).U8(100).U8(100).U32(1);
				}
			}
		}

		private void Time(Reader r, Writer w)
		{
			byte command = r.U8();
			uint seconds = r.U32();
			ushort fraction = r.U16();
			DateTime now = DateTime.UtcNow;
			if (command == 1)
			{
				// Set: from now on the clock reads the given time plus what has passed since.
				DateTime given = new DateTime(1958, 1, 1).AddSeconds(seconds + fraction / 65536.0);
				_clockOffset = given - now;
			}
			Tai(w.U8(StatusSuccess), now, true);
		}

		private void Diagnostics(Writer w)
		{
			ulong gatewayID = ulong.Parse(_data.Gateway.Get("id") ?? "1");
			w.U8(StatusSuccess).U16(1).U16((ushort)_data.Backbones.Count);
			w.U64(gatewayID).U8(0).U8(1).U8(0).U32(0).U32(0);
			foreach (Entry backbone in _data.Backbones)
			{
				byte[] tag = new byte[16];
				byte[] name = Encoding.UTF8.GetBytes(backbone.Name);
				Array.Copy(name, tag, Math.Min(16, name.Length));
				w.Bytes(backbone.Address).U8((byte)Math.Min(16, name.Length)).Bytes(tag)
					.U64(BitConverter.ToUInt64(backbone.Address, 8)).U8(SOLNELIOCommon.STATUS_JOINED_AND_CONFIGURED).U32(0).U32(0);
			}
		}

		/// <summary>
		/// Echoes the subscription entries, then reports, for a subscribed and enabled device
		/// category, each device that is not joined as an alert whose data is its join status.
		/// </summary>
		private void AlertSubscription(Connection conn, SOLNELIOCommonHeader header, Reader r, Writer w)
		{
			Lease lease;
			bool leased = conn.Leases.TryGetValue(r.U32(), out lease) && lease.Type == SOLNELIOCommon.LEASE_TYPE_ALERT_SUBSCRIPTION;
			w.U8(leased ? StatusSuccess : SOLNELIOCommon.SOLNELIO_STATUS_INVALID_LEASE);
			List<byte> categories = new List<byte>();
			for (int i = 0; i < (header.DataSize - 8) / 4; i++)
			{
				byte type = r.U8(), subscribe = r.U8(), enable = r.U8(), category = r.U8();
				w.U8(type).U8(subscribe).U8(enable).U8(category);
				if (leased && subscribe == 1 && enable == 1) categories.Add(category);
			}
			Send(conn, header, 0x93, w);
			if (!categories.Contains(SOLNELIOCommon.SOLNELIO_ALERT_CATEGORY_DEVICE))
			{
				return;
			}
			foreach (Entry device in _data.Devices.FindAll(d => d.Join != SOLNELIOCommon.STATUS_JOINED_AND_CONFIGURED))
			{
				Writer alert = new Writer();
				if (header.Version != SOLNELIOCommon.SOLNELIO_VERSION_OLD)
				{
					byte[] tag = new byte[16];
					byte[] name = Encoding.UTF8.GetBytes(device.Name);
					Array.Copy(name, tag, Math.Min(16, name.Length));
					alert.U8((byte)Math.Min(16, name.Length)).Bytes(tag);
				}
				alert.Bytes(device.Address).U16(0).U16(1);
				Tai(alert, DateTime.UtcNow, true);
				alert.U8(0).U8(1).U8(SOLNELIOCommon.SOLNELIO_ALERT_CATEGORY_DEVICE).U8(0).U8(1).U16(1).U8(device.Join);
				Send(conn, header, (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_ALERT_NOTIFICATION_IND, alert);
			}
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
