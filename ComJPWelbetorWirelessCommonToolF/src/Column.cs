/*
 * Names the device grid's columns in their display order. MainForm names each column after its
 * member and DgvDeviceList_SortCompare compares a column's index with the member's value, so the
 * order here must match the order in which InitialDataGridView_Gateway adds the columns.
 */
namespace Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool
{
	/// <summary>
	/// デバイス一覧の列
	/// </summary>
	public enum Column
	{
		Check = 0,
		NetworkID,
		DeviceTag,
		Model,
		DeviceRole,
		EUI64,
		RadioRev,
		SensorRev,
		EnergyLeft,
		Status
	}
}
