// Gateway connect, tag filter, select and sort, restart and disconnect, against the gateway
// stand-in, and the error paths they rest on.
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
	public class GatewayTests
	{
		/// <summary>
		/// The rows the header tick box checks; with LT-103, XT-104 and TT-105 they make the eight
		/// rows of a full connect.
		/// </summary>
		private static readonly string[] Selectable = { "FT-101", "RT-201", "PT-102", "IR-301", "ft-106" };

		[Fact]
		public void ConnectListsDevicesWithTheirDetails()
		{
			ToolProcess.Run(() =>
			{
				Tool.NewWorkFolder();
				using (StandIn gateway = StandIn.Gateway(StandIn.Data()))
				using (Tool tool = new Tool())
				{
					tool.ConnectGateway();
					Assert.Equal(Tool.R("TOOLSTATUS_CONNECTCOMPLETE"), tool.Status);
					Assert.Equal(Color.Turquoise, tool.UI(() => tool.Get<Button>("btnGatewayConnect").BackColor));
					Assert.Equal(8, tool.UI(() => tool.Grid.Rows.Count));

					int ft = tool.Row("FT-101");
					// The cells in column order, from the tick box and network ID through tag,
					// model, role, EUI64, radio and sensor revisions and energy left to an empty
					// status for a healthy device.
					Assert.Equal(new object[] { false, (ushort)12, "FT-101", "FWD-IO100", Tool.R("STRING_ROLE_IO"), "0011:2233:4455:0101", "R1.01", "S2.00", "300", "" },
						tool.UI(() => tool.Grid.Rows[ft].Cells.Cast<DataGridViewCell>().Select(c => c.Value).ToArray()));
					// Subnets walked through the topology: two hops through a router, and the other backbone.
					Assert.Equal((ushort)12, tool.Cell("NetworkID", tool.Row("PT-102")));
					Assert.Equal((ushort)34, tool.Cell("NetworkID", tool.Row("IR-301")));
					Assert.Equal(Tool.R("STRING_ROLE_ROUTER"), tool.Cell("DeviceRole", tool.Row("RT-201")));
					Assert.Equal(Tool.R("STRING_ROLE_IOROUTER"), tool.Cell("DeviceRole", tool.Row("IR-301")));

					int notJoined = tool.Row("LT-103");
					Assert.Equal(Color.Coral, tool.RowColor(notJoined));
					Assert.Equal(Tool.R("STATUS_NOT_JOIN"), tool.Cell("Status", notJoined));
					int unsupported = tool.Row("XT-104");
					Assert.Equal(Color.LightGray, tool.RowColor(unsupported));
					Assert.Equal(Tool.R("STATUS_NOTSUPPORTED"), tool.Cell("Status", unsupported));
					// A read that fails (the device has no battery attribute) marks its row.
					int noBattery = tool.Row("TT-105");
					Assert.Equal(Color.Coral, tool.RowColor(noBattery));
					Assert.Equal(Tool.R("STATUS_COMM_ERROR"), tool.Cell("Status", noBattery));
					tool.Exit();
				}
			});
		}

		[Fact]
		public void TagFilterIsCaseSensitiveAndOtherGatewayTypeTakesOtherAddressBytes()
		{
			ToolProcess.Run(() =>
			{
				Tool.NewWorkFolder();
				using (StandIn gateway = StandIn.Gateway(StandIn.Data()))
				using (Tool tool = new Tool())
				{
					// Gateway type 1 with the filter "FT" keeps FT-101 but drops ft-106, which
					// shows the filter is case sensitive.
					tool.ConnectGateway(1, "FT");
					Assert.Equal(new[] { "FT-101" }, tool.UI(() => tool.Grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["DeviceTag"].Value).ToArray()));
					// This gateway type takes the EUI64 from other address bytes: 0011:2233 lands
					// in the last two groups, not in the first two as in 0011:2233:4455:0101.
					Assert.Equal("0000:0000:0011:2233", tool.Cell("EUI64", 0));
					// Disconnects first, so the next connect with an empty filter brings all eight
					// rows back.
					tool.ClickAndWait("btnGatewayConnect");
					tool.ConnectGateway(1, "");
					Assert.Equal(8, tool.UI(() => tool.Grid.Rows.Count));
					tool.Exit();
				}
			});
		}

		[Fact]
		public void OnlySelectableRowsTickAndNumbersSortAsNumbers()
		{
			ToolProcess.Run(() =>
			{
				Tool.NewWorkFolder();
				using (StandIn gateway = StandIn.Gateway(StandIn.Data()))
				using (Tool tool = new Tool())
				{
					tool.ConnectGateway();
					// Rows that are not joined or not supported ignore the click, so the restart
					// button stays off.
					tool.ClickCell(0, tool.Row("LT-103"));
					tool.ClickCell(0, tool.Row("XT-104"));
					Assert.False((bool)tool.Cell("Check", tool.Row("LT-103")));
					Assert.False((bool)tool.Cell("Check", tool.Row("XT-104")));
					Assert.False(tool.Enabled("btnRestart"));

					tool.ClickCell(0, tool.Row("FT-101"));
					Assert.True((bool)tool.Cell("Check", tool.Row("FT-101")));
					Assert.True(tool.Enabled("btnRestart"));
					// A second click unticks the row; restart is enabled only while some row is
					// ticked.
					tool.ClickCell(0, tool.Row("FT-101"));
					Assert.False(tool.Enabled("btnRestart"));

					// The header ticks every selectable row, and only those.
					tool.ClickCell(0, -1);
					Assert.Equal(Selectable.OrderBy(t => t), tool.UI(() => tool.Grid.Rows.Cast<DataGridViewRow>().Where(r => (bool)r.Cells["Check"].Value).Select(r => (string)r.Cells["DeviceTag"].Value).OrderBy(t => t).ToArray()));
					Assert.True(tool.Enabled("btnRestart"));
					tool.ClickCell(0, -1);
					Assert.False(tool.UI(() => tool.Grid.Rows.Cast<DataGridViewRow>().Any(r => (bool)r.Cells["Check"].Value)));
					Assert.False(tool.Enabled("btnRestart"));

					// Numbers by value, the cells without one before them; text as text.
					Assert.Equal(new[] { "", "", "", "12", "180", "250", "300", "1000" }, tool.SortedBy("EnergyLeft", "EnergyLeft"));
					Assert.Equal(new[] { "12", "12", "12", "34", "34", "34", "34", "34" }, tool.SortedBy("NetworkID", "NetworkID"));
					string[] tags = tool.SortedBy("DeviceTag", "DeviceTag");
					// The tag column must match a current-culture sort of its own values, so
					// ft-106 sorts as text among the upper-case tags.
					Assert.Equal(tags.OrderBy(t => t, System.StringComparer.CurrentCulture), tags);
					tool.Exit();
				}
			});
		}

		[Fact]
		public void RestartWritesToTickedDevicesAndAsksTwiceForRouters()
		{
			ToolProcess.Run(() =>
			{
				Tool.NewWorkFolder();
				using (StandIn gateway = StandIn.Gateway(StandIn.Data()))
				using (Tool tool = new Tool())
				{
					tool.ConnectGateway();
					tool.ClickCell(0, tool.Row("FT-101"));
					tool.ClickCell(0, tool.Row("PT-102"));
					// Answer returns the message box's texts; index 1 is the message, first the
					// confirmation, then the completion.
					tool.Click("btnRestart");
					Assert.Equal(Tool.R("MSGBOX_MSG_AREYOUSURE_RESTART"), tool.Answer("OK")[1]);
					Assert.Equal(Tool.R("MSGBOX_MSG_RESTARTCOMPLETE"), tool.Answer("OK")[1]);
					gateway.WaitFor("restart: FT-101");
					gateway.WaitFor("restart: PT-102");
					Assert.Equal(Tool.R("STATUS_RESTART"), tool.Cell("Status", tool.Row("FT-101")));
					// After a restart no row stays ticked.
					Assert.False(tool.UI(() => tool.Grid.Rows.Cast<DataGridViewRow>().Any(r => (bool)r.Cells["Check"].Value)));

					// A router asks first whether its field devices may go down; Cancel stops there.
					tool.ClickCell(0, tool.Row("RT-201"));
					tool.Click("btnRestart");
					// Cancel on the router question ends the restart before any write.
					Assert.Equal(Tool.R("MSGBOX_MSG_IOROUTER_RESTART"), tool.Answer("Cancel")[1]);
					tool.Click("btnRestart");
					Assert.Equal(Tool.R("MSGBOX_MSG_IOROUTER_RESTART"), tool.Answer("OK")[1]);
					Assert.Equal(Tool.R("MSGBOX_MSG_AREYOUSURE_RESTART"), tool.Answer("OK")[1]);
					Assert.Equal(Tool.R("MSGBOX_MSG_RESTARTCOMPLETE"), tool.Answer("OK")[1]);
					gateway.WaitFor("restart: RT-201");
					// Three restarts, for FT-101, PT-102 and RT-201; the cancelled attempt added
					// none.
					Assert.Equal(3, gateway.Output.Split('\n').Count(l => l.StartsWith("restart:")));
					tool.Exit();
				}
			});
		}

		[Fact]
		public void ConnectAgainDisconnectsAndADroppedGatewayIsReported()
		{
			ToolProcess.Run(() =>
			{
				Tool.NewWorkFolder();
				using (StandIn gateway = StandIn.Gateway(StandIn.Data()))
				using (Tool tool = new Tool())
				{
					tool.ConnectGateway();
					// A second click disconnects: the grid empties and the button turns coral.
					tool.ClickAndWait("btnGatewayConnect");
					Assert.Equal(0, tool.UI(() => tool.Grid.Rows.Count));
					Assert.Equal(Tool.R("TOOLSTATUS_DISCONNECT"), tool.Status);
					Assert.Equal(Color.Coral, tool.UI(() => tool.Get<Button>("btnGatewayConnect").BackColor));

					tool.ConnectGateway();
					gateway.Dispose();
					tool.WaitUntil(() => tool.Get<ToolStripStatusLabel>("statusLabel").Text == Tool.R("TOOLSTATUS_CONNECTIONLOST"));
					Assert.Equal(Color.Red, tool.StatusColor);
					Assert.True(tool.Enabled("cmbConnectType") && tool.Enabled("btnGatewayConnect") && !tool.Enabled("btnRestart"));
					tool.Exit();
				}
			});
		}

		[Fact]
		public void NothingListeningRefusedSessionAndFailedLease()
		{
			ToolProcess.Run(() =>
			{
				Tool.NewWorkFolder();
				using (Tool tool = new Tool())
				{
					// Nothing is listening yet, so the connect fails and the grid stays disabled.
					tool.ConnectGateway();
					Assert.Equal(Tool.R("TOOLSTATUS_CANTCONNECT"), tool.Status);
					Assert.Equal(Color.Red, tool.StatusColor);
					Assert.True(tool.Enabled("cmbConnectType") && tool.Enabled("ipAddressControl") && !tool.Enabled("dgvDeviceList"));

					// With sessions=0 the gateway refuses the session: no rows, and the connect
					// controls are usable again.
					using (StandIn gateway = StandIn.Gateway(StandIn.Data("gateway sessions=0")))
					{
						tool.ConnectGateway();
						Assert.Equal(0, tool.UI(() => tool.Grid.Rows.Count));
						Assert.Equal(Color.Coral, tool.UI(() => tool.Get<Button>("btnGatewayConnect").BackColor));
						Assert.True(tool.Enabled("cmbConnectType"));
					}

					// The gateway grants two leases: the third joined device cannot be read.
					using (StandIn gateway = StandIn.Gateway(StandIn.Data("gateway sessions=1 leases=2")))
					{
						tool.ConnectGateway();
						// RT-201 still gets its model read, so it is covered by one of the two
						// leases.
						Assert.Equal("FWD-RT100", tool.Cell("Model", tool.Row("RT-201")));
						int third = tool.Row("PT-102");
						Assert.Equal(Color.Coral, tool.RowColor(third));
						Assert.Equal(Tool.R("STATUS_COMM_ERROR"), tool.Cell("Status", third));
						// A row whose read failed cannot be ticked.
						tool.ClickCell(0, third);
						Assert.False((bool)tool.Cell("Check", third));
					}

					// Two devices with one tag in one subnet end the connect: its client is let go,
					// so the gateway going down later is no longer this tool's.
					using (StandIn gateway = StandIn.Gateway(StandIn.Data(null, "device tag=FT-101 address=fd0000000000000000112233445501ff role=1 join=20 parent=BBR-A ident=0000000100000001 radio=R1.01 sensor=S2.00 battery=300")))
					{
						// The extra FT-101 entry duplicates a tag in one subnet, so the connect
						// ends with no rows.
						tool.ConnectGateway();
						Assert.Equal(0, tool.UI(() => tool.Grid.Rows.Count));
						gateway.Dispose();
						// Gives a lost-connection report time to appear; none should, since the
						// client was already let go.
						System.Threading.Thread.Sleep(2000);
						Assert.NotEqual(Tool.R("TOOLSTATUS_CONNECTIONLOST"), tool.Status);
					}
					tool.Exit();
				}
			});
		}
	}
}
