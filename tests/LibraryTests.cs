// Infrared execute and frame checks, gateway reports, gateway services and the common helpers,
// through the libraries' own classes against the stand-ins, and the receive path's
// framing rules.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Com.JP.Welbetor.Wireless.Tool.IrDAComLib;
using Com.JP.Welbetor.Wireless.Tool.LanmeZo;
using Xunit;

namespace Tests
{
	public class LibraryTests
	{
		/// <summary>A connected SOLNELIOClient and the frames it has delivered.</summary>
		private sealed class Link : IDisposable
		{
			public readonly SOLNELIOClient Client = new SOLNELIOClient();
			public readonly Queue<PublishResponseClass> Published = new Queue<PublishResponseClass>();
			public readonly List<byte[]> Frames = new List<byte[]>();
			public readonly List<byte> Exceptions = new List<byte>();
			/// <summary>
			/// Session stays zero until Open has parsed the session confirm.
			/// </summary>
			public uint Session;

			public Link(ushort port = 4902, string host = "127.0.0.1")
			{
				// Frames collects every delivered frame, header included, and Exceptions holds
				// each OnException sender cast to byte; the handlers may run on another thread, so
				// both lists are guarded by the Frames lock.
				Client.OnResponseData += (s, e) => { lock (Frames) Frames.Add(e.Data); };
				Client.OnException += (s, e) => { lock (Frames) Exceptions.Add((byte)s); };
				// Set-up must succeed, and the handlers are attached before StartReadAsyncData so
				// that no early frame is missed; publish frames go to the Published queue passed
				// here.
				Assert.True(Client.SOLNELIOClientSet(host, port, 500, 500, Published));
				Client.StartReadAsyncData();
			}

			public void Open()
			{
				SOLNELIOCommonHeader header = new SOLNELIOCommonHeader();
				// The session request goes out, and the first frame of service type 0x81 is parsed
				// whole as a common header to take its SessionID.
				header.SetBytes(Frame(() => Client.YG_Session_request(0, -1), 0x81));
				Session = header.SessionID;
			}

			/// <summary>Sends, then the next frame of the service type, header included.</summary>
			public byte[] Frame(Action send, byte serviceType)
			{
				// A null action only waits, for frames the gateway sends on its own, such as alert
				// indications.
				if (send != null) send();
				byte[] frame = null;
				// Byte 1 of each frame is its service type; the first matching frame is taken and
				// the rest stay for later calls. Poll checks every 50 ms and fails the test after
				// 10 s.
				Tool.Poll(() => { lock (Frames) return (frame = Frames.FirstOrDefault(f => f[1] == serviceType)) != null; }, 10000);
				// Removing the frame lets the same service type be awaited again, as with three
				// time confirms in a row.
				lock (Frames) Frames.Remove(frame);
				return frame;
			}

			public byte[] Body(Action send, byte serviceType)
			{
				// The body starts after the first 18 bytes of the frame, which is what the
				// confirms' SetBytes expect.
				return Frame(send, serviceType).Skip(18).ToArray();
			}

			public void Dispose()
			{
				Client.Dispose();
			}
		}

		private static byte[] Tag(string text)
		{
			// The tag is a 16-byte field with UTF-8 text from byte 0, zero-padded; text over 16
			// bytes makes CopyTo throw.
			byte[] tag = new byte[16];
			Encoding.UTF8.GetBytes(text).CopyTo(tag, 0);
			return tag;
		}

		/// <summary>
		/// Each 32-digit hex string gives a 16-byte address.
		/// </summary>
		private static readonly byte[] FT101 = Entry("fd000000000000000011223344550101");
		private static readonly byte[] BBRA = Entry("fd000000000000000000000000000a01");

		private static byte[] Entry(string hex)
		{
			return SOLNELIOCommon.FromHexString(hex);
		}

