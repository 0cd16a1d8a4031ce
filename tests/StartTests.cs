// Start, settings, exit and about.
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool;
using Xunit;

namespace Tests
{
	/// <summary>
	/// SettingsComeBackAtNextStart shares one working folder across three runs so that the settings
	/// file carries over, while the other tests each make a fresh folder.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void StartShowsGatewayLayoutAndRefusesSecondStart()
		{
			ToolProcess.Run(() =>
			{
				Tool.NewWorkFolder();
				using (Tool tool = new Tool())
				{
					// At start the window shows the resource title, Gateway as connection type,
					// two gateway types, the ten grid columns in order, and the address and filter
					// with the port list hidden.
					Assert.Equal(Tool.R("APPLICATION_TITLE"), tool.UI(() => tool.Form.Text));
					Assert.Equal("Gateway", tool.UI(() => tool.Get<ComboBox>("cmbConnectType").Text));
					Assert.Equal(new[] { "YFGW410", "YFGW710" }, tool.UI(() => tool.Get<ComboBox>("cmbGWType").Items.Cast<string>().ToArray()));
					Assert.Equal(new[] { "Check", "NetworkID", "DeviceTag", "Model", "DeviceRole", "EUI64", "RadioRev", "SensorRev", "EnergyLeft", "Status" },
						tool.UI(() => tool.Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToArray()));
					Assert.True(tool.UI(() => tool.Get<Control>("ipAddressControl").Visible && tool.Get<Control>("textFilter").Visible && !tool.Get<Control>("cmbPortList").Visible));

					// Infrared re-lays the controls: the port list instead of address and filter.
					tool.Pick("cmbConnectType", 1);
					// Infrared shows the port list and its Connect button and hides the address,
					// and the grid holds one row.
					Assert.True(tool.UI(() => !tool.Get<Control>("ipAddressControl").Visible && tool.Get<Control>("cmbPortList").Visible && tool.Get<Control>("btnConnectIR").Visible));
					Assert.Equal(1, tool.UI(() => tool.Grid.Rows.Count));
					// Going back to Gateway brings the address and the gateway Connect button
					// back.
					tool.Pick("cmbConnectType", 0);
					Assert.True(tool.UI(() => tool.Get<Control>("ipAddressControl").Visible && tool.Get<Control>("btnGatewayConnect").Visible));

					// A second start while this one runs only says so.
					System.Threading.Thread second = Tool.StartMain();
					// The second Main only shows the multiple-start message; its thread ends
					// within 10 s, and one MainForm stays open.
					string[] box = tool.Answer("OK");
					Assert.Equal(Tool.R("MSGBOX_MSG_NULTIPUL_LUNCH"), box[1]);
					Assert.True(second.Join(10000));
					Assert.Single(tool.OpenForms().OfType<MainForm>());
					tool.Exit();
				}
			});
		}

		[Fact]
		public void SettingsComeBackAtNextStart()
		{
			// One working folder for the three starts: each process starts in it.
			Tool.NewWorkFolder();
			ToolProcess.Run(() =>
			{
				using (Tool tool = new Tool())
				{
					// No file yet: the resource defaults.
					Assert.Equal(Tool.R("STRING_DEFAULT_GATEWAY_IPADDRESS"), tool.UI(() => tool.Get<Control>("ipAddressControl").Text));
					// Index 1 is YFGW710; after Exit the typed address is in
					// ConnectionSetting.xml, and the next start shows both.
					tool.Pick("cmbGWType", 1);
					tool.UI(() => tool.Get<Control>("ipAddressControl").Text = "127.0.0.1");
					tool.Exit();
				}
				Assert.Contains("127.0.0.1", File.ReadAllText("ConnectionSetting.xml"));
			});
			ToolProcess.Run(() =>
			{
				using (Tool tool = new Tool())
				{
					// The second start reads back the address and the gateway type.
					Assert.Equal("127.0.0.1", tool.UI(() => tool.Get<Control>("ipAddressControl").Text));
					Assert.Equal("YFGW710", tool.UI(() => tool.Get<ComboBox>("cmbGWType").Text));
					tool.Exit();
				}
				// A truncated XML file is left for the third start, which falls back to the
				// resource default address.
				File.WriteAllText("ConnectionSetting.xml", "<CommunicationSettingData><IPAddress>");
			});
			ToolProcess.Run(() =>
			{
				using (Tool tool = new Tool())
				{
					Assert.Equal(Tool.R("STRING_DEFAULT_GATEWAY_IPADDRESS"), tool.UI(() => tool.Get<Control>("ipAddressControl").Text));
					tool.Exit();
				}
			});
		}

		[Fact]
		public void ExitAsksAndAboutShowsVersion()
		{
			ToolProcess.Run(() =>
			{
				Tool.NewWorkFolder();
				using (Tool tool = new Tool())
				{
					// Cancel on the exit question keeps the window visible; the box's caption and
					// text come from the resources.
					tool.Click("exitXToolStripMenuItem");
					string[] box = tool.Answer("Cancel");
					Assert.Equal(new[] { Tool.R("MSGBOX_CAP_APPEXIT"), Tool.R("MSGBOX_MSG_APPEXIT") }, box);
					Assert.True(tool.UI(() => tool.Form.Visible));

					tool.Click("aboutAToolStripMenuItem");
					tool.WaitUntil(() => Application.OpenForms.OfType<About>().Any());
					About about = tool.OpenForms().OfType<About>().Single();
					string[] texts = tool.UI(() => about.Controls.OfType<Label>().Select(l => l.Text).ToArray());
					Assert.Contains(Tool.R("APPLICATION_TITLE"), texts);
					Assert.Contains(Tool.R("APPLICATION_VERSION_TEXT") + " " + Application.ProductVersion, texts);
					// ProductVersion is the started program's: when the tool is started, its own version alone.
					Assert.Equal("1.0.0", typeof(MainForm).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion);
					Assert.Contains(Tool.R("APPLICATION_COPYRIGHT"), texts);
					Assert.NotNull(tool.UI(() => about.Controls.OfType<PictureBox>().Single().Image));
					// Its single button closes the About form, and the wait below confirms it is
					// gone.
					tool.UI(() => about.Controls.OfType<Button>().Single().PerformClick());
					tool.WaitUntil(() => !Application.OpenForms.OfType<About>().Any());
					tool.Exit();
				}
			});
		}
	}
}
