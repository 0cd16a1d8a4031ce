/*
 * The gateway address box. It is an ordinary text box, so it can be typed in on every platform;
 * MainForm reads and writes the dotted address through Text.
 */
using System.Windows.Forms;

namespace Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool
{
	/// <summary>
	/// IPアドレス入力コントロール
	/// </summary>
	public class IPAddressControl : TextBox
	{
	}
}
