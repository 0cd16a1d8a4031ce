/*
 * Starts the main form only when no other process holds the named mutex; a second copy shows an
 * error and exits.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool.Properties;

namespace Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool
{
	static class Program
	{
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Mutex mt = new System.Threading.Mutex(false, "MYSOFTWARE_001");
			// A zero timeout returns at once, and false means the mutex is already owned
			// elsewhere.
			if (!mt.WaitOne(0, false))
			{
				MessageBox.Show(Resources.MSGBOX_MSG_NULTIPUL_LUNCH, Resources.MSGBOX_CAP_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				Application.Run(new MainForm());
			}
			// Keeps the mutex from being collected, and so released, while the window runs.
			GC.KeepAlive(mt);
				
		}
	}
}
