/*
 * Declares the native layouts and event types for an IP address control: NmIPAddress mirrors a
 * field-change notification, with the Nmhdr header first and then the field index and its value,
 * and FieldChangedEventArgs carries that pair to FieldChangedHandler subscribers. IPField numbers
 * the four octets from zero.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool
{
	/// <summary>
	/// IPAdressコントロールのPreviewEventのパラメータを保持する構造体
	/// </summary>
	public struct NmIPAddress
	{
		/// <summary>
		/// Hdr must stay first so that Field and Value sit right after the header, as in the native
		/// notification.
		/// </summary>
		public Nmhdr Hdr;
		public int Field;
		public int Value;
	}
	
	/// <summary>
	/// NMHDR構造体
	/// </summary>
	public struct Nmhdr
	{
#pragma warning disable 169, 414
		/// <summary>
		/// These fields are never read; they hold the place of the sender handle and ID so that
		/// Code lands at its native offset.
		/// </summary>
		readonly IntPtr HWndFrom;
		readonly UIntPtr IdFrom;
#pragma warning restore 169, 414
		public int Code;
	}

	/// <summary>
	/// チェックボックスがクリックされた時のイベントデリゲート
	/// </summary>
	public delegate void CheckBoxClickedHandler(Object sender, EventArgs e);

	/// <summary>
	/// IPAddressコントロールのフィールド値が変更された時のイベントデリゲート
	/// </summary>
	public delegate void FieldChangedHandler(Object sender, FieldChangedEventArgs e);

	/// <summary>
	/// IPアドレスのフィールドの区別を示す列挙体
	/// </summary>
	public enum IPField
	{
		OctetOne = 0,
		OctetTwo,
		OctetThree,
		OctetFour
	}

	/// <summary>
	/// IPAdressのフィールド値が変更された時のイベントパラメータを格納したクラス
	/// </summary>
	public class FieldChangedEventArgs : EventArgs
	{
		private readonly int _field;
		private readonly int _value;
		
		public int Field
		{ get { return _field; } }
		
		public int Value
		{ get { return _value; } }
		
		public FieldChangedEventArgs(int field, int value)
		{
			_field = field;
			_value = value;
		}
	}
}
