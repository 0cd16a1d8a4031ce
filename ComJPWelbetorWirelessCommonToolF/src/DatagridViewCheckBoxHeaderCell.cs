/*
 * A column header cell that draws a checkbox and flips it when its column header is clicked (the
 * grid's ColumnHeaderMouseClick, which every platform's grid raises). Each click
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
		/// The grid whose header clicks the cell listens to.
		/// </summary>
		private DataGridView _grid = null;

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
		/// Follows the grid that the cell belongs to, for its header clicks.
		/// </summary>
		protected override void OnDataGridViewChanged()
		{
			base.OnDataGridViewChanged();
			if (_grid != null)
			{
				_grid.ColumnHeaderMouseClick -= Grid_ColumnHeaderMouseClick;
			}
			_grid = this.DataGridView;
			if (_grid != null)
			{
				_grid.ColumnHeaderMouseClick += Grid_ColumnHeaderMouseClick;
			}
		}

		/// <summary>
		/// A click anywhere on this column's header flips the state and tells the subscribers.
		/// </summary>
		private void Grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.ColumnIndex != this.ColumnIndex)
			{
				return;
			}
			ChangeCheck(!_isChecked);
			if (OnCheckBoxClicked != null)
			{
				OnCheckBoxClicked(_isChecked, EventArgs.Empty);
			}
		}
	}
}