		[Fact]
		public void InfraredExecuteAnswersAndFrameChecksHold()
		{
			Tool.NewWorkFolder();
			using (StandIn device = StandIn.Infrared(StandIn.Data(), "FT-101"))
			using (IrDACommManager manager = new IrDACommManager("COM3", 2, 3000))
			{
				Assert.True(manager.Open());
				byte[] data = new byte[0];
				// A zero return means success; data then holds twelve bytes, and the big-endian
				// short at offset 10, its last two bytes 01 2c, is 300.
				Assert.Equal(0, manager.ExecuteRequest(0x02, 0x01, 1, new byte[] { 64, 103 }, ref data));
				Assert.Equal("08000000010000000102012c", ValueBuilder.ByteArrayToHexString(data));
				Assert.Equal(300, ValueBuilder.BigEndianTransBytesToShort(data, 10));

				// An attribute the device lacks: its feedback code, and no data.
				Assert.NotEqual(0, manager.ReadRequest(0x02, 0x01, 99, 0, 0, ref data));
				Assert.Empty(data);
			}
			byte[] frame = ValueBuilder.FromHexString("c0c0c0490000a30909010b0002000cc969ff");
			byte sfc = 0xEE;
			byte[] payload = new byte[0];
			// CheckResponse needs no open port: COM9 is never opened.
			IrDACommManager checker = new IrDACommManager("COM9", 2, 100);
			// A frame matching request ID 1 passes and yields two payload bytes.
			Assert.True(checker.CheckResponse(frame, 1, ref sfc, ref payload));
			Assert.Equal(new byte[] { 0x00, 0x0C }, payload);
			// Another request's ID: the frame holds, but carries no data for this request.
			Assert.True(checker.CheckResponse(frame, 2, ref sfc, ref payload));
			Assert.Empty(payload);
			// Flipping the lowest bit of the third byte from the end makes the same frame fail the
			// check.
			frame[frame.Length - 3] ^= 1;
			Assert.False(checker.CheckResponse(frame, 1, ref sfc, ref payload));
		}

