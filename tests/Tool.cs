// Drives the tool as Program.Main starts it, from the test's thread: it reads and works the
// window's controls on the window's own thread, clicks as a user does (a disabled or hidden
// control does not take the click) and answers the message boxes that the tool asks.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool;
using Xunit;

namespace Tests
{
	public sealed class Tool : IDisposable
	{
		private static readonly ResourceManager Strings = new ResourceManager(
			"Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool.Properties.Resources", typeof(MainForm).Assembly);

		private readonly Thread _ui;
		public MainForm Form;

		/// <summary>A string of the tool's resources.</summary>
		public static string R(string name)
		{
			return Strings.GetString(name);
		}

		/// <summary>A fresh working folder for the tool: its settings file and serial ports live there.</summary>
		public static string NewWorkFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "tooltest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			Directory.SetCurrentDirectory(folder);
			return folder;
		}

		public Tool()
		{
			_ui = StartMain();
			Poll(() => Application.OpenForms.OfType<MainForm>().Any(), 20000);
			Form = Application.OpenForms.OfType<MainForm>().First();
			WaitUntil(() => Get<ComboBox>("cmbGWType").Items.Count == 2);
		}

		/// <summary>Runs Program.Main on a thread of its own, as the program's main thread.</summary>
		public static Thread StartMain()
		{
			MethodInfo main = typeof(MainForm).Assembly.EntryPoint;
			Thread ui = new Thread(() => main.Invoke(null, null)) { IsBackground = true };
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			return ui;
		}

