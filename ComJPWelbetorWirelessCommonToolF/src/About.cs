/*
 * The version window: the logo, the tool's title, its version and the copyright, closed with OK.
 */
using System.Drawing;
using System.Windows.Forms;
using Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool.Properties;

namespace Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool
{
	/// <summary>
	/// バージョン情報画面
	/// </summary>
	public class About : Form
	{
		/// <summary>
		/// The constructor builds every control in code and sets each Location by hand, so moving
		/// or resizing one control can mean moving the ones beside it.
		/// </summary>
		public About()
		{
			PictureBox logo = new PictureBox()
			{
				Image = Resources.Clr72b1,
				Location = new Point(12, 12),
				Size = new Size(72, 72),
				SizeMode = PictureBoxSizeMode.Zoom,
				Name = "pictureLogo"
			};
			// The three labels start at x 96, which is to the right of the 72-pixel logo at x 12,
			// and AutoSize lets a longer title or version widen them.
			Label title = new Label() { Text = Resources.APPLICATION_TITLE, Location = new Point(96, 12), AutoSize = true, Name = "lblTitle" };
			Label version = new Label() { Text = Resources.APPLICATION_VERSION_TEXT + " " + Application.ProductVersion, Location = new Point(96, 40), AutoSize = true, Name = "lblVersion" };
			Label copyright = new Label() { Text = Resources.APPLICATION_COPYRIGHT, Location = new Point(96, 68), AutoSize = true, Name = "lblCopyright" };
			// Setting DialogResult to OK makes a click close a form shown with ShowDialog and
			// return OK to the caller.
			Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(330, 100), Name = "btnOK" };

			this.Text = Resources.APPLICATION_TITLE;
			this.Icon = Resources.app;
			this.Font = new Font("メイリオ", 9F);
			this.ClientSize = new Size(420, 136);
			// FixedDialog, together with the two boxes set to false below, keeps the window at 420
			// by 136.
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			// AcceptButton makes Enter act as a click on OK.
			this.AcceptButton = ok;
			this.Controls.AddRange(new Control[] { logo, title, version, copyright, ok });
		}
	}
}