		[Fact]
		public void GatewayReportsAreParsedIntoTheirConfirms()
		{
			Tool.NewWorkFolder();
			using (StandIn gateway = StandIn.Gateway(StandIn.Data()))
			using (Link link = new Link())
			{
				link.Open();
				SOLNELIODeviceListReportConfirm list = new SOLNELIODeviceListReportConfirm();
				// The list report selects by address; the single entry's tag is cut at its first
				// zero byte by trim0.
				list.SetBytes(link.Body(() => link.Client.YG_Device_List_Report_request(link.Session, (byte)SOLNELIOCommon.DeviceTargetSelect.DEVICE_ADDRESS_SELECTION, FT101), 0x83));
				Assert.Equal("FT-101", SOLNELIOCommon.trim0(list.DeviceList.Single().DeviceTag.Text));

				SOLNELIOScheduleReportConfirm schedule = new SOLNELIOScheduleReportConfirm();
				// Schedule by tag RT-201: status 0, 15 channels, and one device with one
				// superframe whose two links are checked by address and direction.
				schedule.SetBytes(link.Body(() => link.Client.YG_Schedule_Report_requestbyTag(link.Session, Tag("RT-201"), 6), 0x85));
				Assert.Equal(0, schedule.Status);
				Assert.Equal(15, schedule.numberOfChannels);
				SOLNELIOScheduleReportLink[] links = schedule.deviceSchedule.Single().SuperframeList.Single().LinkList;
				// Substring(28) keeps the last four hex digits of each 32-digit address, that is,
				// its last two bytes.
				Assert.Equal(new[] { "0a01", "0102" }, links.Select(l => SOLNELIOCommon.ToHexString(l.NetworkAddress.Bytes).Substring(28)));
				Assert.Equal(new byte[] { 1, 0 }, links.Select(l => l.Direction));
				// By address, FT-101's schedule has a single link, to the BBRA address.
				schedule.SetBytes(link.Body(() => link.Client.YG_Schedule_Report_requestbyAddress(link.Session, FT101), 0x85));
				Assert.Equal(BBRA, schedule.deviceSchedule.Single().SuperframeList.Single().LinkList.Single().NetworkAddress.Bytes);
				// A confirm with a non-zero status: an unknown tag.
				schedule.SetBytes(link.Body(() => link.Client.YG_Schedule_Report_requestbyTag(link.Session, Tag("NO-SUCH"), 7), 0x85));
				Assert.Equal((byte)SOLNELIOStatus.YGS_TAG_NOT_FOUND, schedule.Status);
				Assert.Equal(0, schedule.numberOfDevices);

				SOLNELIODeviceHealthReportConfirm health = new SOLNELIODeviceHealthReportConfirm();
				// Two tags in one health request give two entries in the same order; the second
				// address ends in 0x02.
				health.SetBytes(link.Body(() => link.Client.YG_DeviceHealth_Report_requestbyDeviceList(link.Session, new List<byte[]> { Tag("FT-101"), Tag("PT-102") }), 0x86));
				Assert.Equal(new[] { FT101[15], (byte)0x02 }, health.DeviceHealthList.Select(d => d.NetworkAddress.Bytes[15]));

				SOLNELIONeighborHealthReportConfirm neighbours = new SOLNELIONeighborHealthReportConfirm();
				// The neighbour report for the address ending 02 01 counts two neighbours.
				neighbours.SetBytes(link.Body(() => link.Client.YG_Neighbour_Health_Report_request(link.Session, Entry("fd000000000000000011223344550201")), 0x87));
				Assert.Equal(2, neighbours.numberOfNeighbors);

				SOLNELIONetworkHealthReportConfirm network = new SOLNELIONetworkHealthReportConfirm();
				network.SetBytes(link.Body(() => link.Client.YG_Network_Health_Report_request(link.Session), 0x88));
				// Seven devices appear both in the confirm's count and in its network health
				// record, under the library's network ID constant.
				Assert.Equal(7, network.NumberOfDevice);
				Assert.Equal(7, network.NetworkHealth.DeviceCount);
				Assert.Equal(SOLNELIOCommon.SOLNELIO_NETWORK_ID, network.NetworkHealth.NetworkID);
			}
		}

