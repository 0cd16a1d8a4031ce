/*
 * Mirrors the Win32 INITCOMMONCONTROLSEX layout: structure size first, then control class flags.
 */
namespace Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool
{
	/// <summary>
	/// ユーザーコントロールの初期化を行う構造体
	/// </summary>
	public struct InitCommonControlsEX
	{
		public int Size;
		public int Icc;
	}
}
