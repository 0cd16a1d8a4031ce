/*
 * Shows the tool's message boxes in front of the window that asks, and returns the button the
 * user chose.
 */
using System.Windows.Forms;

namespace Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool
{
	/// <summary>
	/// メッセージボックス表示クラス
	/// </summary>
	public static class MsgBox
	{
		/// <summary>
		/// Modal to owner: the owner's window stays disabled until the box is closed.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(owner, text, caption, buttons, icon);
		}
	}
}