		[Fact]
		public void GatewayServicesAnswerAndPublishFramesAreQueued()
		{
			Tool.NewWorkFolder();
			using (StandIn gateway = StandIn.Gateway(StandIn.Data()))
			using (Link link = new Link(host: "localhost"))   // a gateway named by its host name
			{
				link.Open();
				SOLNELIOSystemDiagnosticsConfirm diagnostics = new SOLNELIOSystemDiagnosticsConfirm();
				// Diagnostics report one gateway and two BBR entries, tagged BBR-A and BBR-B.
				diagnostics.SetBytes(link.Body(() => link.Client.YG_SystemDiagnostics_request(link.Session), 0xFE));
				Assert.Equal(1, diagnostics.NumberOfGateway);
				Assert.Equal(new[] { "BBR-A", "BBR-B" }, diagnostics.BBRDiagnostics.Select(b => SOLNELIOCommon.trim0(b.DeviceTag.Text)));

				SOLNELIOTimeServiceConfirm time = new SOLNELIOTimeServiceConfirm();
				time.SetBytes(link.Body(() => link.Client.YG_GetTime_request(link.Session, false), 0x89));
				// The first time read is above 2,000,000,000 seconds; after a request with true,
				// the next plain read is below 5.
				Assert.True(time.time.Second > 2000000000u);
				time.SetBytes(link.Body(() => link.Client.YG_GetTime_request(link.Session, true), 0x89));
				time.SetBytes(link.Body(() => link.Client.YG_GetTime_request(link.Session, false), 0x89));
				Assert.True(time.time.Second < 5);

				SOLNELIOLeaseConfirm lease = new SOLNELIOLeaseConfirm();
				// Subscribing needs a lease: the LeaseID from this confirm goes into the alert
				// subscription.
				lease.SetBytes(link.Body(() => link.Client.YG_Lease_request(link.Session, 0, 255, 1), 0x82));
				byte[] frame = link.Frame(() => link.Client.YG_AlertSubscription_request(link.Session, lease.LeaseID, true, true, SOLNELIOCommon.SOLNELIO_ALERT_CATEGORY_DEVICE), 0x93);
				YGAlertSubscriptionConfirm subscription = new YGAlertSubscriptionConfirm();
				// This confirm's SetBytes also takes the body length, which is the frame length
				// minus the 18 header bytes.
				subscription.SetBytes(frame.Skip(18).ToArray(), frame.Length - 18);
				Assert.Equal(0, subscription.Status);
				Assert.Equal(SOLNELIOCommon.SOLNELIO_ALERT_CATEGORY_DEVICE, subscription.Subscription.Single().category);
				YGAlertNotificationIndication alert = new YGAlertNotificationIndication();
				// After subscribing, an alert indication of type 0x54 arrives unasked, so nothing
				// is sent; it names LT-103 and carries one data byte, 5.
				alert.SetBytes(link.Body(null, 0x54));
				Assert.Equal("LT-103", Encoding.UTF8.GetString(alert.DeviceTag));
				Assert.Equal(new byte[] { 5 }, alert.Data);

				// A lease for FT-101's tag; its LeaseID is what ExecuteClientServer uses.
				lease.SetBytes(link.Body(() => link.Client.YG_Lease_request(link.Session, 0, 255, Tag("FT-101"), 6, 2), 0x82));
				SOLNELIOClientServerConfirm execute = new SOLNELIOClientServerConfirm();
				execute.SetBytes(link.Body(() => link.Client.ExecuteClientServer(link.Session, lease.LeaseID, 1, 1, new byte[] { 1 }), 0x8A));
				// The response's request type is 0x85, and bytes 1 to 5 of its data read S2.00.
				Assert.Equal(0x85, execute.GSResponseData.RequestType);
				Assert.Equal("S2.00", Encoding.UTF8.GetString(execute.GSResponseData.ResponseData, 1, 5));

				// With a publisher lease for FT101, publish frames of type 0x4B go to the
				// Published queue, and Frames holds none of them.
				lease.SetBytes(link.Body(() => link.Client.YG_Lease_request(link.Session, SOLNELIOCommon.LEASE_TYPE_PUBLISHER, 0, 0, FT101, 8, 3, false, 1), 0x82));
				Tool.Poll(() => { lock (link.Published) return link.Published.Count > 0; }, 10000);
				byte[] published = link.Published.Dequeue().responseData;
				Assert.Equal(0x4B, published[1]);
				// The four bytes after the 18-byte header, swapped by ByteSwap, equal the lease
				// ID.
				Assert.Equal(lease.LeaseID, ByteSwap.swap(BitConverter.ToUInt32(published, 18)));
				Assert.DoesNotContain(link.Frames, f => f[1] == 0x4B);
			}
		}

