/*
 * A column header cell that draws a checkbox and flips it when the header is clicked. Each click
 * raises OnCheckBoxClicked with the new state boxed as the sender, so a handler casts the sender
 * to bool. ChangeCheck sets the state from code without raising the event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool
{
	/// <summary>
	/// チェックボックス付きの列ヘッダセル
	/// </summary>
	public class DatagridViewCheckBoxHeaderCell : DataGridViewColumnHeaderCell
	{
		/// <summary>
		/// Current check state of the header box.
		/// </summary>
		private bool _isChecked = false;

		/// <summary>
		/// Raised after a click has flipped the state.
		/// </summary>
		public event CheckBoxClickedHandler OnCheckBoxClicked;

		public DatagridViewCheckBoxHeaderCell(bool isChecked)
		{
			_isChecked = isChecked;
		}

		/// <summary>
		/// Sets the state and repaints the header.
		/// </summary>
		public void ChangeCheck(bool isChecked)
		{
			_isChecked = isChecked;
			if (this.DataGridView != null)
			{
				this.DataGridView.InvalidateCell(this.ColumnIndex, -1);
			}
		}

		/// <summary>
		/// Paints the ordinary header, then the checkbox centred in it.
		/// </summary>
		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
			DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText,
			DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue,
				errorText, cellStyle, advancedBorderStyle, paintParts);

			Size boxSize = CheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.UncheckedNormal);
			Point location = new Point(cellBounds.X + (cellBounds.Width - boxSize.Width) / 2,
				cellBounds.Y + (cellBounds.Height - boxSize.Height) / 2);
			CheckBoxRenderer.DrawCheckBox(graphics, location,
				_isChecked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
		}

		/// <summary>
		/// A click anywhere on the header flips the state and tells the subscribers.
		/// </summary>
		protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
		{
			ChangeCheck(!_isChecked);
			if (OnCheckBoxClicked != null)
			{
				OnCheckBoxClicked(_isChecked, EventArgs.Empty);
			}
			base.OnMouseClick(e);
		}
	}
}