		public T Get<T>(string field)
		{
			return (T)typeof(MainForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
		}

		public T UI<T>(Func<T> read)
		{
			return (T)Form.Invoke(read);
		}

		public void UI(Action act)
		{
			Form.Invoke(act);
		}

		public DataGridView Grid { get { return Get<DataGridView>("dgvDeviceList"); } }
		public string Status { get { return UI(() => Get<ToolStripStatusLabel>("statusLabel").Text); } }
		public Color StatusColor { get { return UI(() => Get<ToolStripStatusLabel>("statusLabel").ForeColor); } }

		public object Cell(string column, int row)
		{
			return UI(() => Grid[column, row].Value);
		}

		public Color RowColor(int row)
		{
			return UI(() => Grid.Rows[row].DefaultCellStyle.BackColor);
		}

		/// <summary>The index of the row that shows a device tag.</summary>
		public int Row(string tag)
		{
			return UI(() => Enumerable.Range(0, Grid.Rows.Count).First(i => (string)Grid["DeviceTag", i].Value == tag));
		}

		public bool Enabled(string control)
		{
			return UI(() => Get<Control>(control).Enabled);
		}

		/// <summary>
		/// Clicks a button or menu item. The click runs on the window's thread and may ask; the
		/// event returned is set when its handler has returned.
		/// </summary>
		public ManualResetEvent Click(string field)
		{
			ManualResetEvent done = new ManualResetEvent(false);
			Form.BeginInvoke((Action)(() =>
			{
				try
				{
					object item = typeof(MainForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
					if (item is Button) ((Button)item).PerformClick();
					else ((ToolStripItem)item).PerformClick();
				}
				finally
				{
					done.Set();
				}
			}));
			return done;
		}

		/// <summary>Clicks and waits until the click has been handled.</summary>
		public void ClickAndWait(string field)
		{
			Assert.True(Click(field).WaitOne(60000), field + " did not return");
		}

		/// <summary>A click on a grid cell; row -1 is the column header.</summary>
		public void ClickCell(int column, int row)
		{
			Form.BeginInvoke((Action)(() =>
			{
				if (row < 0)
				{
					MethodInfo headerClick = typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
					headerClick.Invoke(Grid, new object[] { new DataGridViewCellMouseEventArgs(column, row, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
				}
				else
				{
					MethodInfo click = typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.Instance | BindingFlags.NonPublic);
					click.Invoke(Grid, new object[] { new DataGridViewCellEventArgs(column, row) });
				}
			}));
			Form.Invoke((Action)(() => { }));
		}

		/// <summary>
		/// The values of one column with the rows in the order that the grid's SortCompare event
		/// gives for another, as a header click sorts on Windows. (Mono's grid sorts with its own
		/// comparison and does not raise the event.)
		/// </summary>
		public string[] SortedBy(string column, string show)
		{
			return UI(() =>
			{
				DataGridViewColumn sortColumn = Grid.Columns[column];
				MethodInfo raise = typeof(DataGridView).GetMethod("OnSortCompare", BindingFlags.Instance | BindingFlags.NonPublic);
				System.Collections.Generic.List<int> order = new System.Collections.Generic.List<int>();
				for (int row = 0; row < Grid.Rows.Count; row++)
				{
					int at = order.FindIndex(other =>
					{
						DataGridViewSortCompareEventArgs e = new DataGridViewSortCompareEventArgs(sortColumn,
							Grid[sortColumn.Index, row].Value, Grid[sortColumn.Index, other].Value, row, other);
						raise.Invoke(Grid, new object[] { e });
						return e.SortResult < 0;
					});
					order.Insert(at < 0 ? order.Count : at, row);
				}
				return order.Select(row => Convert.ToString(Grid[show, row].Value)).ToArray();
			});
		}

		/// <summary>Picks an item of a drop-down list.</summary>
		public void Pick(string comboBox, int index)
		{
			UI(() => Get<ComboBox>(comboBox).SelectedIndex = index);
		}

		/// <summary>
		/// Waits for the tool's next message box, answers it with the named button and returns its
		/// caption and text.
		/// </summary>
		public string[] Answer(string button, int timeout = 30000)
		{
			Form box = null;
			WaitUntil(() => (box = OpenForms().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null, timeout);
			string[] shown = UI(() => new[] { box.Text, (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box) });
			UI(() => box.Controls.OfType<Button>().First(b => b.Text == button).PerformClick());
			Poll(() => HasLeft(box));
			return shown;
		}

		/// <summary>
		/// True once the window's thread has returned from the message box, or the answer has ended
		/// the program. Mono takes a box off the open forms before its modal loop ends, and that loop
		/// still runs what the test sends to the window: a click sent then would come while the tool
		/// is still inside the call that asked (busy, its buttons off).
		/// </summary>
		private bool HasLeft(Form box)
		{
			if (!_ui.IsAlive || !Form.IsHandleCreated)
			{
				return true;
			}
			IAsyncResult left = Form.BeginInvoke((Func<bool>)(() => !new StackTrace().GetFrames().Any(f => f.GetMethod().DeclaringType == box.GetType())
				|| Application.OpenForms.Cast<Form>().Any(f => f != box && f.GetType() == box.GetType())));
			while (!left.AsyncWaitHandle.WaitOne(100))
			{
				if (!_ui.IsAlive)
				{
					return true;
				}
			}
			return (bool)Form.EndInvoke(left);
		}

		public Form[] OpenForms()
		{
			return UI(() => Application.OpenForms.Cast<Form>().ToArray());
		}

		public void WaitUntil(Func<bool> condition, int timeout = 30000)
		{
			Poll(() => UI(condition), timeout);
		}

		public static void Poll(Func<bool> condition, int timeout = 30000)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(watch.ElapsedMilliseconds < timeout, "timed out waiting");
				Thread.Sleep(50);
			}
		}

		/// <summary>Gateway type, address and Connect, as a user sets them.</summary>
		public void ConnectGateway(int gatewayType = 0, string filter = "")
		{
			Pick("cmbGWType", gatewayType);
			UI(() => Get<Control>("ipAddressControl").Text = "127.0.0.1");
			UI(() => Get<Control>("textFilter").Text = filter);
			ClickAndWait("btnGatewayConnect");
		}

		/// <summary>File > Exit, answered OK; the program's main thread then ends.</summary>
		public void Exit()
		{
			Click("exitXToolStripMenuItem");
			Answer("OK");
			Assert.True(_ui.Join(20000), "the tool did not end");
		}

		public void Dispose()
		{
			if (_ui.IsAlive)
			{
				try
				{
					foreach (Form f in OpenForms().Where(f => f != Form)) UI(() => f.Close());
					UI(() => Application.Exit());
				}
				catch (Exception) { }
				_ui.Join(10000);
			}
		}
	}
}