		[Fact]
		public void SplitFramesAreJoinedAndOtherVersionsDropped()
		{
			// Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
			TcpListener server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			ushort port = (ushort)((IPEndPoint)server.LocalEndpoint).Port;
			Thread serving = new Thread(() =>
			{
				// SOLNELIOClientSet makes two connections here: the first is accepted and closed,
				// and the second carries the frames.
				server.AcceptTcpClient().Close();   // the client's probe
				using (TcpClient peer = server.AcceptTcpClient())
				{
					// This is one frame of type 0x89 with an 11-byte zero body; a copy with
					// version 0x01 must be dropped.
					SOLNELIOCommonHeader header = new SOLNELIOCommonHeader() { Version = SOLNELIOCommon.SOLNELIO_VERSION, ServiceType = 0x89, DataSize = 11 };
					byte[] frame = header.GetBytes().Concat(new byte[11]).ToArray();
					header.Version = 0x01;
					byte[] other = header.GetBytes().Concat(new byte[11]).ToArray();
					NetworkStream stream = peer.GetStream();
					// The first 10 bytes are sent, then a 300 ms pause, then the rest, so the
					// receive must join the halves into one frame; the other-version frame
					// follows, then one more whole frame.
					stream.Write(frame, 0, 10);
					Thread.Sleep(300);
					stream.Write(frame, 10, frame.Length - 10);
					stream.Write(other, 0, other.Length);
					stream.Write(frame, 0, frame.Length);
					// This read returns only when the client closes, which keeps the connection
					// open until then.
					stream.Read(new byte[1], 0, 1);   // open until the client closes
				}
			});
			serving.Start();
			using (Link link = new Link(port))
			{
				// Exactly two 0x89 frames arrive and nothing else, and one SocketException report
				// is expected by then.
				link.Frame(null, 0x89);
				link.Frame(null, 0x89);
				Assert.Empty(link.Frames);
				Assert.Equal(new[] { (byte)SOLNELIOCommon.ExceptionFunction.SocketException }, link.Exceptions);
			}
			// The serving thread ends once the client has been closed.
			serving.Join();
			server.Stop();
		}

		[Fact]
		public void ASendThatTheGatewayResetsIsReported()
		{
			TcpListener server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			ushort port = (ushort)((IPEndPoint)server.LocalEndpoint).Port;
			Thread serving = new Thread(() =>
			{
				server.AcceptTcpClient().Close();   // the client's probe
				TcpClient peer = server.AcceptTcpClient();
				// Linger on with a zero timeout makes Close reset the connection instead of
				// closing it normally.
				peer.LingerState = new LingerOption(true, 0);
				peer.Close();   // a reset
			});
			serving.Start();
			SOLNELIOClient client = new SOLNELIOClient();
			List<byte> exceptions = new List<byte>();
			client.OnException += (s, e) => { lock (exceptions) exceptions.Add((byte)s); };
			Assert.True(client.SOLNELIOClientSet("127.0.0.1", port, 500, 500, null));
			// Joining first makes sure the reset has been sent before the first send.
			serving.Join();
			// No receive runs, so only the send can tell of the reset.
			Tool.Poll(() =>
			{
				// A send can still succeed locally before the reset is noticed, so requests repeat
				// until SocketSendError is reported, for up to 10 s.
				client.YG_Session_request(0, -1);
				lock (exceptions) return exceptions.Contains((byte)SOLNELIOCommon.ExceptionFunction.SocketSendError);
			}, 10000);
			client.Dispose();
			server.Stop();
		}

		[Fact]
		public void DisposeHoldsWhileTheEndedReceiveDropsTheSocket()
		{
			// Dispose's shutdown ends the pending receive, whose Disconnect report drops the
			// client's socket on another thread while Dispose is still closing it (as the tool's
			// Connect again does). The two meet now and then, so this runs many times.
			TcpListener server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			ushort port = (ushort)((IPEndPoint)server.LocalEndpoint).Port;
			List<TcpClient> peers = new List<TcpClient>();
			Thread accepting = new Thread(() =>
			{
				// Accepted clients are kept open; server.Stop later makes AcceptTcpClient throw,
				// which ends the loop.
				try { while (true) peers.Add(server.AcceptTcpClient()); }
				catch (SocketException) { }
			});
			accepting.Start();
			// This runs a thousand rounds of connect, start receiving and dispose; each Dispose
			// must not throw, and the client must then report that it is not connected.
			for (int i = 0; i < 1000; i++)
			{
				SOLNELIOClient client = new SOLNELIOClient();
				Assert.True(client.SOLNELIOClientSet("127.0.0.1", port, 500, 500, null));
				client.StartReadAsyncData();
				client.Dispose();
				Assert.False(client.IsConnect);
			}
			server.Stop();
			accepting.Join();
			// The peers are closed only after the accept thread has ended, so the list is no
			// longer being written.
			peers.ForEach(p => p.Close());
		}

