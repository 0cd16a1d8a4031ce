namespace Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnConnectIR = new System.Windows.Forms.Button();
            this.btnGatewayConnect = new System.Windows.Forms.Button();
            this.cmbConnectType = new System.Windows.Forms.ComboBox();
            this.textFilter = new System.Windows.Forms.TextBox();
            this.lblDeviceTagFilter = new System.Windows.Forms.Label();
            this.cmbGWType = new System.Windows.Forms.ComboBox();
            this.ipAddressControl = new IPAddressControl();
            this.cmbPortList = new System.Windows.Forms.ComboBox();
            this.btnRestart = new System.Windows.Forms.Button();
            this.dgvDeviceList = new System.Windows.Forms.DataGridView();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.menuStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDeviceList)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileFToolStripMenuItem,
            this.helpHToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(7, 2, 0, 2);
            this.menuStrip1.Size = new System.Drawing.Size(1070, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileFToolStripMenuItem
            // 
            this.fileFToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitXToolStripMenuItem});
            this.fileFToolStripMenuItem.Name = "fileFToolStripMenuItem";
            this.fileFToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
            this.fileFToolStripMenuItem.Text = "File(F)";
            // 
            // exitXToolStripMenuItem
            // 
            this.exitXToolStripMenuItem.Name = "exitXToolStripMenuItem";
            this.exitXToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
            this.exitXToolStripMenuItem.Text = "Exit(&X)";
            this.exitXToolStripMenuItem.Click += new System.EventHandler(this.ExitXToolStripMenuItem_Click);
            // 
            // helpHToolStripMenuItem
            // 
            this.helpHToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutAToolStripMenuItem});
            this.helpHToolStripMenuItem.Name = "helpHToolStripMenuItem";
            this.helpHToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.helpHToolStripMenuItem.Text = "Help(&H)";
            // 
            // aboutAToolStripMenuItem
            // 
            this.aboutAToolStripMenuItem.Name = "aboutAToolStripMenuItem";
            this.aboutAToolStripMenuItem.Size = new System.Drawing.Size(123, 22);
            this.aboutAToolStripMenuItem.Text = "About(&A)";
            this.aboutAToolStripMenuItem.Click += new System.EventHandler(this.AboutAToolStripMenuItem_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.btnConnectIR);
            this.groupBox1.Controls.Add(this.btnGatewayConnect);
            this.groupBox1.Controls.Add(this.cmbConnectType);
            this.groupBox1.Controls.Add(this.textFilter);
            this.groupBox1.Controls.Add(this.lblDeviceTagFilter);
            this.groupBox1.Controls.Add(this.cmbGWType);
            this.groupBox1.Controls.Add(this.ipAddressControl);
            this.groupBox1.Controls.Add(this.cmbPortList);
            this.groupBox1.Location = new System.Drawing.Point(4, 28);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox1.Size = new System.Drawing.Size(1062, 55);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // btnConnectIR
            // 
            this.btnConnectIR.Font = new System.Drawing.Font("メイリオ", 9F);
            this.btnConnectIR.Location = new System.Drawing.Point(488, 19);
            this.btnConnectIR.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnConnectIR.Name = "btnConnectIR";
            this.btnConnectIR.Size = new System.Drawing.Size(110, 25);
            this.btnConnectIR.TabIndex = 9;
            this.btnConnectIR.Text = "Connect";
            this.btnConnectIR.UseVisualStyleBackColor = true;
            this.btnConnectIR.Click += new System.EventHandler(this.BtnConnectIR_Click);
            // 
            // btnGatewayConnect
            // 
            this.btnGatewayConnect.Font = new System.Drawing.Font("メイリオ", 9F);
            this.btnGatewayConnect.Location = new System.Drawing.Point(602, 19);
            this.btnGatewayConnect.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnGatewayConnect.Name = "btnGatewayConnect";
            this.btnGatewayConnect.Size = new System.Drawing.Size(110, 25);
            this.btnGatewayConnect.TabIndex = 8;
            this.btnGatewayConnect.Text = "Connect";
            this.btnGatewayConnect.UseVisualStyleBackColor = true;
            this.btnGatewayConnect.Click += new System.EventHandler(this.BtnGWConnect_Click);
            // 
            // cmbConnectType
            // 
            this.cmbConnectType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbConnectType.FormattingEnabled = true;
            this.cmbConnectType.Items.AddRange(new object[] {
            "Gateway",
            "Infrared"});
            this.cmbConnectType.Location = new System.Drawing.Point(6, 19);
            this.cmbConnectType.Name = "cmbConnectType";
            this.cmbConnectType.Size = new System.Drawing.Size(100, 26);
            this.cmbConnectType.TabIndex = 1;
            this.cmbConnectType.SelectedIndexChanged += new System.EventHandler(this.CmbComm_SelectedIndexChanged);
            // 
            // textFilter
            // 
            this.textFilter.Location = new System.Drawing.Point(498, 19);
            this.textFilter.Name = "textFilter";
            this.textFilter.Size = new System.Drawing.Size(98, 25);
            this.textFilter.TabIndex = 4;
            // 
            // lblDeviceTagFilter
            // 
            this.lblDeviceTagFilter.AutoSize = true;
            this.lblDeviceTagFilter.Location = new System.Drawing.Point(391, 22);
            this.lblDeviceTagFilter.Name = "lblDeviceTagFilter";
            this.lblDeviceTagFilter.Size = new System.Drawing.Size(106, 18);
            this.lblDeviceTagFilter.TabIndex = 6;
            this.lblDeviceTagFilter.Text = "Device Tag Filter";
            // 
            // cmbGWType
            // 
            this.cmbGWType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbGWType.FormattingEnabled = true;
            this.cmbGWType.Location = new System.Drawing.Point(112, 19);
            this.cmbGWType.Name = "cmbGWType";
            this.cmbGWType.Size = new System.Drawing.Size(100, 26);
            this.cmbGWType.TabIndex = 2;
            // 
            // ipAddressControl
            // 
            this.ipAddressControl.Location = new System.Drawing.Point(218, 19);
            this.ipAddressControl.Name = "ipAddressControl";
            this.ipAddressControl.Size = new System.Drawing.Size(167, 25);
            this.ipAddressControl.TabIndex = 3;
            this.ipAddressControl.Text = "0.0.0.0";
            // 
            // cmbPortList
            // 
            this.cmbPortList.FormattingEnabled = true;
            this.cmbPortList.Location = new System.Drawing.Point(112, 19);
            this.cmbPortList.Name = "cmbPortList";
            this.cmbPortList.Size = new System.Drawing.Size(370, 26);
            this.cmbPortList.TabIndex = 5;
            // 
            // btnRestart
            // 
            this.btnRestart.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnRestart.Font = new System.Drawing.Font("メイリオ", 9F);
            this.btnRestart.Location = new System.Drawing.Point(468, 19);
            this.btnRestart.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnRestart.Name = "btnRestart";
            this.btnRestart.Size = new System.Drawing.Size(110, 25);
            this.btnRestart.TabIndex = 9;
            this.btnRestart.Text = "Device Restart";
            this.btnRestart.UseVisualStyleBackColor = true;
            this.btnRestart.Click += new System.EventHandler(this.BtnRestart_Click);
            // 
            // dgvDeviceList
            // 
            this.dgvDeviceList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvDeviceList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDeviceList.Location = new System.Drawing.Point(4, 90);
            this.dgvDeviceList.MultiSelect = false;
            this.dgvDeviceList.Name = "dgvDeviceList";
            this.dgvDeviceList.RowTemplate.Height = 21;
            this.dgvDeviceList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDeviceList.Size = new System.Drawing.Size(1062, 264);
            this.dgvDeviceList.TabIndex = 6;
            this.dgvDeviceList.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DgvList_CellClick);
            this.dgvDeviceList.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.DgvDeviceList_SortCompare);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 414);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1070, 22);
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(31, 17);
            this.statusLabel.Text = "        ";
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.btnRestart);
            this.groupBox2.Location = new System.Drawing.Point(4, 353);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(1062, 55);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1070, 436);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.dgvDeviceList);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "MainForm";
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.MainForm_Layout);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDeviceList)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpHToolStripMenuItem;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnRestart;
        private System.Windows.Forms.ToolStripMenuItem exitXToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutAToolStripMenuItem;
        private System.Windows.Forms.Button btnGatewayConnect;
        private System.Windows.Forms.DataGridView dgvDeviceList;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.ComboBox cmbGWType;
        private IPAddressControl ipAddressControl;
        private System.Windows.Forms.Label lblDeviceTagFilter;
        private System.Windows.Forms.TextBox textFilter;
        private System.Windows.Forms.ComboBox cmbPortList;
        private System.Windows.Forms.ComboBox cmbConnectType;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnConnectIR;
    }
}
