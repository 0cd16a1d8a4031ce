// Infrared connect, restart and disconnect, against the infrared device stand-in on a
// pseudo-terminal (COM3 in the working folder), and the error paths they rest on. The test host
// runs with the preload library of stubs/InfraredStandIn (see README), which lets Mono open the
// pseudo-terminal as a serial port.
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
	public class InfraredTests
	{
		/// <summary>Infrared chosen, COM3 listed from the WMI stand-in, Connect clicked.</summary>
		private static void ConnectInfrared(Tool tool)
		{
			// Index 1 of cmbConnectType is Infrared; picking it fills the port list, whose
			// selected entry must be COM3 before Connect is clicked.
			tool.Pick("cmbConnectType", 1);
			Assert.Equal("COM3 - Serial Port (COM3)", tool.UI(() => tool.Get<ComboBox>("cmbPortList").Text));
			// ClickAndWait blocks until the Connect handler has returned, so the grid and status
			// are final when the caller reads them.
			tool.ClickAndWait("btnConnectIR");
		}

		[Fact]
		public void ConnectRestartAndDisconnectOneDevice()
		{
			ToolProcess.Run(() =>
			{
				Tool.NewWorkFolder();
				string data = StandIn.Data();
				using (StandIn device = StandIn.Infrared(data, "FT-101"))
				using (Tool tool = new Tool())
				{
					ConnectInfrared(tool);
					Assert.Equal(Tool.R("TOOLSTATUS_CONNECTCOMPLETE"), tool.Status);
					// Row 0 in column order: checked, network ID 12, tag, model, role, EUI64 in
					// colon-separated groups of four hex digits, radio and sensor revisions,
					// energy 300 and an empty status.
					Assert.Equal(new object[] { true, "12", "FT-101", "FWD-IO100", Tool.R("STRING_ROLE_IO"), "0011:2233:4455:0101", "R1.01", "S2.00", "300", "" },
						tool.UI(() => tool.Grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value).ToArray()));
					// A supported device enables Restart and turns the Connect button turquoise.
					Assert.True(tool.Enabled("btnRestart"));
					Assert.Equal(Color.Turquoise, tool.UI(() => tool.Get<Button>("btnConnectIR").BackColor));

					tool.Click("btnRestart");
					// Restart asks first, where OK goes on, and then reports completion; element 1
					// of Answer's result is the box text.
					Assert.Equal(Tool.R("MSGBOX_MSG_AREYOUSURE_RESTART"), tool.Answer("OK")[1]);
					Assert.Equal(Tool.R("MSGBOX_MSG_RESTARTCOMPLETE"), tool.Answer("OK")[1]);
					device.WaitFor("restart: FT-101");

					// Another device on the port now: its EUI64 differs, and nothing is written.
					File.WriteAllText(data, File.ReadAllText(data).Replace("0011223344550101", "0011223344559999"));
					// With the EUI64 changed in the data file, the restart is confirmed but ends
					// in a device error, and the device output still holds exactly one restart
					// line.
					tool.Click("btnRestart");
					tool.Answer("OK");
					Assert.Equal(Tool.R("MSGBOX_MSG_DEVICEERROR"), tool.Answer("OK")[1]);
					Assert.Equal(1, device.Output.Split('\n').Count(l => l.StartsWith("restart:")));

					// A second Connect click disconnects: one row stays with every cell but Check
					// emptied, and the IrDA port is closed.
					tool.ClickAndWait("btnConnectIR");
					Assert.Equal(Tool.R("TOOLSTATUS_DISCONNECT"), tool.Status);
					Assert.Equal(1, tool.UI(() => tool.Grid.Rows.Count));
					Assert.True(tool.UI(() => tool.Grid.Rows[0].Cells.Cast<DataGridViewCell>().Skip(1).All(c => c.Value == null)));
					Assert.False(tool.UI(() => tool.Get<Com.JP.Welbetor.Wireless.Tool.IrDAComLib.IrDACommManager>("_IRComm").IsOpen));
					tool.Exit();
				}
			});
		}

		[Fact]
		public void RouterAsksTwiceAndUnsupportedDeviceIsGrey()
		{
			// IR-301 has the IO router role, so Restart warns about the router before the usual
			// confirmation; the third box is answered unread.
			ToolProcess.Run(() =>
			{
				Tool.NewWorkFolder();
				using (StandIn device = StandIn.Infrared(StandIn.Data(), "IR-301"))
				using (Tool tool = new Tool())
				{
					ConnectInfrared(tool);
					Assert.Equal(Tool.R("STRING_ROLE_IOROUTER"), tool.Cell("DeviceRole", 0));
					tool.Click("btnRestart");
					Assert.Equal(Tool.R("MSGBOX_MSG_IOROUTER_RESTART"), tool.Answer("OK")[1]);
					Assert.Equal(Tool.R("MSGBOX_MSG_AREYOUSURE_RESTART"), tool.Answer("OK")[1]);
					tool.Answer("OK");
					device.WaitFor("restart: IR-301");
					tool.ClickAndWait("btnConnectIR");
					tool.Exit();
				}
			});
			ToolProcess.Run(() =>
			{
				Tool.NewWorkFolder();
				using (StandIn device = StandIn.Infrared(StandIn.Data(), "XT-104"))
				using (Tool tool = new Tool())
				{
					ConnectInfrared(tool);
					// An unsupported device gets a light grey row and a not-supported status,
					// still shows its radio revision R1.00, and Restart stays disabled.
					Assert.Equal(Color.LightGray, tool.RowColor(0));
					Assert.Equal(Tool.R("STATUS_NOTSUPPORTED"), tool.Cell("Status", 0));
					Assert.Equal("R1.00", tool.Cell("RadioRev", 0));
					Assert.Equal(Tool.R("TOOLSTATUS_NOTSUPPORTED"), tool.Status);
					Assert.False(tool.Enabled("btnRestart"));
					tool.Exit();
				}
			});
		}

		[Fact]
		public void FailedReadAndSilentPortCloseThePort()
		{
			ToolProcess.Run(() =>
			{
				Tool.NewWorkFolder();
				using (StandIn device = StandIn.Infrared(StandIn.Data(), "TT-105"))
				using (Tool tool = new Tool())
				{
					ConnectInfrared(tool);
					// TT-105's energy reading fails: that cell shows (Error) while sensor revision
					// S2.00 is still read, the row is coral, the status is a connect error and the
					// port is closed again.
					Assert.Equal("(Error)", tool.Cell("EnergyLeft", 0));
					Assert.Equal("S2.00", tool.Cell("SensorRev", 0));
					Assert.Equal(Color.Coral, tool.RowColor(0));
					Assert.Equal(Tool.R("TOOLSTATUS_CONNECTERROR"), tool.Status);
					Assert.False(tool.UI(() => tool.Get<Com.JP.Welbetor.Wireless.Tool.IrDAComLib.IrDACommManager>("_IRComm").IsOpen));
					tool.Exit();
				}
			});
			ToolProcess.Run(() =>
			{
				Tool.NewWorkFolder();
				// A port where no device answers. While the tool waits, About and Exit do nothing.
				using (StandIn nothing = StandIn.Infrared(null, null))
				using (Tool tool = new Tool())
				{
					tool.Pick("cmbConnectType", 1);
					// Click is used without waiting, because the handler stays busy while no
					// device answers; the returned event is set when it has returned.
					System.Threading.ManualResetEvent connected = tool.Click("btnConnectIR");
					// _IsConnetingOrRestarting is read by reflection on the window's thread; once
					// it is true, the menu clicks below land while the connect is still running.
					tool.WaitUntil(() => (bool)typeof(Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool.MainForm)
						.GetField("_IsConnetingOrRestarting", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(tool.Form));
					tool.ClickAndWait("aboutAToolStripMenuItem");
					tool.ClickAndWait("exitXToolStripMenuItem");
					// Neither About nor Exit opened a form or ended the tool: the main window is
					// the only open form.
					Assert.Single(tool.OpenForms());
					// The connect gives up within 30 s, leaving (Error) in the NetworkID cell, a
					// coral row and a red connect-error status.
					Assert.True(connected.WaitOne(30000));
					Assert.Equal("(Error)", tool.Cell("NetworkID", 0));
					Assert.Equal(Color.Coral, tool.RowColor(0));
					Assert.Equal(Tool.R("TOOLSTATUS_CONNECTERROR"), tool.Status);
					Assert.Equal(Color.Red, tool.StatusColor);
					tool.Exit();
				}
			});
		}
	}
}