		[Fact]
		public void CommonHelpersComputeAndDialogsOpen()
		{
			byte[] check = Encoding.ASCII.GetBytes("123456789");
			// For the input 123456789, 0xE3069283 is the known CRC-32C check value.
			Assert.Equal(0xE3069283u, SOLNELIOCommon.getCRC32(check, check.Length));
			byte[] message = new byte[8];
			// The value written by setCRC reads back with its bytes reversed: 0x11223344 gives
			// 0x44332211.
			SOLNELIOCommon.setCRC(message, 0x11223344);
			Assert.Equal(0x44332211u, SOLNELIOCommon.RecvCRC(message, 4));
			// Hex output is lower-case, either plain, space-separated, or 0x-prefixed for one
			// byte; FromHexString accepts mixed case.
			Assert.Equal("0aff", SOLNELIOCommon.ToHexString(new byte[] { 0x0A, 0xFF }));
			Assert.Equal("0a ff", SOLNELIOCommon.To16Strings(new byte[] { 0x0A, 0xFF }));
			Assert.Equal("0x0a", SOLNELIOCommon.convertbyte2hex(0x0A));
			Assert.Equal(new byte[] { 0x0A, 0xFF }, SOLNELIOCommon.FromHexString("0aFf"));
			// trim0 stops at the first zero byte, also for UTF-8 text with several bytes per
			// character; trimSpace stops at the first space.
			Assert.Equal("AB", SOLNELIOCommon.trim0(Encoding.ASCII.GetBytes("AB\0CD")));
			Assert.Equal("流量計", SOLNELIOCommon.trim0(Encoding.UTF8.GetBytes("流量計\0\0")));
			Assert.Equal("AB", SOLNELIOCommon.trimSpace("AB CD "));
			// DateTimeSecCorrection keeps a whole minute and moves any seconds up to the next
			// minute, carrying over into the next year: 10:15:01 becomes 10:16:00, and 23:59:30 on
			// 31 December becomes midnight on 1 January.
			Assert.Equal(new DateTime(2026, 12, 15, 10, 15, 0), SOLNELIOCommon.DateTimeSecCorrection(new DateTime(2026, 12, 15, 10, 15, 0)));
			Assert.Equal(new DateTime(2026, 12, 15, 10, 16, 0), SOLNELIOCommon.DateTimeSecCorrection(new DateTime(2026, 12, 15, 10, 15, 1)));
			Assert.Equal(new DateTime(2027, 1, 1, 0, 0, 0), SOLNELIOCommon.DateTimeSecCorrection(new DateTime(2026, 12, 31, 23, 59, 30)));

			// Each dialog opens with its title; closing it unanswered gives an empty path.
			List<string> titles = new List<string>();
			// This is written on the dialog thread and read only after Join.
			string[] chosen = null;
			Thread ui = new Thread(() =>
			{
				// The Windows Forms timer ticks on this STA thread inside each dialog's modal
				// loop, every 300 ms, recording the title of each open form and closing it.
				System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer() { Interval = 300 };
				closer.Tick += (s, e) =>
				{
					foreach (Form dialog in Application.OpenForms.Cast<Form>().ToArray())
					{
						titles.Add(dialog.Text);
						dialog.Close();
					}
				};
				closer.Start();
				// The three dialogs run one after another; saveCSVFile shows the fixed title
				// Select CSV File, while the others take the title they are given.
				chosen = new[] { SOLNELIOCommon.saveCSVFile("report"), SOLNELIOCommon.selectCSVFile("report.csv", "Pick a CSV"), SOLNELIOCommon.saveJpgFileInput("Save a picture") };
				closer.Stop();
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			// Join gives the thread 30 s, and all three dialogs closed unanswered return empty
			// strings.
			Assert.True(ui.Join(30000));
			Assert.Equal(new[] { "Select CSV File", "Pick a CSV", "Save a picture" }, titles);
			Assert.Equal(new[] { "", "", "" }, chosen);
		}
	}
}
