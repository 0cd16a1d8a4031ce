/*
 * Example of the library calls that the tool does not make, as a caller of the libraries makes
 * them, printing what the confirm classes parsed:
 *   IrDAComLib: a read, an execute (method 1 reads several attributes) and a frame check;
 *   LanmeZo reports: schedule by tag and by address, device health by list, neighbour
 *      health, network health;
 *   LanmeZo services: system diagnostics, time (get, set, get), alert subscription and the
 *      alert notifications, a client/server execute, a publish frame from the publish queue;
 *   SOLNELIOCommon helpers (and, with --dialogs, its CSV and JPG file dialogs).
 * Usage: mono LibraryExample.exe [gateway address, 127.0.0.1] [serial port, COM3] [--dialogs]
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Com.JP.Welbetor.Wireless.Tool.IrDAComLib;
using Com.JP.Welbetor.Wireless.Tool.LanmeZo;

namespace LibraryExample
{
	/// <summary>
	/// All of the static fields are shared between the client's event handlers and the synchronous
	/// calls below.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Frames from OnResponseData are collected here under a lock, and Exchange removes the one
		/// it waits for.
		/// </summary>
		private static readonly List<byte[]> _frames = new List<byte[]>();
		private static SOLNELIOClient _client;
		/// <summary>
		/// This is set only by Exchange, from the header of a frame of type 0x81. Each lambda reads
		/// it when it runs, so later requests carry the new ID.
		/// </summary>
		private static uint _session;

		/// <summary>
		/// Main needs STAThread because the file dialogs in Common require a single-threaded
		/// apartment.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			string[] plain = args.Where(a => !a.StartsWith("--")).ToArray();
			Infrared(plain.Length > 1 ? plain[1] : "COM3");
			// A TimeoutException from Exchange is not caught, so it ends the program before Common
			// runs. An early return from Gateway still lets Common run.
			Gateway(plain.Length > 0 ? plain[0] : "127.0.0.1");
			Common(args.Contains("--dialogs"));
		}

		private static void Infrared(string port)
		{
			Console.WriteLine("== infrared on " + port);
			using (IrDACommManager manager = new IrDACommManager(port, 2, 3000))
			{
				// If the port cannot be opened, the method returns and skips the reads and frame
				// checks.
				if (!manager.Open())
				{
					Console.WriteLine("cannot open " + port);
					return;
				}
				byte[] data = new byte[0];
				byte feedback = manager.ReadRequest(0x00, 0x01, 8, 0, 0, ref data);
				Console.WriteLine("read tag: feedback {0}, {1}", feedback, Encoding.UTF8.GetString(data));
				// Method 1 returns each requested attribute behind its length byte. An eight-byte
				// identification number and a two-byte battery value give [8][8 bytes][2][2
				// bytes], 12 bytes in all.
				feedback = manager.ExecuteRequest(0x02, 0x01, 1, new byte[] { 64, 103 }, ref data);
				Console.WriteLine("execute method 1 (attributes 64, 103): feedback {0}, data {1}", feedback, ValueBuilder.ByteArrayToHexString(data));
				if (feedback == 0)
				{
					// With data[0] = 8, the identification number is bytes 1 to 8. The battery
					// value is read at offset 10 (data[0] + 2), which skips the battery's own
					// length byte at offset 9.
					Console.WriteLine("  identification number {0}, battery {1}",
						ValueBuilder.ByteArrayToHexString(data.Skip(1).Take(data[0]).ToArray()), ValueBuilder.BigEndianTransBytesToShort(data, data[0] + 2));
				}
				// A frame as the device sends it (feedback 0, data 00 0C), then the same frame with one
				// checksum bit flipped.
				byte[] frame = ValueBuilder.FromHexString("c0c0c0490000a30909010b0002000cc969ff");
				// These are filled through ref by CheckResponse. The second check reuses them.
				byte sfc = 0;
				byte[] payload = new byte[0];
				Console.WriteLine("frame check: {0}, data {1}", manager.CheckResponse(frame, 1, ref sfc, ref payload), ValueBuilder.ByteArrayToHexString(payload));
				// XOR with 1 flips only the lowest bit of the third byte from the end and keeps
				// the frame's length unchanged.
				frame[frame.Length - 3] ^= 1;
				Console.WriteLine("frame with a bad checksum: {0}", manager.CheckResponse(frame, 1, ref sfc, ref payload));
			}
		}

		private static void Gateway(string address)
		{
			Console.WriteLine("== gateway at " + address);
			// The queue is handed to the client at set-up and read further down under its SyncRoot
			// lock.
			Queue<PublishResponseClass> publishQueue = new Queue<PublishResponseClass>();
			_client = new SOLNELIOClient();
			// The handlers are attached before the set-up and before reading starts, so no answer
			// arrives with nobody listening.
			_client.OnException += (sender, e) => Console.WriteLine("exception {0}: {1}", sender, e.ExceptionMessage);
			_client.OnResponseData += (sender, e) => { lock (_frames) { _frames.Add(e.Data); Monitor.PulseAll(_frames); } };
			if (!_client.SOLNELIOClientSet(address, 4902, 500, 500, publishQueue))
			{
				return;
			}
			// Reading starts before the first Exchange, which waits only for frames that
			// OnResponseData has already put in _frames.
			_client.StartReadAsyncData();

			// The session exchange must come first: it sets _session, and every later request uses
			// it.
			byte[] body = Exchange(() => _client.YG_Session_request(0, -1), 0x81);
			SOLNELIOSessionConfirm session = new SOLNELIOSessionConfirm();
			session.SetBytes(body);
			Console.WriteLine("session: status {0}, period {1}, ID {2}", session.Status, session.SessionPeriod, _session);

			byte[] tag = Tag("FT-101");
			body = Exchange(() => _client.YG_Device_List_Report_request(_session, (byte)SOLNELIOCommon.DeviceTargetSelect.DEVICE_TAG_SELECTION, Encoding.UTF8.GetBytes("FT-101")), 0x83);
			SOLNELIODeviceListReportConfirm list = new SOLNELIODeviceListReportConfirm();
			list.SetBytes(body);
			// If no device matches, the list is empty and indexing it throws, which ends the
			// program.
			byte[] networkAddress = list.DeviceList[0].NetworkAddress;
			Console.WriteLine("device list by tag: {0} device(s), address {1}", list.NumberOfDevice, SOLNELIOCommon.ToHexString(networkAddress));

			SOLNELIOScheduleReportConfirm schedule = new SOLNELIOScheduleReportConfirm();
			schedule.SetBytes(Exchange(() => _client.YG_Schedule_Report_requestbyTag(_session, tag, 6), 0x85));
			Console.WriteLine("schedule by tag: status {0}, {1} channels, {2} superframe(s), {3} link(s)", schedule.Status, schedule.numberOfChannels,
				schedule.deviceSchedule[0].NumberOfSuperframe, schedule.deviceSchedule[0].SuperframeList[0].NumberOfLinks);
			schedule.SetBytes(Exchange(() => _client.YG_Schedule_Report_requestbyAddress(_session, networkAddress), 0x85));
			Console.WriteLine("schedule by address: status {0}, first link to {1}", schedule.Status,
				SOLNELIOCommon.ToHexString(schedule.deviceSchedule[0].SuperframeList[0].LinkList[0].NetworkAddress.Bytes));
			// An unknown tag is expected to come back with a not-found status rather than a
			// timeout.
			schedule.SetBytes(Exchange(() => _client.YG_Schedule_Report_requestbyTag(_session, Tag("NO-SUCH"), 7), 0x85));
			Console.WriteLine("schedule of an unknown tag: status {0}", schedule.Status);

			SOLNELIODeviceHealthReportConfirm health = new SOLNELIODeviceHealthReportConfirm();
			health.SetBytes(Exchange(() => _client.YG_DeviceHealth_Report_requestbyDeviceList(_session, new List<byte[]> { tag, Tag("RT-201") }), 0x86));
			Console.WriteLine("device health: status {0}, {1} device(s)", health.Status, health.NumberOfDevices);

			SOLNELIONeighborHealthReportConfirm neighbours = new SOLNELIONeighborHealthReportConfirm();
			neighbours.SetBytes(Exchange(() => _client.YG_Neighbour_Health_Report_request(_session, networkAddress), 0x87));
			Console.WriteLine("neighbour health: status {0}, {1} neighbour(s)", neighbours.Status, neighbours.numberOfNeighbors);

			SOLNELIONetworkHealthReportConfirm network = new SOLNELIONetworkHealthReportConfirm();
			network.SetBytes(Exchange(() => _client.YG_Network_Health_Report_request(_session), 0x88));
			Console.WriteLine("network health: status {0}, {1} device(s), network {2}, joins {3}", network.Status, network.NumberOfDevice, network.NetworkHealth.NetworkID, network.NetworkHealth.JoinCount);

			SOLNELIOSystemDiagnosticsConfirm diagnostics = new SOLNELIOSystemDiagnosticsConfirm();
			diagnostics.SetBytes(Exchange(() => _client.YG_SystemDiagnostics_request(_session), 0xFE));
			Console.WriteLine("diagnostics: status {0}, {1} gateway(s), backbones {2}", diagnostics.Status, diagnostics.NumberOfGateway,
				string.Join(", ", diagnostics.BBRDiagnostics.Select(b => SOLNELIOCommon.trim0(b.DeviceTag.Text))));

			SOLNELIOTimeServiceConfirm time = new SOLNELIOTimeServiceConfirm();
			// The three calls are a get, a set, and a get. The second confirm is parsed and then
			// overwritten by the third, so only the first and last are printed.
			time.SetBytes(Exchange(() => _client.YG_GetTime_request(_session, false), 0x89));
			Console.WriteLine("time: status {0}, {1} s", time.Status, time.time.Second);
			time.SetBytes(Exchange(() => _client.YG_GetTime_request(_session, true), 0x89));
			time.SetBytes(Exchange(() => _client.YG_GetTime_request(_session, false), 0x89));
			Console.WriteLine("time after a set to 0: status {0}, {1} s", time.Status, time.time.Second);

			SOLNELIOLeaseConfirm lease = new SOLNELIOLeaseConfirm();
			lease.SetBytes(Exchange(() => _client.YG_Lease_request(_session, 0, 255, 1), 0x82));
			// The whole frame is kept because this confirm's SetBytes takes bytes and a length.
			// Skipping the 18-byte header leaves the body, for example 22 bytes of a 40-byte
			// frame.
			byte[] frame = Exchange(() => _client.YG_AlertSubscription_request(_session, lease.LeaseID, true, true, SOLNELIOCommon.SOLNELIO_ALERT_CATEGORY_DEVICE), 0x93, true);
			YGAlertSubscriptionConfirm subscription = new YGAlertSubscriptionConfirm();
			subscription.SetBytes(frame.Skip(18).ToArray(), frame.Length - 18);
			Console.WriteLine("alert subscription: status {0}, {1} categor(ies)", subscription.Status, subscription.Subscription.Length);
			YGAlertNotificationIndication alert = new YGAlertNotificationIndication();
			// Nothing is sent here. The call only waits for an indication of type 0x54 that
			// follows the subscription.
			alert.SetBytes(Exchange(null, 0x54));
			Console.WriteLine("alert notification: {0}, category {1}, data {2}", Encoding.UTF8.GetString(alert.DeviceTag), alert.GS_Category, SOLNELIOCommon.To16Strings(alert.Data));

			lease.SetBytes(Exchange(() => _client.YG_Lease_request(_session, 0, 255, tag, 6, 2), 0x82));
			SOLNELIOClientServerConfirm execute = new SOLNELIOClientServerConfirm();
			execute.SetBytes(Exchange(() => _client.ExecuteClientServer(_session, lease.LeaseID, 1, 1, new byte[] { 64, 1 }), 0x8A));
			Console.WriteLine("execute: status {0}, feedback {1}, data {2}", execute.Status, execute.GSResponseData.ServiceFeedbackCode, SOLNELIOCommon.To16Strings(execute.GSResponseData.ResponseData));

			// The confirm is only waited for, not parsed. What matters is the frame that lands in
			// the publish queue.
			Exchange(() => _client.YG_Lease_request(_session, SOLNELIOCommon.LEASE_TYPE_PUBLISHER, 0, 0, networkAddress, 8, 3, false, 1), 0x82);
			PublishResponseClass published = null;
			// The loop polls at most 100 times with 20 ms between checks, about two seconds, and
			// stops at the first frame dequeued.
			for (int i = 0; i < 100 && published == null; i++)
			{
				lock (((System.Collections.ICollection)publishQueue).SyncRoot)
				{
					if (publishQueue.Count > 0) published = publishQueue.Dequeue();
				}
				Thread.Sleep(20);
			}
			// Byte 1 of the frame is printed as the service type, and the data after the 18-byte
			// header is shown in hex.
			Console.WriteLine("publish queue: {0}", published == null ? "empty" : "service type 0x" + published.responseData[1].ToString("X2") + ", " + SOLNELIOCommon.To16Strings(published.responseData.Skip(18).ToArray()));
			_client.Dispose();
		}

		/// <summary>Sends a request and waits for the frame of the given service type; its body, or the whole frame.</summary>
		private static byte[] Exchange(Action send, byte serviceType, bool wholeFrame = false)
		{
			// A null send only waits, which is how indications that were not asked for are
			// collected.
			if (send != null) send();
			lock (_frames)
			{
				// The five-second deadline is set once, so the Wait calls below do not extend it.
				DateTime until = DateTime.Now.AddSeconds(5);
				while (true)
				{
					// A frame is matched by byte 1 of its header. Frames of other types stay in
					// the list for later calls, and the oldest match is taken first.
					byte[] frame = _frames.FirstOrDefault(f => f[1] == serviceType);
					if (frame != null)
					{
						_frames.Remove(frame);
						SOLNELIOCommonHeader header = new SOLNELIOCommonHeader();
						header.SetBytes(frame);
						if (serviceType == 0x81) _session = header.SessionID;
						// The common header is parsed so that its size, not a fixed count, decides
						// where the body starts.
						return wholeFrame ? frame : frame.Skip(header.GetHeaderSize()).ToArray();
					}
					if (DateTime.Now > until) throw new TimeoutException("no answer of service type " + serviceType);
					// Wait releases the lock so the handler can add frames. The 200 ms limit lets
					// the deadline be checked even when no pulse comes.
					Monitor.Wait(_frames, 200);
				}
			}
		}

		/// <summary>A device tag in its 16-byte field.</summary>
		private static byte[] Tag(string text)
		{
			// The tag field is zero-filled: "FT-101" gives 6 text bytes and 10 zero bytes. Text
			// longer than 16 bytes makes CopyTo throw.
			byte[] tag = new byte[16];
			Encoding.UTF8.GetBytes(text).CopyTo(tag, 0);
			return tag;
		}

		private static void Common(bool dialogs)
		{
			Console.WriteLine("== common helpers");
			// "123456789" is the usual check input for CRC-32 routines.
			byte[] check = Encoding.ASCII.GetBytes("123456789");
			Console.WriteLine("CRC32 of 123456789: 0x{0:X8}", SOLNELIOCommon.getCRC32(check, check.Length));
			Console.WriteLine("hex: {0} / {1} / {2}", SOLNELIOCommon.ToHexString(new byte[] { 0x0A, 0xFF }), SOLNELIOCommon.To16Strings(new byte[] { 0x0A, 0xFF }), SOLNELIOCommon.convertbyte2hex(0x0A));
			// The mixed-case input shows how both upper- and lower-case hex digits are parsed.
			Console.WriteLine("from hex: {0}", BitConverter.ToString(SOLNELIOCommon.FromHexString("0aFf")));
			// The NUL in the middle of "AB\0CD" shows how trim0 treats a zero byte.
			Console.WriteLine("text: [{0}] [{1}]", SOLNELIOCommon.trim0(Encoding.ASCII.GetBytes("AB\0CD")), SOLNELIOCommon.trimSpace("AB CD"));
			Console.WriteLine("minute rounding: 10:15:01 -> {0:HH:mm:ss}", SOLNELIOCommon.DateTimeSecCorrection(new DateTime(2026, 12, 15, 10, 15, 1)));
			// The dialogs open windows and wait for the user, so they run only when --dialogs is
			// given.
			if (dialogs)
			{
				Console.WriteLine("CSV to save: [{0}]", SOLNELIOCommon.saveCSVFile("report"));
				Console.WriteLine("CSV to open: [{0}]", SOLNELIOCommon.selectCSVFile("report.csv", "Select a CSV file"));
				Console.WriteLine("JPG to save: [{0}]", SOLNELIOCommon.saveJpgFileInput("Save the picture"));
			}
		}
	}
}
