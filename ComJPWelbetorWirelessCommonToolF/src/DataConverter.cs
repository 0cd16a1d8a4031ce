/*
 * Turns the eight-byte identification number that a device reports (object 1, attribute 64)
 * into its model name, and tells whether the tool supports that device. The table below is the
 * list of supported devices: a number that is not listed is not supported.
 */
using System;
using System.Collections.Generic;

namespace Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool
{
	/// <summary>
	/// 機器識別番号の変換クラス
	/// </summary>
	public class DataConverter
	{
		/// <summary>
		/// Identification number, as sixteen upper-case hex digits, to model name.
		/// </summary>
		private static readonly Dictionary<string, string> _modelTable = new Dictionary<string, string>()
		{
			{ "0000000100000001", "FWD-IO100" },
			{ "0000000100000002", "FWD-IO200" },
			{ "0000000200000001", "FWD-RT100" },
			{ "0000000300000001", "FWD-IR100" },
		};

		/// <summary>
		/// The model name of a listed number; for any other number, its hex digits.
		/// </summary>
		public string IdentNo2ModelName(byte[] identNo)
		{
			string key = ToKey(identNo);
			string model;
			if (_modelTable.TryGetValue(key, out model))
			{
				return model;
			}
			return key;
		}

		/// <summary>
		/// True only for a number listed in the table.
		/// </summary>
		public bool CheckValidDevice(byte[] identNo)
		{
			return _modelTable.ContainsKey(ToKey(identNo));
		}

		private static string ToKey(byte[] identNo)
		{
			return BitConverter.ToString(identNo).Replace("-", string.Empty);
		}
	}
}
