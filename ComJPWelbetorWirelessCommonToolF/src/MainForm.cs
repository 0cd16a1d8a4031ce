/*
 * Drives a window that lists field wireless devices and restarts the chosen ones, either through a
 * gateway client that exchanges request and confirm messages, or through an infrared port manager
 * that answers reads and writes directly. Every gateway step follows one pattern: set the shared
 * volatile _requestFlag to Waiting, start the one-shot response timer, send, then spin with Sleep
 * and DoEvents until a confirm handler, the timer or a lost connection changes the flag. Row
 * background colors double as device state. The busy flag and disabled controls keep re-entrant
 * clicks out while those loops pump messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net;
using Com.JP.Welbetor.Wireless.Tool.LanmeZo;
using Com.JP.Welbetor.Wireless.Tool.IrDAComLib;
using System.Timers;
using System.IO.Ports;
using Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool.Properties;

namespace Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool
{
    public partial class MainForm : Form
    {
        #region constant

        #region window control constant
        
        /// <summary>
        /// interception of closing form
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;

        /// <summary>
        /// closing form
        /// </summary>
        private const long SC_CLOSE = 0xF060L;

        /// <summary>
        /// show screen saver
        /// </summary>
        private const int SC_SCREENSAVE = 0xF140;

        /// <summary>
        /// sleep PC
        /// </summary>
        private const int SC_MONITORPOWER = 0xF170;

        #endregion

        #region SOLNELIOCommon data


        /// <summary>
        /// Session retry time (millisecond).
        /// </summary>
        public const int retryTime = 120000;

        #endregion SOLNELIOCommon data

        #region SOLNELIOService data

        /// <summary>
        /// Header structure for command code completion
        /// </summary>
        private const Int16 CB = 0;

        /// <summary>
        /// Session keepalive interval
        /// 255 seconds
        /// </summary>
        private const Byte StaleLimit = 255;

        #endregion SOLNELIOService data

        #endregion

        #region enum

        /// <summary>
        /// Communication type
        /// </summary>
        private enum EnumConnectType : int
        {
            Non = 0,
            /// <summary>
            /// Each combo item index is this value minus one: Gateway is item 0 and Infrared item
            /// 1, and CmbComm_SelectedIndexChanged relies on that mapping.
            /// </summary>
            Gateway = 1,
            Infrared = 2,
        }

        /// <summary>
        /// Mode of window object (Gateway)
        /// </summary>
        private enum EnumControl : int
        {
            /// <summary>
            /// Each mode is a fixed enable pattern applied by GWFormButtonControl. Initial2 differs
            /// from Initial by locking every input except the connect button, which stays live so
            /// the same button can end a session that is being opened.
            /// </summary>
            AllOff = 0,
            Initial = 1,
            Initial2 = 2,
            /// <summary>
            /// Connected enables the grid but still keeps Restart off; CellClick and the header
            /// checkbox turn it on once at least one selectable row is ticked.
            /// </summary>
            Connected = 3,
        }

        /// <summary>
        /// Mode of window object (Infrared)
        /// </summary>
        private enum EnumIRControl : int
        {
            /// <summary>
            /// AllOff is set at the start of every infrared connect or disconnect, because
            /// OutMessage pumps messages and would otherwise let clicks land while the port is
            /// being opened or closed.
            /// </summary>
            AllOff = 0,
            Initial = 1,
            Connected = 2,
        }

        /// <summary>
        /// Result of infrared attribute acquisition
        /// </summary>
        private enum EnumInfraredStatus : int
        {
            /// <summary>
            /// These are the outcomes of GetandSetIRAttribute. BtnIRConnect_Click paints the single
            /// row in the default color, Coral or LightGray for them, in that order.
            /// </summary>
            Success = 0,
            AttributeError = 1,
            NotSupported = 2,
        }

        /// <summary>
        /// State of request
        /// </summary>
        private enum EnumRequestFlag : int
        {
            /// <summary>
            /// Waiting is the only value the wait loops spin on. Every other value ends a loop, and
            /// callers count only NormalEnd as success.
            /// </summary>
            Waiting = 0,
            NormalEnd = 1,
            AbnormalEnd = 2,
            /// <summary>
            /// Timeout is written by the response timer's thread. The lease and client/server
            /// confirm handlers check for it and drop replies that arrive late, so a slow answer
            /// cannot overwrite a result the caller has already given up on.
            /// </summary>
            Timeout = 3,
            /// <summary>
            /// SFCError is set when a client/server confirm for the current transaction carries a
            /// nonzero service feedback code (for writes, one other than 34). Callers treat it like
            /// any other failure.
            /// </summary>
            SFCError = 4,
        }

        /// <summary>
        /// Valid info of device
        /// </summary>
        private enum EnumStatus : int
        {
            /// <summary>
            /// GWInitialDeviceDisp gives each joined device Non and each device whose JoinStatus is
            /// not 20 NotJoin. Restart paths skip NotJoin entries.
            /// </summary>
            Non = 0,
            NotJoin = 1,
            Applied = 2,
            NotTarget = 3,
        }

        #endregion
        
        #region private property

        /// <summary>
        /// Session timer
        /// </summary>
        private static System.Timers.Timer _responseTimer = new System.Timers.Timer();

        /// <summary>
        /// Blink timer while communicating
        /// </summary>
        private static System.Timers.Timer _messageTimer = new System.Timers.Timer();

        /// <summary>
        /// SOLNELIO API Class
        /// </summary>
        private SOLNELIOClient _YGSAPper;

        /// <summary>
        /// Received data from device
        /// </summary>
        public Queue<PublishResponseClass> _publishQueue = new Queue<PublishResponseClass>();

        /// <summary>
        /// Gateway Device list with network
        /// </summary>
        private SOLNELIODeviceListReportConfirm _deviceList = new SOLNELIODeviceListReportConfirm();

        /// <summary>
        /// Gateway Topology list
        /// </summary>
        private YGTopologyReportConfirm _topologyReport = new YGTopologyReportConfirm();

        /// <summary>
        /// Convert Class
        /// </summary>
        private DataConverter _DataConv = new DataConverter();

        /// <summary>
        /// flag if connecting
        /// </summary>
        private bool _isGWConnect = false;

        /// <summary>
        /// Flag whether session has been established
        /// </summary>
        private bool _isSession = false;

        /// <summary>
        /// Session ID
        /// </summary>
        private uint _sessionID = 0;

        /// <summary>
        /// Transaction ID of the awaited request. It is set from the client before the request
        /// is sent: the confirm is checked on the socket thread and can come before the request
        /// method returns.
        /// </summary>
        private uint _transactionID = 0;

        /// <summary>
        /// leaseID of retrieved data
        /// </summary>
        private uint _responseLeaseID = 0;

        /// <summary>
        /// Ipaddress of Gateway
        /// </summary>
        private string _ipAddress = Resources.STRING_DEFAULT_GATEWAY_IPADDRESS;

        /// <summary>
        /// Gateway Type
        /// </summary>
        private string _gatewayType = Resources.STRING_DEFAULT_GATEWAY_TYPE;

        /// <summary>
        /// Response Flag
        /// </summary>
        private volatile EnumRequestFlag _requestFlag = EnumRequestFlag.NormalEnd;

        /// <summary>
        /// Device list
        /// </summary>
        private List<SOLNELIODevice> _deviceInfoList = new List<SOLNELIODevice>();

        /// <summary>
        /// Valid info of device list [0: Non 1: notJoin 2: applied 3: notTarget]
        /// </summary>
        private EnumStatus[] _validDevice = new EnumStatus[0];

        /// <summary>
        /// LeaseID of device [0: none]
        /// </summary>
        private uint[] _leaseID = new uint[0];

        /// <summary>
        /// Default color of DataGridView background
        /// </summary>
        private Color _defaultBackColor = Color.Coral;

        /// <summary>
        /// Default color of DataGridView foreground
        /// </summary>
        private Color _defaultForeColor = Color.Black;

        /// <summary>
        /// Temporary storage for ClientServer data
        /// </summary>
        private SOLNELIOClientServerConfirm _tempReadBody = new SOLNELIOClientServerConfirm();

        /// <summary>
        /// Temporary storage for ClientServerWrite data
        /// </summary>
        private SOLNELIOClientServerConfirmWrite _tempWriteBody = new SOLNELIOClientServerConfirmWrite();

        /// <summary>
        /// reader/writer of settingFile
        /// </summary>
        private SettingXMLReaderWriter _settingXML = new SettingXMLReaderWriter();

        /// <summary>
        /// Connection Setting
        /// </summary>
        private CommunicationSettingData _commSetting = new CommunicationSettingData();

        /// <summary>
        /// Serial Port list
        /// </summary>
        private List<string> portName = new List<string>();
        /// <summary>
        /// Filled in step with portName by GetSerialPortNameAndDetail, so index i of both lists and
        /// item i of cmbPortList describe the same port. BtnIRConnect_Click maps the selected combo
        /// index straight back into portName.
        /// </summary>
        private List<string> portDetail = new List<string>();

        /// <summary>
        /// Communication Type
        /// 1:Gateway 2:InfraredDevice
        /// </summary>
        private EnumConnectType _connectType = EnumConnectType.Gateway;

        /// <summary>
        /// Flag of IR Connection
        /// </summary>
        private bool _isInfraredConnect = false;

        /// <summary>
        /// Communication Class with Infrared Device
        /// </summary>
        private IrDACommManager _IRComm = null;

        /// <summary>
        /// Dictionary of display and data list
        /// </summary>
        private Dictionary<string, int> _IndexDict = new Dictionary<string, int>();

        /// <summary>
        /// Flag whether connect or restart
        /// </summary>
        private volatile bool _IsConnetingOrRestarting = false;

        /// <summary>
        /// EUI64 saved when connecting
        /// </summary>
        private byte[] _saveEUI64 = new byte[0];

        /// <summary>
        /// Gateway Port Numer (fixed number)
        /// </summary>
        private ushort _portNo = 4902;

        /// <summary>
        /// Gateway Communication Confirm Recive TimeOut (fixed number)
        /// </summary>
        private ushort _recvTimeout = 500;

        /// <summary>
        /// Gateway Communication Confirm Send TimeOut (fixed number)
        /// </summary>
        private ushort _sendTimeout = 500;

        /// <summary>
        /// Last Message
        /// </summary>
        private string _messageText = string.Empty;

        /// <summary>
        /// Message Display ON/OFF
        /// </summary>
        private bool _messageON = false;

        #endregion

        #region delegate

        /// <summary>
        /// delegate for connecting to gateway
        /// </summary>
        /// <param name="ipAddress">target IPaddress</param>
        /// <param name="portNo">target port Number</param>
        /// <param name="recvTimeout">timeout value</param>
        /// <param name="sendTimeout">timeout value</param>
        private delegate bool ConnectGWDelegete(string ipAddress, ushort portNo, ushort recvTimeout, ushort sendTimeout);

        /// <summary>
        /// delegate for change mode of window object
        /// </summary>
        /// <param name="mode">mode of window object</param>
        private delegate void GWFormButtonControlDelegate(EnumControl mode);

        /// <summary>
        /// delegate for change mode of window object
        /// </summary>
        /// <param name="mode">mode of window object</param>
        private delegate void IRFormButtonControlDelegate(EnumIRControl mode);

        /// <summary>
        /// delegate for Display last message
        /// </summary>
        /// <param name="message">message</param>
        private delegate void messageLabelDelegate(string message);
        
        /// <summary>
        /// delegate for change color of last message
        /// </summary>
        /// <param name="cColor">Color of message</param>
        private delegate void changeLabelColorDelegate(Color cColor);

        /// <summary>
        /// delegate for change color of connect button
        /// </summary>
        /// <param name="connect">connect or not</param>
        private delegate void changeColorConnectButtonDelegate(bool connect);

        /// <summary>
        /// delegate for restart device
        /// </summary>
        /// <param name="recvDeviceList">List of Device</param>
        private delegate void startRestartDelegate(SOLNELIODeviceListReportConfirm recvDeviceList);

        #endregion

        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        public MainForm()
        {
            // InitializeComponent must come first, because InitializeApplication sets the
            // selection, colors and visibility of controls that the designer code creates.
            InitializeComponent();
            InitializeApplication();
        }

        #endregion

        #region event

        /// <summary>
        /// while starting application
        /// </summary>
        private void InitializeApplication()
        {
            _connectType = EnumConnectType.Gateway;
            // Moving SelectedIndex from its initial -1 to 0 raises CmbComm_SelectedIndexChanged,
            // which already applies the gateway layout and clears the grid before the rest of this
            // setup runs.
            cmbConnectType.SelectedIndex = 0;

            // One-shot: each wait loop starts the timer before sending and stops it after the
            // loop. An interval that runs out (120000 ms, two minutes) fires once and turns a
            // still-pending request into Timeout.
            _responseTimer.AutoReset = false;
            _responseTimer.Interval = retryTime;
            // No SynchronizingObject is set, so Elapsed runs on a thread-pool thread. That is why
            // its handler only writes the volatile _requestFlag and touches no controls.
            _responseTimer.Elapsed += new ElapsedEventHandler(_ResponseTimer_Elapsed);
            _responseTimer.Stop();

            // Auto-resetting 500 ms ticks until MessageBlink(false). Each tick toggles the status
            // label between the last message and blank, so one on/off cycle takes one second.
            _messageTimer.AutoReset = true;
            _messageTimer.Interval = 500;
            _messageTimer.Elapsed += new ElapsedEventHandler(_messageTimer_Elapsed);
            _messageTimer.Stop();

            // Coral marks a connect button as disconnected. The Change...ColorConnectButton(true)
            // calls switch it to Turquoise once a link is up.
            ChangeGatewayColorConnectButton(false);
            ChangeIRColorConnectButton(false);
            _connectType = EnumConnectType.Gateway;
            ConnetTypeControlSetting(EnumConnectType.Gateway);
            // Starting with the busy flag clear lets ExitApplication and the About menu act
            // straight away.
            _IsConnetingOrRestarting = false;
        }

        /// <summary>
        /// intercept of closing form
        /// </summary>
        /// <param name="m"></param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Windows uses the low four bits of a WM_SYSCOMMAND wParam internally, so they are
            // masked off before comparing with the commands. SC_CLOSE catches the title-bar
            // close, Alt+F4 and the system menu close.
            long command = m.WParam.ToInt64() & 0xFFF0L;
            if (m.Msg == WM_SYSCOMMAND && command == SC_CLOSE)
            {
                // when closing form
                if (!ExitApplication())
                {
                    // Returning without base.WndProc swallows the close request. This happens
                    // while a connect or restart is running, or when the user cancels the exit
                    // dialog.
                    return;
                }
            }
            else if (m.Msg == WM_SYSCOMMAND && (command == SC_SCREENSAVE || command == SC_MONITORPOWER))
            {
                // The screen-saver and monitor-power commands are dropped here and never reach
                // default handling.
                return;
            }

            // All other messages, and a close the user confirmed, go on to normal window
            // processing.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Exit menu
        /// </summary>
        private void ExitXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The return value is not needed here: ExitApplication already calls Application.Exit
            // when the user confirms, and does nothing otherwise.
            ExitApplication();
        }

        /// <summary>
        /// Change connect type
        /// </summary>
        private void CmbComm_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox cbox = (ComboBox)sender;

            // (int)EnumConnectType.Gateway - 1 is 0, the first combo item. Any other index (1 for
            // Infrared) takes the else branch.
            if (cbox.SelectedIndex == (int)(EnumConnectType.Gateway) - 1)
            {
                // Gateway
                _connectType = EnumConnectType.Gateway;
                ConnetTypeControlSetting(EnumConnectType.Gateway);
                // Only rows are cleared. The gateway and infrared modes share the column set built
                // by InitialDataGridView_Gateway.
                dgvDeviceList.Rows.Clear();
            }
            else
            {
                // Infrared
                _connectType = EnumConnectType.Infrared;
                ConnetTypeControlSetting(EnumConnectType.Infrared);
                // The port list is re-enumerated each time infrared is chosen, so adapters plugged
                // in after start-up appear. InitialDataGridView_IR then leaves one unchecked row
                // for the single device.
                SetIRPortComboBox();
                InitialDataGridView_IR();
            }

            // Clears the status text left over from the previous mode.
            OutMessage(string.Empty);
        }

        /// <summary>
        /// Call function corresponding connect tool by clicked connect button
        /// </summary>
        private void BtnConnectIR_Click(object sender, EventArgs e)
        {
            // The IR button is visible only in infrared mode, but this check still keeps a click
            // from reaching the IR connect code while gateway mode is active.
            if (_connectType == EnumConnectType.Gateway)
            {
                return;
            }
            else
            {
                BtnIRConnect_Click(sender, e);
            }
        }

        /// <summary>
        /// Call function corresponding connect tool by clicked connect button
        /// </summary>
        private void BtnGWConnect_Click(object sender, EventArgs e)
        {
            // Mirror of the IR button check: in infrared mode the gateway connect logic never
            // runs.
            if (_connectType == EnumConnectType.Infrared)
            {
                return;
            }
            else
            {
                #region safety code

                try
                {
                    #endregion

                    // Initial2 locks the address, type, filter and mode selectors for the whole
                    // attempt. The connect button stays enabled as the way out.
                    GWFormButtonControl(EnumControl.Initial2);
                    ChangeLabelColor(_defaultForeColor);
                    OutMessage(string.Empty);

                    // Pumps pending messages so the disabled controls and the cleared status
                    // repaint before the blocking connect starts.
                    Application.DoEvents();

                    // One button toggles: with no connection the block below connects; otherwise
                    // the else branch disconnects.
                    if (!_isGWConnect)
                    {
                        // Nothing to connect
                        #region connect

                        _IsConnetingOrRestarting = true;

                        // Blinking starts on an empty message. Later OutMessage calls from
                        // GWInitialDisp supply the text that blinks.
                        MessageBlink(true);

                        // Values are read from the controls at click time. _gatewayType also picks
                        // the protocol version in ConnectGW and the EUI64 byte offsets in
                        // GWInitialDeviceDisp.
                        _ipAddress = ipAddressControl.Text;
                        _gatewayType = cmbGWType.Text;

                        // ConnectGW returns false when client setup fails or throws. In both cases
                        // the client is already disposed and nulled, and the else branch resets
                        // state and controls.
                        if (ConnectGW(_ipAddress, _portNo, _recvTimeout, _sendTimeout))
                        {
                            _isGWConnect = true;

                            // Send Session request
                            _sessionID = SOLNELIOCommon.SOLNELIO_SESSION_ID_CREATE;
                            // The session is requested with ID 0. CheckSessionConfirm stores the
                            // ID the gateway assigns, and every later request passes it.
                            _requestFlag = EnumRequestFlag.Waiting;
                            _responseTimer.Start();
                            // Unlike the later loops, this wait does not test _isGWConnect. An
                            // exception callback ends it by setting AbnormalEnd, and the timer
                            // ends it by setting Timeout.
                            _YGSAPper.YG_Session_request(_sessionID, SOLNELIOCommon.SOLNELIO_SESSION_PERIOD_INFINITE);

                            // Until query receive
                            while (_requestFlag == EnumRequestFlag.Waiting)
                            {
                                System.Threading.Thread.Sleep(1);
                                Application.DoEvents();
                            }

                            // Stopped right after the loop so the next request's Start begins a
                            // fresh full interval.
                            _responseTimer.Stop();

                            // NormalEnd here means CheckSessionConfirm saw status 0 with a nonzero
                            // session period and already set _isSession and _sessionID.
                            if (_requestFlag == EnumRequestFlag.NormalEnd)
                            {

                                // Device query succeeded
                                _isSession = true;
                                ChangeGatewayColorConnectButton(true);

                                // Initial Disp 
                                if (!GWInitialDisp())
                                {
                                    // GWInitialDisp fails only when the device list or topology
                                    // request fails. The session stays open and the mode stays
                                    // Initial2, so the connect button is the only way to
                                    // disconnect.
                                    OutMessage(string.Empty);
                                    MsgBox.Show(this, Resources.MSGBOX_MSG_COMMERROR,
                                        Resources.MSGBOX_CAP_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else
                                {
                                    // Re-checked because a connection-ending exception callback
                                    // may have fired during the long detail loop. That handler has
                                    // already set Initial mode and a red message.
                                    if (_isGWConnect && _isSession)
                                    {
                                        OutMessage(Resources.TOOLSTATUS_CONNECTCOMPLETE);
                                        GWFormButtonControl(EnumControl.Connected);
                                        // Column sorting is enabled only after rows exist.
                                        // StartRestart copes with any resulting row order through
                                        // _IndexDict.
                                        SetSort();
                                    }
                                }
                            }
                            else
                            {
                                // The session was refused or timed out. The client is torn down
                                // and the grid rebuilt empty before the controls return to
                                // Initial.
                                DisconnectGW();
                                _isGWConnect = false;
                                _isSession = false;

                                ChangeGatewayColorConnectButton(false);
                                GWFormButtonControl(EnumControl.Initial);

                            }
                        }
                        else
                        {
                            DisconnectGW();
                            _isGWConnect = false;
                            _isSession = false;
                            ChangeGatewayColorConnectButton(false);
                            GWFormButtonControl(EnumControl.Initial);
                        }

                        #endregion
                    }
                    else
                    {
                        // Disconnect path: DisconnectGW disposes the client and rebuilds the grid,
                        // so every device row disappears along with the session.
                        DisconnectGW();
                        _isGWConnect = false;
                        _isSession = false;
                        ChangeGatewayColorConnectButton(false);
                        GWFormButtonControl(EnumControl.Initial);
                        OutMessage(Resources.TOOLSTATUS_DISCONNECT);
                    }

                    #region safety code
                }
                catch (Exception ex)
                {
                    // Any exception lands here, including a duplicate key while GWInitialDisp
                    // builds _IndexDict. The client is disposed and the grid emptied, and the two
                    // connection flags are reset; the finally block clears busy state and stops
                    // blinking.
                    System.Diagnostics.Debug.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
                    DisconnectGW();
                    _isGWConnect = false;
                    _isSession = false;
                }
                finally
                {
                    // Runs on every exit path so Exit and About become available again.
                    _IsConnetingOrRestarting = false;
                    MessageBlink(false);
                }
                #endregion
            }
        }

        /// <summary>
        /// while start up window
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Shown fires after the constructor, so the title and gateway type choices are filled
            // when the window first appears.
            this.Text = Resources.APPLICATION_TITLE;          
            cmbGWType.Items.Clear();
            cmbGWType.Items.Add(Resources.STRING_YFGW410);
            cmbGWType.Items.Add(Resources.STRING_YFGW710);
            // Builds every column and sets the form width from them. Initial mode then enables the
            // gateway inputs.
            InitialDataGridView_Gateway();
            GWFormButtonControl(EnumControl.Initial);
            cmbConnectType.Focus();
            
            // read application setting file
            if(_settingXML.Load(ref _commSetting))
            {
                // Restores the gateway type and address that Dispose saved at the end of the
                // previous run.
                cmbGWType.Text = _commSetting.GatewayType;
                ipAddressControl.Text = _commSetting.IPAddress;
            }
            else
            {
                // When the setting file cannot be loaded, the resource defaults are shown instead.
                cmbGWType.Text = Resources.STRING_DEFAULT_GATEWAY_TYPE;
                ipAddressControl.Text = Resources.STRING_DEFAULT_GATEWAY_IPADDRESS;
            }
        }
        #region CBHeader_OnCheckBoxClicked
        /// <summary>
        /// The header cell raises this event with its new check state boxed as the sender, not a
        /// control, which is why the cast below targets bool.
        /// </summary>
        private void CBHeader_OnCheckBoxClicked(object sender, EventArgs e)
        {
            #region safety code
            #endregion
            #region OnCheckBoxClicked
            bool state = (bool)sender;

            // In infrared mode the one row is kept checked regardless of the click: the header and
            // row 0 are forced on.
            if(_connectType == EnumConnectType.Infrared)
            {
                ((DatagridViewCheckBoxHeaderCell)dgvDeviceList.Columns["Check"].HeaderCell).ChangeCheck(true);
                // Guards row 0 access in case the infrared grid holds no row.
                if (dgvDeviceList.Rows.Count > 0)
                {
                    dgvDeviceList["Check",0].Value = true;
                }
                return;
            }

            #region select check
            // Coral marks not-joined or failed rows and LightGray unsupported ones; only the other
            // rows follow the header. For example, with three rows and one Coral, ticking the
            // header checks two rows and enables Restart, and unticking disables it.
            bool contained = false;
            for (int i = 0; i < dgvDeviceList.Rows.Count; i++)
            {
                if (dgvDeviceList.Rows[i].DefaultCellStyle.BackColor != Color.Coral &&
                    dgvDeviceList.Rows[i].DefaultCellStyle.BackColor != Color.LightGray)        // notJoin or notTarget
                {
                    dgvDeviceList["Check", i].Value = state;
                    if (state == true)
                    {
                        contained = true;
                    }
                }
            }
            
            if (contained)
            {
                btnRestart.Enabled = true;
            }
            else
            {
                btnRestart.Enabled = false;
            }
            #endregion
            #endregion
        }
        #endregion

        /// <summary>
        /// Call device restart function
        /// </summary>
        private void BtnRestart_Click(object sender, EventArgs e)
        {
            if (_connectType == EnumConnectType.Infrared)
            {
                #region Show confirm message
                // The role text comes from row 0 as filled by GetIRRole. Routers and IO routers
                // get an extra warning before the common confirmation, so two OKs are needed;
                // other devices need one.
                if(((string)dgvDeviceList["DeviceRole", 0].Value == Resources.STRING_ROLE_IOROUTER) ||
                        ((string)dgvDeviceList["DeviceRole", 0].Value == Resources.STRING_ROLE_ROUTER))
                {
                    if (MsgBox.Show(this, Resources.MSGBOX_MSG_IOROUTER_RESTART, Resources.MSGBOX_CAP_WARNING, 
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                    {
                        return;
                    }
                    else
                    {
                        if(MsgBox.Show(this, Resources.MSGBOX_MSG_AREYOUSURE_RESTART, Resources.MSGBOX_CAP_WARNING,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    if (MsgBox.Show(this, Resources.MSGBOX_MSG_AREYOUSURE_RESTART, Resources.MSGBOX_CAP_WARNING,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                    {
                        return;
                    }
                }
                #endregion

                // IR or CHG
                #region check target device EUI 64
                string eui64 = string.Empty;
                byte[] srcEUI64 = new byte[0];
                // The EUI64 is re-read over infrared right before restarting. A failed read marks
                // the row Coral with a restart error and sends nothing.
                if (!GetIREUI64(ref eui64, ref srcEUI64))
                {
                    dgvDeviceList.Rows[0].DefaultCellStyle.BackColor = Color.Coral;
                    dgvDeviceList["Status", 0].Value = Resources.STATUS_RESTARTERROR;
                }
                else
                {
                    // Compares the eight bytes just read with those saved at connect. A mismatch
                    // means a different device now answers on the port, so the restart is refused.
                    if (!_saveEUI64.SequenceEqual(srcEUI64))
                    {
                        MsgBox.Show(this, Resources.MSGBOX_MSG_DEVICEERROR,
                            Resources.MSGBOX_CAP_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        try
                        {
                            // The connect button is disabled and the busy flag set, so the port
                            // cannot be closed and the application cannot exit during the two
                            // restart writes.
                            btnConnectIR.Enabled = false;
                            _IsConnetingOrRestarting = true;

                            // Restart
                            dgvDeviceList.Rows[0].DefaultCellStyle.BackColor = _defaultBackColor;
                            dgvDeviceList["Status", 0].Value = Resources.STATUS_RESTART;

                            // The row is reset to the default color first, so an earlier error
                            // color does not linger. RestartIRProcess returns 0 on success; any
                            // other byte marks the row Coral with a restart error.
                            byte com = RestartIRProcess();

                            // Successful device restart
                            if (com == 0)           // OK
                            {
                                MsgBox.Show(this, Resources.MSGBOX_MSG_RESTARTCOMPLETE, Resources.MSGBOX_CAP_RESTART,
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);

                            }
                            // Failure device restart
                            else
                            {
                                dgvDeviceList.Rows[0].DefaultCellStyle.BackColor = Color.Coral;
                                dgvDeviceList["Status", 0].Value = Resources.STATUS_RESTARTERROR;
                            }
                        }
                        finally
                        {
                            // Runs even if RestartIRProcess throws, re-enabling the connect button
                            // before the exception continues outward.
                            _IsConnetingOrRestarting = false;
                            btnConnectIR.Enabled = true;
                        }
                    }
                }
                #endregion
            }
            else
            {
                #region Show confirm message
                // Without a live session the click does nothing, not even a prompt.
                if (!_isGWConnect || !_isSession)
                {
                    return;
                }

                // Scans checked rows for a router role, skipping not-joined entries. Grid row i is
                // paired with _validDevice[i] by position, and the scan stops at the first router
                // found.
                bool contain = false;
                for (int i = 0; i < _validDevice.Length; i++)
                {
                    if ((bool)dgvDeviceList["Check", i].Value)
                    {
                        if (_validDevice[i] == EnumStatus.NotJoin)      // Outside Network
                        {
                            continue;
                        }
                        else
                        {
                            if((((string)dgvDeviceList["DeviceRole", i].Value == Resources.STRING_ROLE_IOROUTER) ||
                                ((string)dgvDeviceList["DeviceRole", i].Value == Resources.STRING_ROLE_ROUTER)))
                            {
                                contain = true;
                                break;
                            }
                        }
                    }
                }

                // Routers get two prompts, others one. Cancel on any prompt returns with nothing
                // changed.
                if (contain)
                {
                    if (MsgBox.Show(this, Resources.MSGBOX_MSG_IOROUTER_RESTART, Resources.MSGBOX_CAP_WARNING, 
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                    {
                        return;
                    }
                    else
                    {
                        if(MsgBox.Show(this, Resources.MSGBOX_MSG_AREYOUSURE_RESTART, Resources.MSGBOX_CAP_WARNING,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    if (MsgBox.Show(this, Resources.MSGBOX_MSG_AREYOUSURE_RESTART, Resources.MSGBOX_CAP_WARNING,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                    {
                        return;
                    }
                }
                #endregion

                #region safety code
                try
                {
                #endregion

                    // Initial2 locks the inputs, then the connect button is disabled too, so a
                    // disconnect cannot interrupt the run.
                    GWFormButtonControl(EnumControl.Initial2);

                    btnGatewayConnect.Enabled = false;
                    _IsConnetingOrRestarting = true;

                    // Bg color Clear
                    ClearGWDeviceList();

                    ChangeLabelColor(_defaultForeColor);
                    OutMessage(string.Empty);

                    // Start Restart
                    StartRestart(_deviceList);

                #region safety code

                }
                finally
                {
                    // Always restores the busy flag and the connect button. The completion message
                    // and Connected mode appear only if the session survived. AllCheckOFF then
                    // clears every tick, so Restart stays off until rows are rechecked.
                    _IsConnetingOrRestarting = false;
                    btnGatewayConnect.Enabled = true;

                    if (_isGWConnect && _isSession)
                    {
                        MsgBox.Show(this, Resources.MSGBOX_MSG_RESTARTCOMPLETE, Resources.MSGBOX_CAP_RESTART,
                                MessageBoxButtons.OK, MessageBoxIcon.Information);

                        GWFormButtonControl(EnumControl.Connected);
                    }

                    // All Check box is OFF
                    AllCheckOFF();
                }
                #endregion
            }
        }

        /// <summary>
        /// Change check box all off
        /// </summary>
        private void AllCheckOFF()
        {
            // Iterates _validDevice.Length, which equals the number of rows GWInitialDeviceDisp
            // added, so the grid and this array must stay the same length. The header is unticked
            // to match.
            for (int i = 0; i < _validDevice.Length; i++)
            {
                dgvDeviceList["Check", i].Value = false;
            }
            ((DatagridViewCheckBoxHeaderCell)dgvDeviceList.Columns["Check"].HeaderCell).ChangeCheck(false);
        }

        /// <summary>
        /// Call version window
        /// </summary>
        private void AboutAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Wait loops pump messages, so the menu can still open during them. The busy flag
            // keeps a modal About dialog from starting in the middle of a connect or restart.
            if (_IsConnetingOrRestarting)
            {
                return;
            }

            About formAbout = new About();
            formAbout.ShowDialog();
        }

        /// <summary>
        /// dgvDeviceList cellclick
        /// </summary>
        private void DgvList_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // In infrared mode any click re-ticks row 0 and the header, so the single device stays
            // selected.
            if (_connectType == EnumConnectType.Infrared)
            {
                ((DatagridViewCheckBoxHeaderCell)dgvDeviceList.Columns["Check"].HeaderCell).ChangeCheck(true);
                dgvDeviceList["Check", 0].Value = true;
            }
            else
            {
                // change check condition when cell clicked
                if (e.RowIndex != -1 && e.ColumnIndex == 0)
                {
                    // Reached only for clicks in column 0 below the header. Coral and LightGray
                    // rows ignore clicks, so not-joined, failed and unsupported devices can never
                    // be picked.
                    if (dgvDeviceList.Rows[e.RowIndex].DefaultCellStyle.BackColor != Color.Coral &&
                        dgvDeviceList.Rows[e.RowIndex].DefaultCellStyle.BackColor != Color.LightGray)
                    {
                        dgvDeviceList["Check", e.RowIndex].Value = !((bool)dgvDeviceList["Check", e.RowIndex].Value);

                        // Counts every row, including rows that cannot be checked, so the header
                        // shows checked only when all rows are ticked. For example, four rows with
                        // one Coral never reach 4. Any count of one or more enables Restart.
                        int checkCount = 0;

                        // If one device check is on, restart button get to enable
                        for (int j = 0; j < dgvDeviceList.Rows.Count; j++)
                        {
                            if ((bool)dgvDeviceList["Check", j].Value)
                            {
                                checkCount++;
                            }
                        }

                        if (checkCount == dgvDeviceList.Rows.Count)
                        {
                            ((DatagridViewCheckBoxHeaderCell)dgvDeviceList.Columns["Check"].HeaderCell).ChangeCheck(true);
                        }
                        else
                        {
                            ((DatagridViewCheckBoxHeaderCell)dgvDeviceList.Columns["Check"].HeaderCell).ChangeCheck(false);
                        }

                        if (checkCount != 0)
                        {
                            btnRestart.Enabled = true;
                        }
                        else
                        {
                            btnRestart.Enabled = false;
                        }
                    }
                }
            }

            // Selection is cleared after every click so the highlight does not hide the state
            // colors.
            dgvDeviceList.ClearSelection();
        }

        /// <summary>
        /// Define logic of sort
        /// </summary>
        private void DgvDeviceList_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            // Text columns are compared by their formatted text with culture-aware string.Compare.
            // The column's position is matched against the Column enum value cast to int.
            if (e.Column.Index == (int)Column.DeviceTag || 
                e.Column.Index == (int)Column.Model || 
                e.Column.Index == (int)Column.DeviceRole ||
                e.Column.Index == (int)Column.EUI64)
            {
                // The formatted text of both rows is read from the grid that raised the event.
                DataGridView grid = (DataGridView)sender;
                string v1 = grid.Rows[e.RowIndex1].Cells[e.Column.Index].FormattedValue.ToString();
                string v2 = grid.Rows[e.RowIndex2].Cells[e.Column.Index].FormattedValue.ToString();

                // result of compare
                e.SortResult = string.Compare(v1, v2);

                // if cancel sort, set true
                e.Handled = true;
            }
            else if (e.Column.Index == (int)Column.NetworkID || 
                e.Column.Index == (int)Column.EnergyLeft)
            {
                // Subnet and battery cells compare as numbers when both parse, otherwise as text.
                // An unknown-subnet text cell against a number, or an empty battery cell, falls
                // back to string order.
                int v1;
                int v2;

                if (!int.TryParse(Convert.ToString(e.CellValue1), out v1) ||
                    !int.TryParse(Convert.ToString(e.CellValue2), out v2))
                {
                    // not numeric (unknown subnet or no value)
                    e.SortResult = string.Compare(Convert.ToString(e.CellValue1), Convert.ToString(e.CellValue2));
                }
                else
                {
                    // Only the sign of the difference is used, and equal values give 1. For
                    // example, 12 against 3 gives 9, so 1; 3 against 12 gives -9, so -1; 5 against
                    // 5 gives 0, so 1.
                    int result = v1 - v2;

                    if (result < 0)
                    {
                        e.SortResult = -1;
                    }
                    else
                    {
                        e.SortResult = 1;
                    }
                }
            }

            // Handled is set for every column, so the grid never runs its default comparison.
            // Columns matched by neither branch keep SortResult as it was.
            e.Handled = true;
        }

        /// <summary>
        /// Change size of the device restart button
        /// </summary>
        private void MainForm_Layout(object sender, LayoutEventArgs e)
        {
            // Centers the Restart button in its group box. For example, a width of 1062 and a
            // button of 110 give 531 - 55 = 476.
            btnRestart.Left = (groupBox2.Width / 2) - (btnRestart.Width / 2);
        }
        #endregion

        #region private method

        #region ChangeControl

        /// <summary>
        /// change availability of window object (for multi-threading)
        /// </summary>
        /// <param name="mode">mode of window object</param>
        private void GWFormButtonControl(EnumControl mode)
        {
            // Exceptions while toggling controls are only logged, so a failure here never ends the
            // connect or callback path that called it.
            try
            {
                // Invoke marshals to the UI thread and blocks the caller until the change is
                // applied. Gateway callbacks use this branch when they arrive off the UI thread.
                if (this.InvokeRequired)
                {
                    GWFormButtonControlDelegate d = new GWFormButtonControlDelegate(GWFormButtonControl);
                    this.Invoke(d, mode);
                }
                else
                {
                    switch (mode)
                    {
                        case EnumControl.AllOff:
                            cmbConnectType.Enabled = false;
                            cmbGWType.Enabled = false;
                            textFilter.Enabled = false;
                            lblDeviceTagFilter.Enabled = false;
                            ipAddressControl.Enabled = false;
                            btnGatewayConnect.Enabled = false;
                            btnRestart.Enabled = false;
                            dgvDeviceList.Enabled = false;
                            break;

                        case EnumControl.Initial:
                            cmbConnectType.Enabled = true;
                            cmbGWType.Enabled = true;
                            textFilter.Enabled = true;
                            lblDeviceTagFilter.Enabled = true;
                            ipAddressControl.Enabled = true;
                            btnGatewayConnect.Enabled = true;
                            btnRestart.Enabled = false;
                            dgvDeviceList.Enabled = false;
                            break;

                        case EnumControl.Initial2:
                            cmbConnectType.Enabled = false;
                            cmbGWType.Enabled = false;
                            textFilter.Enabled = false;
                            lblDeviceTagFilter.Enabled = false;
                            ipAddressControl.Enabled = false;
                            // The connect button stays enabled in Initial2 and Connected because
                            // it doubles as the disconnect button.
                            btnGatewayConnect.Enabled = true;
                            btnRestart.Enabled = false;
                            dgvDeviceList.Enabled = false;
                            break;

                        case EnumControl.Connected:
                            cmbConnectType.Enabled = false;
                            cmbGWType.Enabled = false;
                            textFilter.Enabled = false;
                            lblDeviceTagFilter.Enabled = false;
                            ipAddressControl.Enabled = false;
                            btnGatewayConnect.Enabled = true;
                            // Restart stays off even when connected. A ticked row turns it on
                            // through CellClick or the header checkbox.
                            btnRestart.Enabled = false;
                            dgvDeviceList.Enabled = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
            }
        }
        
        /// <summary>
        /// Change control setting by infrared or Gateway Connection type
        /// </summary>
        /// <param name="mode">infrared or gateway</param>
        private void ConnetTypeControlSetting(EnumConnectType mode)
        {
            // Changes only visibility; enabled state is left to the two button-control methods.
            // The gateway type combo and port combo share a position on the form, so one always
            // hides the other.
            switch (mode)
            {
                case EnumConnectType.Gateway:
                    cmbGWType.Visible = true;
                    cmbPortList.Visible = false;
                    ipAddressControl.Visible = true;
                    lblDeviceTagFilter.Visible = true;
                    textFilter.Visible = true;
                    btnGatewayConnect.Visible = true;
                    btnConnectIR.Visible = false;
                    break;

                case EnumConnectType.Infrared:
                    cmbGWType.Visible = false;
                    cmbPortList.Visible = true;
                    ipAddressControl.Visible = false;
                    lblDeviceTagFilter.Visible = false;
                    textFilter.Visible = false;
                    btnGatewayConnect.Visible = false;
                    btnConnectIR.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Exit Application
        /// </summary>
        private bool ExitApplication()
        {
            // While busy the close is refused without asking, and WndProc then swallows it.
            if (_IsConnetingOrRestarting)
            {
                return false;
            }

            if (MsgBox.Show(this, Resources.MSGBOX_MSG_APPEXIT, Resources.MSGBOX_CAP_APPEXIT, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                Application.Exit();
                return true;
            }
            return false;

        }

        #endregion

        #region DataGridView used in both Gateway and IR by Convert index

        /// <summary>
        /// Initialize function of data grid view in infrared communication
        /// </summary>
        private void InitialDataGridView_IR()
        {
            // The infrared grid reuses the gateway columns and holds exactly one row, whose only
            // initial value is an unchecked Check cell.
            dgvDeviceList.Rows.Clear();
            object[] data = { false };
            dgvDeviceList.Rows.Add(data);
            // Capturing the colors from a fresh row makes later resets restore the grid's own
            // style instead of the initial Coral field value, which is also the error marker.
            _defaultBackColor = dgvDeviceList.Rows[0].DefaultCellStyle.BackColor;
            _defaultForeColor = dgvDeviceList.Rows[0].DefaultCellStyle.ForeColor;
            ((DatagridViewCheckBoxHeaderCell)dgvDeviceList.Columns["Check"].HeaderCell).ChangeCheck(false);
            dgvDeviceList.ClearSelection();
        }

        /// <summary>
        /// Initialize function of data grid view in Gateway communication
        /// </summary>
        private void InitialDataGridView_Gateway()
        {
            // Clearing columns as well as rows lets DisconnectGW call this again without doubling
            // the columns.
            dgvDeviceList.Columns.Clear();
            dgvDeviceList.Rows.Clear();
            // wx collects the form width: 50 plus each column's share. The total is
            // 50+28+85+150+130+85+150+120+120+90+140 = 1148 pixels.
            int wx = 50;

            #region Check column

            DataGridViewCheckBoxColumn columnCheck = new DataGridViewCheckBoxColumn();

            // add checkbox on header
            DatagridViewCheckBoxHeaderCell ch = new DatagridViewCheckBoxHeaderCell(false);

            // set property
            columnCheck.Width = 30;
            // The custom header cell supplies the select-all checkbox. Its click event is wired to
            // CBHeader_OnCheckBoxClicked once the column is added.
            columnCheck.HeaderCell = ch;
            // Column names come from Column enum names, and the rest of the code looks cells up by
            // the same strings ("Check", "Status", "NetworkID" and so on), so the two must stay
            // identical.
            columnCheck.Name = Column.Check.ToString();
            columnCheck.HeaderText = string.Empty;
            columnCheck.Visible = true;
            // Adds 28 to the width although the column itself is 30 wide.
            wx += 28;

            // add column
            dgvDeviceList.Columns.Add(columnCheck);

            // catch click event of checkbox
            ch.OnCheckBoxClicked += new CheckBoxClickedHandler(CBHeader_OnCheckBoxClicked);

            #endregion

            #region SubnetID column

            DataGridViewTextBoxColumn columnSubnetID = new DataGridViewTextBoxColumn()
            {
                Name = Column.NetworkID.ToString(),
                HeaderText = Resources.HEADERTEXT_1_NETWORKID,
                Width = 85
            };

            dgvDeviceList.Columns.Add(columnSubnetID);
            dgvDeviceList.Columns[Column.NetworkID.ToString()].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            wx += 85;

            #endregion

            #region DeviceTAG column

            DataGridViewTextBoxColumn columnDeviceTag = new DataGridViewTextBoxColumn()
            {
                Name = Column.DeviceTag.ToString(),
                HeaderText = Resources.HEADERTEXT_2_DEVICETAG,
                Width = 150
            };

            dgvDeviceList.Columns.Add(columnDeviceTag);
            dgvDeviceList.Columns[Column.DeviceTag.ToString()].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            wx += 150;

            #endregion

            #region Model column

            DataGridViewTextBoxColumn columnModel = new DataGridViewTextBoxColumn()
            {
                Name = Column.Model.ToString(),
                HeaderText = Resources.HEADERTEXT_3_MODEL,
                Width = 130
            };

            dgvDeviceList.Columns.Add(columnModel);
            dgvDeviceList.Columns[Column.Model.ToString()].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            wx += 130;

            #endregion

            #region DeviceRole column

            DataGridViewTextBoxColumn columnDeviceRole = new DataGridViewTextBoxColumn()
            {
                Name = Column.DeviceRole.ToString(),
                HeaderText = Resources.HEADERTEXT_4_DEVICEROLE,
                Width = 85
            };

            dgvDeviceList.Columns.Add(columnDeviceRole);
            dgvDeviceList.Columns[Column.DeviceRole.ToString()].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            wx += 85;

            #endregion

            #region EUI64 column

            DataGridViewTextBoxColumn columnEUI64 = new DataGridViewTextBoxColumn()
            {
                Name = Column.EUI64.ToString(),
                HeaderText = Resources.HEADERTEXT_5_EUI64,
                Width = 150
            };

            dgvDeviceList.Columns.Add(columnEUI64);
            dgvDeviceList.Columns[Column.EUI64.ToString()].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            wx += 150;

            #endregion
            
            #region RadioRev column

            DataGridViewTextBoxColumn columnRadioRev = new DataGridViewTextBoxColumn()
            {
                Name = Column.RadioRev.ToString(),
                HeaderText = Resources.HEADERTEXT_6_RADIOFIRM,
                Width = 120
            };

            dgvDeviceList.Columns.Add(columnRadioRev);
            dgvDeviceList.Columns[Column.RadioRev.ToString()].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            wx += 120;

            #endregion

            #region SensorRev column

            DataGridViewTextBoxColumn columnSensorRev = new DataGridViewTextBoxColumn()
            {
                Name = Column.SensorRev.ToString(),
                HeaderText = Resources.HEADERTEXT_7_SENSORFIRM,
                Width = 120
            };

            dgvDeviceList.Columns.Add(columnSensorRev);
            dgvDeviceList.Columns[Column.SensorRev.ToString()].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            wx += 120;

            #endregion

            #region EnergyLeft column

            DataGridViewTextBoxColumn columnEnergyLeft = new DataGridViewTextBoxColumn()
            {
                Name = Column.EnergyLeft.ToString(),
                HeaderText = Resources.HEADERTEXT_8_BATTERYLIFE,
                Width =90
            };

            dgvDeviceList.Columns.Add(columnEnergyLeft);
            dgvDeviceList.Columns[Column.EnergyLeft.ToString()].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            wx += 90;

            #endregion

            #region Status column

            DataGridViewTextBoxColumn columnStatus = new DataGridViewTextBoxColumn()
            {
                Name = Column.Status.ToString(),
                HeaderText = Resources.HEADERTEXT_9_STATUS
            };

            dgvDeviceList.Columns.Add(columnStatus);
            // Status fills whatever width is left, so the 140 added to wx only sizes the form, not
            // this column.
            dgvDeviceList.Columns[Column.Status.ToString()].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgvDeviceList.Columns[Column.Status.ToString()].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            wx += 140;

            #endregion

            // The designer leaves header height on AutoSize, where an explicit height is not
            // applied. EnableResizing lets 32 take effect, and DisableResizing then locks it.
            dgvDeviceList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;    //View header height
            dgvDeviceList.ColumnHeadersHeight = 32;                                                                 //View header height
            dgvDeviceList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;    //View header height

            // Because the grid is read-only, checkboxes never change by editing. All ticking is
            // done in code by CellClick and the header handler.
            dgvDeviceList.ReadOnly = true;                                      // edit disable
            dgvDeviceList.RowHeadersVisible = false;                            // row header disable
            dgvDeviceList.AllowUserToAddRows = false;                           // addrow disable
            dgvDeviceList.AllowUserToResizeRows = false;                        // row resize disable

            // Resize
            this.Width = wx;
        }

        /// <summary>
        /// sort flag settting
        /// </summary>
        private void SetSort()
        {
            // Called once rows are loaded. NetworkID and EnergyLeft sort numerically through
            // DgvDeviceList_SortCompare, and the firmware and status columns cannot be sorted.
            dgvDeviceList.Columns[Column.NetworkID.ToString()].SortMode = DataGridViewColumnSortMode.Automatic;
            dgvDeviceList.Columns[Column.DeviceTag.ToString()].SortMode = DataGridViewColumnSortMode.Automatic;
            dgvDeviceList.Columns[Column.Model.ToString()].SortMode = DataGridViewColumnSortMode.Automatic;
            dgvDeviceList.Columns[Column.DeviceRole.ToString()].SortMode = DataGridViewColumnSortMode.Automatic;
            dgvDeviceList.Columns[Column.EUI64.ToString()].SortMode = DataGridViewColumnSortMode.Automatic;
            dgvDeviceList.Columns[Column.RadioRev.ToString()].SortMode = DataGridViewColumnSortMode.NotSortable;
            dgvDeviceList.Columns[Column.SensorRev.ToString()].SortMode = DataGridViewColumnSortMode.NotSortable;
            dgvDeviceList.Columns[Column.EnergyLeft.ToString()].SortMode = DataGridViewColumnSortMode.Automatic;
            dgvDeviceList.Columns[Column.Status.ToString()].SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        #endregion

        #region Infrared communication

        /// <summary>
        /// Connect or disconnect infrared device from pc after clicking connect button 
        /// </summary>
        private void BtnIRConnect_Click(object sender, EventArgs e)
        {
            // try/finally without catch: exceptions from opening the port still propagate, but
            // only after the busy flag and blinking are reset.
            try
            {
                // Nothing happens when no port is listed or none is selected, for example after
                // enumeration failed.
                if(cmbPortList.SelectedIndex < 0 || cmbPortList.Items.Count < 1)
                {
                    return;
                }

                ChangeLabelColor(_defaultForeColor);
                MessageBlink(true);
                _IsConnetingOrRestarting = true;

                OutMessage(string.Empty);

                // Everything is disabled because OutMessage pumps messages, which would otherwise
                // let clicks arrive mid-connect.
                IRFormButtonControl(EnumIRControl.AllOff);
                if (!_isInfraredConnect)
                {
                    // The selected combo index maps to portName, since both were filled in the
                    // same order.
                    string port = portName[cmbPortList.SelectedIndex];
                    _IRComm = new IrDACommManager(port, 2, 3000);
                    if( !_IRComm.Open())
                    {
                        ChangeLabelColor(Color.Red);
                        OutMessage(Resources.TOOLSTATUS_CONNECTERROR);

                        // On every failed connect the manager is closed and disposed and the port
                        // list re-read, so the user must pick a port again.
                        _IRComm.Close();
                        _IRComm.Dispose();
                        SetIRPortComboBox();

                        IRFormButtonControl(EnumIRControl.Initial);
                        return;
                    }

                    OutMessage(Resources.TOOLSTATUS_IR_GETDEVICEINFO);
                    dgvDeviceList.Rows.Clear();
                    object[] data = { false };
                    // A one-row grid with an unchecked Check cell. The attribute reads fill its
                    // cells one by one as each succeeds.
                    dgvDeviceList.Rows.Add(data);
                    dgvDeviceList["Status", 0].Value = Resources.STATUS_GETDEVICEINFO;
                    dgvDeviceList.ClearSelection();

                    // Attributes are read in a fixed order, and the first failure stops the
                    // sequence.
                    switch (GetandSetIRAttribute())
                    {
                        #region Success
                        case EnumInfraredStatus.Success:
                            // Success resets the row to the default color and ticks the device.
                            // Connected mode enables Restart, and the connect flag makes the next
                            // click disconnect.
                            dgvDeviceList.Rows[0].DefaultCellStyle.BackColor = _defaultBackColor;
                            dgvDeviceList["Status", 0].Value = string.Empty;

                            OutMessage(Resources.TOOLSTATUS_CONNECTCOMPLETE);

                            ((DatagridViewCheckBoxHeaderCell)dgvDeviceList.Columns["Check"].HeaderCell).ChangeCheck(true);
                            dgvDeviceList["Check", 0].Value = true;
                            ChangeIRColorConnectButton(true);
                            IRFormButtonControl(EnumIRControl.Connected);

                            _isInfraredConnect = true;

                            break;
                        #endregion
                        #region Attribute Error
                        case EnumInfraredStatus.AttributeError:
                            // An attribute error keeps the values already read plus "(Error)" in
                            // the failing cell, then closes the port.
                            dgvDeviceList.Rows[0].DefaultCellStyle.BackColor = Color.Coral;
                            dgvDeviceList["Status", 0].Value = Resources.STATUS_COMM_ERROR;
                            ChangeLabelColor(Color.Red);
                            OutMessage(Resources.TOOLSTATUS_CONNECTERROR);

                            ((DatagridViewCheckBoxHeaderCell)dgvDeviceList.Columns["Check"].HeaderCell).ChangeCheck(false);
                            dgvDeviceList["Check", 0].Value = false;
                            _IRComm.Close();
                            _IRComm.Dispose();
                            SetIRPortComboBox();

                            IRFormButtonControl(EnumIRControl.Initial);
                            break;
                        #endregion
                        #region Not Support Device
                        case EnumInfraredStatus.NotSupported:
                            // An unsupported device is shown in LightGray with all its read
                            // values, then the port is closed.
                            dgvDeviceList.Rows[0].DefaultCellStyle.BackColor = Color.LightGray;
                            dgvDeviceList["Status", 0].Value = Resources.STATUS_NOTSUPPORTED;
                            ChangeLabelColor(Color.Red);
                            OutMessage(Resources.TOOLSTATUS_NOTSUPPORTED);

                            ((DatagridViewCheckBoxHeaderCell)dgvDeviceList.Columns["Check"].HeaderCell).ChangeCheck(false);
                            dgvDeviceList["Check", 0].Value = false;
                            _IRComm.Close();
                            _IRComm.Dispose();
                            SetIRPortComboBox();

                            IRFormButtonControl(EnumIRControl.Initial);
                            break;
                            #endregion
                    }
                }
                else
                {
                    // Disconnect: the port is closed and disposed, the list refreshed, and the
                    // grid reset to one blank unchecked row.
                    OutMessage(Resources.TOOLSTATUS_DISCONNECT);

                    _IRComm.Close();
                    _IRComm.Dispose();

                    SetIRPortComboBox();
                    
                    ChangeIRColorConnectButton(false);
                    InitialDataGridView_IR();
                    IRFormButtonControl(EnumIRControl.Initial);

                    _isInfraredConnect = false;
                }
                dgvDeviceList.ClearSelection();
            }
            finally
            {
                _IsConnetingOrRestarting = false;
                MessageBlink(false);
            }
        }

        #endregion

        #region MainGatewayMethod

        /// <summary>
        /// Disconnect with Gateway
        /// </summary>
        private void DisconnectGW()
        {
            try
            {
                // Close
                if (_YGSAPper != null)
                {
                    // Unsubscribing before Dispose keeps client callbacks from reaching this form
                    // once the client is gone.
                    _YGSAPper.OnException -= YGSAPper_OnException;
                    _YGSAPper.OnResponseData -= YGSAPper_OnResponseData;
                    _YGSAPper.Dispose();
                    _YGSAPper = null;
                }
                
                // Rebuilds the columns too and resizes the form, so the grid is empty after any
                // disconnect.
                InitialDataGridView_Gateway();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// connect Gateway (function as multi-threading)
        /// </summary>
        /// <param name="ipAddress">target ipaddress</param>
        /// <param name="portNo">target port number</param>
        /// <param name="recvTimeout">receive timeout value</param>
        /// <param name="sendTimeout">send timeout value</param>
        /// <returns></returns>
        private bool ConnectGW(String ipAddress, ushort portNo, ushort recvTimeout, ushort sendTimeout)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new ConnectGWDelegete(ConnectGW), ipAddress, portNo, recvTimeout, sendTimeout);
                }
                else
                {
                    // Set Gateway Type ID
                    if (_gatewayType == Resources.STRING_DEFAULT_GATEWAY_TYPE)
                    {
                        // The gateway type sets the protocol version on the shared static
                        // SOLNELIOCommon, so it applies to every message built from now on. The
                        // default type gets the new version and any other type the old one.
                        SOLNELIOCommon.SOLNELIO_VERSION = SOLNELIOCommon.SOLNELIO_VERSION_NEW;
                    }
                    else
                    {
                        SOLNELIOCommon.SOLNELIO_VERSION = SOLNELIOCommon.SOLNELIO_VERSION_OLD;
                    }

                    // A new client is created for each connect. DisconnectGW disposes it and sets
                    // the field back to null.
                    _YGSAPper = new SOLNELIOClient();

                    // The exception handler is attached before setup. The response handler is
                    // attached only after setup succeeds and before StartReadAsyncData, so reading
                    // never starts without a handler in place.
                    _YGSAPper.OnException += YGSAPper_OnException;
                    // _publishQueue is handed to the client at setup.
                    if (!_YGSAPper.SOLNELIOClientSet(ipAddress, portNo, recvTimeout, sendTimeout, _publishQueue))
                    {
                        if (_YGSAPper != null)
                        {
                            _YGSAPper.Dispose();
                            _YGSAPper = null;
                        }

                        return false;
                    }

                    _YGSAPper.OnResponseData += YGSAPper_OnResponseData;
                    _YGSAPper.StartReadAsyncData();
                }

                return true;
            }
            catch (Exception ex)
            {
                // Uses Trace instead of Debug, so connect failures are also logged in release
                // builds.
                System.Diagnostics.Trace.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());

                if (_YGSAPper != null)
                {
                    _YGSAPper.Dispose();
                    _YGSAPper = null;
                }

                return false;
            }
        }

        /// <summary>
        /// start restart Gateway (function as multi-threading)
        /// </summary>
        /// <param name="recvDeviceList">device list</param>
        private void StartRestart(SOLNELIODeviceListReportConfirm recvDeviceList)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new startRestartDelegate(StartRestart), recvDeviceList);
            }
            else
            {
                try
                {
                    MessageBlink(true);

                    // Rows are walked in their current display order, which can differ from data
                    // order after a sort. _IndexDict maps each row back to its data index.
                    for (int i = 0; i < dgvDeviceList.Rows.Count; i++)
                    {
                        // Stops the whole run as soon as an exception callback clears the
                        // connection flags.
                        if(!_isGWConnect || !_isSession)
                        {
                            break;
                        }

                        if (!((bool)dgvDeviceList["Check", i].Value))
                        {
                            continue;
                        }

                        // The key is built exactly as GWInitialDisp builds it: subnet cell text, a
                        // colon, then the tag, for example "12:FT-101".
                        string identifier = dgvDeviceList["NetworkID", i].Value.ToString() + ":" + (string)dgvDeviceList["DeviceTag", i].Value;

                        // A row whose key is not in the dictionary keeps -1 and is skipped without
                        // any status change.
                        int index = -1;     // give up

                        if (_IndexDict.ContainsKey(identifier))
                        {
                            index = _IndexDict[identifier];

                            // Not-joined devices are marked Coral and unticked, and no command is
                            // sent to them.
                            if (_validDevice[index] == EnumStatus.NotJoin)
                            {
                                //form color
                                dgvDeviceList.Rows[i].DefaultCellStyle.BackColor = Color.Coral;
                                dgvDeviceList["Status", i].Value = Resources.STATUS_NOT_JOIN;
                                dgvDeviceList["Check", i].Value = false;

                                continue;
                            }
                            else
                            {
                                // Bg default color
                                dgvDeviceList.Rows[i].DefaultCellStyle.BackColor = _defaultBackColor;
                                dgvDeviceList["Status", i].Value = string.Empty;
                            }

                            // The name shown in the status line comes from the data list, decoded
                            // as UTF-8 and passed through trim0.
                            string devicename = 
                                SOLNELIOCommon.trim0(Encoding.UTF8.GetString(_deviceInfoList[index].DeviceTag.Text));
                            string mess = string.Format(Resources.TOOLSTATUS_RESTART, devicename);
                            OutMessage(mess);

                            // Start Software Restart Command
                            if (!SoftwareRestart(i, index))
                            {
                                //form color
                                dgvDeviceList.Rows[i].DefaultCellStyle.BackColor = Color.Coral;
                                // A failed restart marks the row Coral and unticks it. A
                                // successful one keeps the restart status that SoftwareRestart
                                // wrote.
                                dgvDeviceList["Status", i].Value = Resources.STATUS_RESTARTERROR;
                                dgvDeviceList["Check", i].Value = false;
                                continue;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
                }
                finally
                {
                    OutMessage(string.Empty);
                    MessageBlink(false);
                }
            }
        }
        
        /// <summary>
        /// clear color of datagridviewer background 
        /// </summary>
        private void ClearGWDeviceList()
        {
            // Only ticked rows are reset, so unticked rows keep the colors and status of earlier
            // results.
            for (int i = 0; i < _validDevice.Length; i++)
            {
                if (!((bool)dgvDeviceList["Check", i].Value))
                {
                    continue;
                }
                {
                    // Bg default color
                    dgvDeviceList.Rows[i].DefaultCellStyle.BackColor = _defaultBackColor;
                    dgvDeviceList["Status", i].Value = string.Empty;
                }
            }
        }

        /// <summary>
        /// Subnet ID acquisition
        /// </summary>
        /// <param name="deviceInfo">target device info</param>
        /// <param name="subnetID">subnetID val</param>
        /// <returns></returns>
        private bool GetSubnetID(SOLNELIODevice deviceInfo, ref ushort subnetID)
        {
            // Holds the current hop's 16-byte network address. Topology addresses are compared as
            // whole sequences, so lengths must match.
            byte[] checkAddress = new byte[16];
            bool doRoopFlag = true;
            bool isClockSource = false;
            #region Check Target Device Data and Control Communication

            // First pass: find the device's own topology entry and take its first neighbour
            // flagged clockSource 2 as the next hop toward a backbone router.
            for (int i = 0; i < _topologyReport.numberOfDevices; i++)
            {

                if (deviceInfo.NetworkAddress.SequenceEqual(_topologyReport.deviceList[i].Address.Bytes))
                {
                    // Target
                    for (int k = 0; k < _topologyReport.deviceList[i].numberOfNeighbours; k++)
                    {
                        if (_topologyReport.deviceList[i].neighborList[k].clockSource == 2)     // clock source
                        {
                            System.Array.Copy(_topologyReport.deviceList[i].neighborList[k].networkAddress.Bytes, 0, checkAddress, 0, 16);
                            isClockSource = true;
                            break;
                        }
                    }
                }
            }
            #endregion

            // Without a clock-source neighbour the subnet stays unknown, and the row keeps the
            // unknown-subnet text.
            if (!isClockSource)
            {
                return false;
            }

            // Hop walk: each pass looks up the current address in the topology and stops at a
            // backbone router. Otherwise it moves on to that device's clock-source neighbour. For
            // example, device to A to backbone B: A is not a backbone, so B is followed, and B
            // matches IsBBR, which supplies the subnet ID.
            while (doRoopFlag)
            {
                // ends when the address is not in the topology list
                doRoopFlag = false;

                // IsBBR is consulted only for addresses found in deviceList. An address missing
                // there leaves doRoopFlag false, and the walk ends with false.
                for (int j = 0; j < _topologyReport.numberOfDevices; j++)
                {
                    if (checkAddress.SequenceEqual(_topologyReport.deviceList[j].Address.Bytes))
                    {

                        // Comparison with the back bone
                        if(IsBBR(checkAddress, ref subnetID))
                        {
                            return true;
                        }

                        // AP
                        doRoopFlag = false;
                        bool isClockSourceTarget = false;

                        // In this loop every clock-source neighbour overwrites checkAddress, so
                        // the last one listed is the hop followed.
                        for (int k = 0; k < _topologyReport.deviceList[j].numberOfNeighbours; k++)
                        {
                            if (_topologyReport.deviceList[j].neighborList[k].clockSource == 2)     // clock source
                            {
                                System.Array.Copy(_topologyReport.deviceList[j].neighborList[k].networkAddress.Bytes, 0, checkAddress, 0, 16);
                                isClockSourceTarget = true;
                                doRoopFlag = true;
                            }
                        }

                        if (!isClockSourceTarget)
                        {
                            return false;
                        }

                        break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// check if it is BackBoneRouter
        /// </summary>
        /// <param name="checkAddress"></param>
        /// <param name="subnetID"></param>
        private bool IsBBR(byte[] checkAddress, ref ushort subnetID)
        {
            // Linear scan of the backbone list. subnetID is written only on a match.
            for (int i = 0; i < _topologyReport.numberOfBackbones; i++)
            {
                if (checkAddress.SequenceEqual(_topologyReport.backboneList[i].networkAddress.Bytes))
                {
                    subnetID = _topologyReport.backboneList[i].subnetID;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// device list display
        /// </summary>
        private void GWInitialDeviceDisp()
        {
            // index and i advance together, so grid row n holds data item n when filled. Both
            // per-device arrays are sized to the device count, and a lease of 0 means none taken
            // yet.
            int index = 0;
            _validDevice = new EnumStatus[_deviceInfoList.Count];
            _leaseID = new uint[_deviceInfoList.Count];
            for (int i = 0; i < _deviceInfoList.Count; i++)
            {
                _leaseID[i] = 0;
            }

            for (int i = 0; i < _deviceInfoList.Count; i++)
            {
                // A connection lost mid-fill stops adding rows, so the grid can end with fewer
                // rows than devices.
                if(!_isGWConnect || !_isSession)
                {
                    break;
                }

                #region DataGridView setting

                // Ten values in column order: Check unticked, unknown-subnet text, tag, model
                // (filled later), role, EUI64, radio firmware, sensor firmware, battery, status.
                object[] data = { false, Resources.STRING_UNKNOWN_SUBNET, string.Empty, null, string.Empty, string.Empty, 
                                    string.Empty, string.Empty, string.Empty, string.Empty };

                #region SubnetID
                ushort subnetID = 0;
                if (GetSubnetID(_deviceInfoList[i], ref subnetID))
                {
                    // A resolved subnet replaces the text with a ushort, so NetworkID cells hold
                    // either numbers or text, and SortCompare handles both.
                    data[1] = subnetID;
                }
                #endregion

                #region DevieTag
                string deviceTag = SOLNELIOCommon.trim0(Encoding.UTF8.GetString(_deviceInfoList[i].DeviceTag.Text));

                data[2] = deviceTag;
                #endregion

                #region DeviceRole
                // Bit 0 marks I/O and bit 1 routing: DeviceType 1 gives IO, 2 gives router, 3
                // gives IO router, and neither bit gives unknown.
                if (((_deviceInfoList[i].DeviceType & 1) != 0) && ((_deviceInfoList[i].DeviceType & 2) == 0))
                {
                    data[4] = Resources.STRING_ROLE_IO;
                }
                else if (((_deviceInfoList[i].DeviceType & 1) == 0) && ((_deviceInfoList[i].DeviceType & 2) != 0))
                {
                    data[4] = Resources.STRING_ROLE_ROUTER;
                }
                else if (((_deviceInfoList[i].DeviceType & 1) != 0) && ((_deviceInfoList[i].DeviceType & 2) != 0))
                {
                    data[4] = Resources.STRING_ROLE_IOROUTER;
                }
                else
                {
                    data[4] = Resources.STRING_ROLE_UNKNOWN;
                }
                #endregion

                #region EUI64
                byte[] eui1 = new byte[2];
                byte[] eui2 = new byte[2];
                byte[] eui3 = new byte[2];
                byte[] eui4 = new byte[2];

                // The type named by STRING_YFGW410 takes address bytes 8 to 15; other types take
                // bytes 4 to 11. Either way they become four upper-case hex groups, for example 00
                // 11 22 33 44 55 66 77 becomes "0011:2233:4455:6677".
                if (_gatewayType == Resources.STRING_YFGW410)
                {
                    Array.Copy(_deviceInfoList[i].NetworkAddress, 8, eui1, 0, 2);
                    Array.Copy(_deviceInfoList[i].NetworkAddress, 10, eui2, 0, 2);
                    Array.Copy(_deviceInfoList[i].NetworkAddress, 12, eui3, 0, 2);
                    Array.Copy(_deviceInfoList[i].NetworkAddress, 14, eui4, 0, 2);
                }
                else
                {
                    Array.Copy(_deviceInfoList[i].NetworkAddress, 4, eui1, 0, 2);
                    Array.Copy(_deviceInfoList[i].NetworkAddress, 6, eui2, 0, 2);
                    Array.Copy(_deviceInfoList[i].NetworkAddress, 8, eui3, 0, 2);
                    Array.Copy(_deviceInfoList[i].NetworkAddress, 10, eui4, 0, 2);
                }

                data[5] = ByteArrayToHexString(eui1).ToUpper() + ":" + ByteArrayToHexString(eui2).ToUpper() +
                        ":" + ByteArrayToHexString(eui3).ToUpper() + ":" + ByteArrayToHexString(eui4).ToUpper();
                #endregion

                #region RadioRevision
                // The radio revision is decoded as UTF-8 without trim0, unlike the tag.
                data[6] = Encoding.UTF8.GetString(_deviceInfoList[i].Revision.Text);
                #endregion

                _validDevice[index] = EnumStatus.Non;

                // Exsisting within Network ID
                if (_deviceInfoList[i].JoinStatus != SOLNELIOCommon.STATUS_JOINED_AND_CONFIGURED)
                {
                    _validDevice[index] = EnumStatus.NotJoin;
                    data[9] = Resources.STATUS_NOT_JOIN;
                }
                else
                {
                    data[9] = string.Empty;
                }

                dgvDeviceList.Rows.Add(data);

                // Default Color
                if (index == 0)
                {
                    // The first row's style is taken as the default, so later resets restore the
                    // grid's own colors.
                    _defaultBackColor = dgvDeviceList.Rows[index].DefaultCellStyle.BackColor;
                    _defaultForeColor = dgvDeviceList.Rows[index].DefaultCellStyle.ForeColor;
                }

                // notJoin device
                if (_validDevice[index] == EnumStatus.NotJoin)
                {
                    // Not-joined rows go Coral, which also makes them unclickable in CellClick and
                    // the header handler.
                    dgvDeviceList.Rows[index].DefaultCellStyle.BackColor = Color.Coral;
                }
                else
                {
                    // Default Color
                    dgvDeviceList.Rows[index].DefaultCellStyle.BackColor = _defaultBackColor;
                }
                #endregion

                index++;
            }
            dgvDeviceList.ClearSelection();

            #region Acquisition of details information
            // The slow per-device requests run in a second pass after all rows exist, so the list
            // appears first and fills in column by column.
            try
            {
                MessageBlink(true);

                for (int i = 0; i < _deviceInfoList.Count; i++)
                {
                    if (!_isGWConnect || !_isSession)
                    {
                        break;
                    }

                    // Exsisting within Network ID
                    if (_validDevice[i] == EnumStatus.NotJoin)
                    {
                        continue;
                    }

                    #region Get
                    dgvDeviceList["Status", i].Value = Resources.STATUS_GETDEVICEINFO;
                    string devicename = 
                                SOLNELIOCommon.trim0(Encoding.UTF8.GetString(_deviceInfoList[i].DeviceTag.Text));
                    string mess = string.Format(Resources.TOOLSTATUS_GETDEVICEINFO, devicename);
                    OutMessage(mess);

                    #region Lease Create
                    // A lease must come first: the model, sensor and battery reads all send
                    // _leaseID[i], which RequestLeaseCreate stores.
                    if (!RequestLeaseCreate(i))
                    {
                        dgvDeviceList.Rows[i].DefaultCellStyle.BackColor = Color.Coral;
                        dgvDeviceList["Status", i].Value = Resources.STATUS_COMM_ERROR;
                        dgvDeviceList["Check", i].Value = false;
                        continue;
                    }
                    #endregion

                     #region Get Model Information
                    string model = string.Empty;
                    byte[] identNo = new byte[0];
                    // The model is read before the other attributes. Its identification bytes go
                    // to CheckValidDevice, and unsupported devices turn LightGray with no further
                    // requests.
                    if (!GetModelName(i, ref model, ref identNo))
                    {
                        if (dgvDeviceList.Rows.Count > 0)
                        {
                            dgvDeviceList["Model", i].Value = string.Empty;
                            dgvDeviceList.Rows[i].DefaultCellStyle.BackColor = Color.Coral;
                            dgvDeviceList.Rows[i].ReadOnly = true;
                            dgvDeviceList["Status", i].Value = Resources.STATUS_COMM_ERROR;
                            dgvDeviceList["Check", i].Value = false;
                        }
                        continue;
                    }
                    else
                    {
                        if(!_DataConv.CheckValidDevice(identNo))
                        {
                            if (dgvDeviceList.Rows.Count > 0)
                            {
                                dgvDeviceList.Rows[i].DefaultCellStyle.BackColor = Color.LightGray;
                                dgvDeviceList.Rows[i].ReadOnly = true;
                                dgvDeviceList["Status", i].Value = Resources.STATUS_NOTSUPPORTED;
                                dgvDeviceList["Check", i].Value = false;
                            }
                            continue;
                        }
                        else
                        {
                            dgvDeviceList["Model", i].Value = model;
                        }
                    }
                    #endregion

                    #region Get Sensor Revision
                    string sensorRev = string.Empty;
                    // The sensor firmware read uses the same lease. A failure marks the row Coral
                    // and moves on to the next device.
                    if (!GetSensorRevision(i, ref sensorRev))
                    {
                        if (dgvDeviceList.Rows.Count > 0)
                        {
                            dgvDeviceList["SensorRev", i].Value = string.Empty;
                            dgvDeviceList.Rows[i].DefaultCellStyle.BackColor = Color.Coral;
                            dgvDeviceList.Rows[i].ReadOnly = true;
                            dgvDeviceList["Status", i].Value = Resources.STATUS_COMM_ERROR;
                            dgvDeviceList["Check", i].Value = false;
                        }
                        continue;
                    }
                    else
                    {
                        dgvDeviceList["SensorRev", i].Value = sensorRev;
                    }
                    #endregion

                    #region Get Remaining Battery Charge
                    string batCap = string.Empty;
                    if (!GetEnergyLeft(i, ref batCap))
                    {
                        if (dgvDeviceList.Rows.Count > 0)
                        {
                            dgvDeviceList["EnergyLeft", i].Value = string.Empty;
                            dgvDeviceList.Rows[i].DefaultCellStyle.BackColor = Color.Coral;
                            dgvDeviceList.Rows[i].ReadOnly = true;
                            dgvDeviceList["Status", i].Value = Resources.STATUS_COMM_ERROR;
                            dgvDeviceList["Check", i].Value = false;
                        }
                        continue;
                    }
                    else
                    {
                        dgvDeviceList["EnergyLeft", i].Value = batCap;
                        // Status is cleared only when every read succeeded. Otherwise the
                        // in-progress status was replaced by an error above.
                        dgvDeviceList["Status", i].Value = string.Empty;
                    }
                    #endregion
                    #endregion
                }
            }
            finally
            {
                MessageBlink(false);
            }
            #endregion

            dgvDeviceList.ClearSelection();
        }

        #endregion

        #region DeviceSettings

        /// <summary>
        /// Set serial port list
        /// </summary>
        private void SetIRPortComboBox()
        {
            // Fresh lists discard previously found ports, and the combo text is blanked before
            // refilling.
            portName = new List<string>();
            portDetail = new List<string>();
            cmbPortList.Items.Clear();
            cmbPortList.Text = string.Empty;

            GetSerialPortNameAndDetail(ref portName, ref portDetail);

            for (int i = 0; i < portName.Count; i++)
            {
                cmbPortList.Items.Add(portName[i] + " - " + portDetail[i]);
            }
            if (portName.Count > 0)
            {
                // The first port is selected. Initial mode is applied only when at least one port
                // exists; otherwise the controls stay as they were.
                cmbPortList.SelectedIndex = 0;
                IRFormButtonControl(EnumIRControl.Initial);
            }
        }

        #endregion

        #region GatewayProcess

        /// <summary>
        /// Gateway Connect Process
        /// </summary>
        private bool GWInitialDisp()
        {
            // Zeroing the count first means a failed list request leaves no devices from an
            // earlier connect to iterate.
            _deviceList.NumberOfDevice = 0;

            // Get List
            if (!GetDeviceListReport())
            {
                return false;
            }

            // The topology is needed before display, because GetSubnetID walks it for every
            // device.
            if (!GetTopologyReport())
            {
                return false;
            }
           
            dgvDeviceList.Rows.Clear();
            _deviceInfoList = new List<SOLNELIODevice>();

            #region FilterEvaluation

            #region statistics of number of devices (DeviceRole judgement)

            // Number of devices included in Topology report
            int beforeFilter = 0;
            for (int i = 0; i < _deviceList.NumberOfDevice; i++)
            {
                if ((_deviceList.DeviceList[i].DeviceType &
                3) != 0)
                {
                    beforeFilter++;
                }
            }

            #endregion

            #region modelname acquisition & filtering

            int afterFilter = 0;

            // Devices with neither role bit, and devices whose tag lacks the filter text, are
            // marked by zeroing DeviceType in _deviceList itself. The next loop keeps only nonzero
            // entries. The filter is an ordinal, case-sensitive substring test: "FT" keeps
            // "FT-101" but drops "ft-101", and an empty filter keeps all.
            for (int i = 0; i < _deviceList.NumberOfDevice; i++)
            {
                // not meet the judgment criteria
                if ((_deviceList.DeviceList[i].DeviceType &
                    3) == 0)
                {
                    _deviceList.DeviceList[i].DeviceType = 0;
                }
                else
                {
                    afterFilter++;
                    string deviceTag = SOLNELIOCommon.trim0(Encoding.UTF8.GetString(_deviceList.DeviceList[i].DeviceTag.Text));

                    // DeviceTag filter
                    if (!textFilter.Text.Equals("") && !deviceTag.Contains(textFilter.Text))
                    {
                        _deviceList.DeviceList[i].DeviceType = 0;
                    }
                }
            }

            // _deviceInfoList keeps the gateway's order, which sets the row order and every
            // per-device array index.
            for (int j = 0; j < _deviceList.NumberOfDevice; j++)
            {
                if ((_deviceList.DeviceList[j].DeviceType &
                3) != 0)
                {
                    _deviceInfoList.Add(_deviceList.DeviceList[j]);
                }
            }

            #endregion

            #endregion

            GWInitialDeviceDisp();

            // Rebuilt on every connect. Add throws on a duplicate subnet:tag key, such as two
            // devices with the same tag under the unknown subnet, and the exception reaches the
            // catch in BtnGWConnect_Click.
            _IndexDict = new Dictionary<string, int>();
            for (int i = 0; i < _deviceInfoList.Count; i++)
            {
                // Only rows that were actually added are mapped, since the fill stops early if the
                // connection drops.
                if (dgvDeviceList != null && dgvDeviceList.Rows.Count > i)
                {
                    string identifier = dgvDeviceList["NetworkID", i].Value.ToString() + ":" + (string)dgvDeviceList["DeviceTag", i].Value;
                    _IndexDict.Add(identifier, i);
                }
            }

            return true;
        }
        
        /// <summary>
        /// Make commands to restart the device
        /// </summary>
        private byte RestartIRProcess()
        {
            #region Instruction code setting

            byte attribute = 0x00;

            // instruction code
            byte command = 0x00;

            // data to be transmitted
            byte[] data = new byte[] 
            {
                0x01
            };

            byte[] rstData = new byte[] 
            {
                0x03
            };

            // receive data
            byte[] recvData = new byte[0];
            #endregion

            byte comm = 0;

            try
            {

                // Two writes with the same leading arguments, mirroring SoftwareRestart's data1
                // then data2. The first must answer 0 before the second is sent.
                comm = _IRComm.WriteRequest(0x02, 0x01, 0x03, attribute, command, data, ref recvData);

                if (comm != 0)
                {
                    return comm;
                }

                comm = _IRComm.WriteRequest(0x02, 0x01, 0x03, attribute, command, rstData, ref recvData);
                // Operation accepted from the second write counts as success, as the gateway write
                // confirm does. A 0 also returns 0, through the else branch.
                if(comm == (byte)EnumServiceFeedBackCode.operaionAccepted)
                {
                    return 0;
                }
                else
                {
                    return comm;
                }
            }
            finally
            {
                comm = 0xFF;
            }
        }

        #endregion

        #region Response Data Determination

        #region callback

        /// <summary>
        /// When an error occurs in the processing of the request, execute the error process
        /// </summary>
        private void YGSAPper_OnException(object sender, SOLNELIOClient.ExceptionDataEventArgs e)
        {
            // The sender carries a byte code, not the client object.
            byte val = (byte)sender;

            // These three codes end the connection. Any pending wait loop ends through
            // AbnormalEnd, the cleared flags stop StartRestart and the detail loop, and the
            // controls return to Initial. Other codes are only logged.
            if (val == (byte)SOLNELIOCommon.ExceptionFunction.Disconnect ||
                val == (byte)SOLNELIOCommon.ExceptionFunction.SocketConnectionError ||
                val == (byte)SOLNELIOCommon.ExceptionFunction.SocketSendError)
            {
                _responseTimer.Stop();
                _requestFlag = EnumRequestFlag.AbnormalEnd;

                _isGWConnect = false;
                _isSession = false;

                ChangeGatewayColorConnectButton(false);
                GWFormButtonControl(EnumControl.Initial);

                MessageBlink(false);
                ChangeLabelColor(Color.Red);

                // A disconnect shows the connection-lost message; the two socket errors show the
                // cannot-connect message.
                if (val == (byte)SOLNELIOCommon.ExceptionFunction.Disconnect)
                {
                    OutMessage(Resources.TOOLSTATUS_CONNECTIONLOST);
                }
                else
                {
                    OutMessage(Resources.TOOLSTATUS_CANTCONNECT);
                }
            }

            System.Diagnostics.Debug.WriteLine("YGSAPper_OnException: " + e.ExceptionMessage);
        }

        /// <summary>
        /// Response Data Determination Process
        /// </summary>
        private void YGSAPper_OnResponseData(object sender, SOLNELIOClient.ResponseDataEventArgs e)
        {
            // One callback can carry several messages back to back. Each Check method returns the
            // bytes it consumed, and the loop advances by that amount. For example, a 30-byte
            // session confirm followed by a 50-byte topology confirm moves index from 0 to 30,
            // then to 80, ending the loop.
            int length = e.Data.Length;
            int index = 0;

            try
            {
                while (index < length)
                {
                    // The remainder is copied so each parser sees its message starting at offset
                    // 0.
                    byte[] srcData = new byte[length - index];
                    Array.Copy(e.Data, index, srcData, 0, length - index);

                    SOLNELIOCommonHeader header = new SOLNELIOCommonHeader();
                    header.SetBytes(srcData);

                    switch (header.ServiceType)
                    {
                        case (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_SESSION_CON:       // Session
                            index += CheckSessionConfirm(srcData);
                            break;
                        case (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_DEVICE_LIST_REPORT_CON:       // Device list
                            index += CheckDeviceListConfirm(srcData);
                            break;
                        case (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_LEASE_CON:       // Lease
                            index += CheckLeaseConfirm(srcData);
                            break;

                        case (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_CLIENT_SERVER_CON:       // Client / Server
                            index += CheckClientServerConfirm(srcData);
                            break;

                        case (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_TOPOLOGY_REPORT_CON:       // Topology report
                            index += CheckTopologyReportConfirm(srcData);
                            break;

                        // An unknown service type abandons the rest of the buffer.
                        default:
                            System.Diagnostics.Debug.WriteLine("Not Supported Command ServiceType[" + header.ServiceType + "]");
                            index = length;
                            break;
                    }
                }
            }

            catch (Exception ex)
            {
                // A parse exception is only logged. _requestFlag is left as it was, so a waiting
                // caller then ends only through the timer or a lost connection.
                System.Diagnostics.Debug.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
            }
        }

        #endregion

        #region response data determination

        /// <summary>
        /// Determination of response data of Topology report request command
        /// </summary>
        private int CheckTopologyReportConfirm(byte[] srcData)
        {
            SOLNELIOCommonHeader header = new SOLNELIOCommonHeader();

            byte[] binHeader = new byte[header.GetHeaderSize()];
            Array.Copy(srcData, 0, binHeader, 0, header.GetHeaderSize());
            header.SetBytes(binHeader);

            // The header's DataSize bounds the body, so any following message stays in the buffer
            // for the next pass.
            int binSize = (int)header.DataSize;

            byte[] binData = new byte[binSize];
            Array.Copy(srcData, header.GetHeaderSize(), binData, 0, binSize);

            // Parsed into the shared report in place, with no transaction check. The report's
            // status alone decides the flag.
            _topologyReport.SetBytes(binData);

            if (_topologyReport.Status == 0)
            {
                _requestFlag = EnumRequestFlag.NormalEnd;
            }
            else
            {
                _requestFlag = EnumRequestFlag.AbnormalEnd;
            }

            return header.GetHeaderSize() + binSize;
        }

        /// <summary>
        /// Determination of response data of device list report request command
        /// </summary>
        private int CheckDeviceListConfirm(byte[] srcData)
        {
            // A new object replaces the list on every confirm. The body is taken as everything
            // after the header, so this parser always consumes the rest of the buffer.
            _deviceList = new SOLNELIODeviceListReportConfirm();

            SOLNELIOCommonHeader header = new SOLNELIOCommonHeader();

            byte[] binHeader = new byte[header.GetHeaderSize()];
            Array.Copy(srcData, 0, binHeader, 0, header.GetHeaderSize());
            header.SetBytes(binHeader);

            int binSize = srcData.Length - header.GetHeaderSize();

            byte[] binData = new byte[binSize];
            Array.Copy(srcData, header.GetHeaderSize(), binData, 0, binSize);

            _deviceList.SetBytes(binData);

            if (_deviceList.Status == 0)
            {
                _requestFlag = EnumRequestFlag.NormalEnd;
            }
            else
            {
                _requestFlag = EnumRequestFlag.AbnormalEnd;
            }

            return binHeader.Length + binData.Length;
        }

        /// <summary>
        /// Determination of response data of Lease generation request command
        /// </summary>
        private int CheckLeaseConfirm(byte[] srcData)
        {
            SOLNELIOCommonHeader header = new SOLNELIOCommonHeader();
            SOLNELIOLeaseConfirm leaseConfirm = new SOLNELIOLeaseConfirm();

            byte[] binHeader = new byte[header.GetHeaderSize()];
            Array.Copy(srcData, 0, binHeader, 0, header.GetHeaderSize());
            header.SetBytes(binHeader);

            // Like the device list parser, this takes everything after the header as the body and
            // so ends the receive loop.
            int binSize = srcData.Length - header.GetHeaderSize();

            byte[] binData = new byte[binSize];
            Array.Copy(srcData, header.GetHeaderSize(), binData, 0, binSize);

            leaseConfirm.SetBytes(binData);

            // Only the success path checks the transaction and the timeout; stale or late replies
            // return their size without touching the flag. A nonzero status sets AbnormalEnd
            // whichever request it belonged to.
            if (leaseConfirm.Status == 0)
            {
                if (_transactionID != header.TransactionID)
                {
                    return binHeader.Length + binData.Length;
                }

                // Response already timeout
                if (_requestFlag == EnumRequestFlag.Timeout)
                {
                    return binHeader.Length + binData.Length;
                }

                // The lease ID is stored before the flag changes, so the waiting caller finds it
                // set as soon as it sees NormalEnd.
                _responseLeaseID = leaseConfirm.LeaseID;
                _requestFlag = EnumRequestFlag.NormalEnd;
            }
            else
            {
                _requestFlag = EnumRequestFlag.AbnormalEnd;
            }

            return binHeader.Length + binData.Length;
        }

        #endregion

        #region Get each device individual information

        /// <summary>
        /// Start compulsory restart execution
        /// </summary>
        private bool SoftwareRestart(int listIndex, int dataIndex)
        {
            // Software Restart 1
            byte[] data1 = new byte[]{
                0x01
            };

            // Software Restart 2
            byte[] data2 = new byte[]{
                0x03
            };

            // The status cell shows restarting before the first write and keeps that text if both
            // steps go out.
            dgvDeviceList["Status", listIndex].Value = Resources.STATUS_RESTART;

            _requestFlag = EnumRequestFlag.Waiting;
            _responseTimer.Start();

            // The first write is awaited. Its confirm is handled by CheckClientServerConfirm's
            // write branch, where feedback 0 or 34 counts as success.
            _transactionID = _YGSAPper.TransactionID;
            _transactionID = _YGSAPper.WriteClientServer(_sessionID, _leaseID[dataIndex],
                SOLNELIOCommon.OID_UAPMO, 3, 0, 0, data1);

            // When receiving a response
            while (_requestFlag == EnumRequestFlag.Waiting)
            {
                System.Threading.Thread.Sleep(1);
                Application.DoEvents();

                // A connection dropped by the exception callback ends the wait as a failure.
                if(!_isGWConnect || !_isSession)
                {
                    _requestFlag = EnumRequestFlag.AbnormalEnd;
                }
            }

            _responseTimer.Stop();

            if (_requestFlag != EnumRequestFlag.NormalEnd)
            {
                return false;
            }
            // The second write is not awaited. _transactionID moves to it, so a late confirm for
            // the first write is ignored. The method reports success as soon as this is sent.
            _transactionID = _YGSAPper.WriteClientServer(_sessionID, _leaseID[dataIndex],
                SOLNELIOCommon.OID_UAPMO, 3, 0, 0, data2);

            return true;
        }

        /// <summary>
        /// Execute lease acquisition
        /// </summary>
        private bool RequestLeaseCreate(int listIndex)
        {
            // The device tag and its length (cast to byte) are sent. A tag longer than 255 bytes
            // wraps the length: 300 becomes 44.
            bool ret = false;
            _responseLeaseID = 0;

            _requestFlag = EnumRequestFlag.Waiting;
            _responseTimer.Start();

            _transactionID = _YGSAPper.TransactionID;
            _transactionID = _YGSAPper.YG_Lease_request(_sessionID, 0,
                        255, _deviceInfoList[listIndex].DeviceTag.Text,
                        (byte)_deviceInfoList[listIndex].DeviceTag.Text.Length, SOLNELIOCommon.REMOTE_TSAP_ID);

            // When receiving a response
            while (_requestFlag == EnumRequestFlag.Waiting)
            {
                System.Threading.Thread.Sleep(1);
                Application.DoEvents();

                if(!_isGWConnect || !_isSession)
                {
                    _requestFlag = EnumRequestFlag.AbnormalEnd;
                }

            }

            _responseTimer.Stop();

            if (_requestFlag == EnumRequestFlag.NormalEnd)
            {
                // The lease is stored by data index, and later reads for this device pick it by
                // the same index.
                _leaseID[listIndex] = _responseLeaseID;

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Execute lease acquisition
        /// </summary>
        private bool RequestLeaseCreate(byte[] deviceTag, ref uint leaseID)
        {
            // Same exchange as the index-based overload, but the lease comes back through leaseID
            // and _leaseID is left untouched.
            bool ret = false;
            _responseLeaseID = 0;

            _requestFlag = EnumRequestFlag.Waiting;
            _responseTimer.Start();

            _transactionID = _YGSAPper.TransactionID;
            _transactionID = _YGSAPper.YG_Lease_request(_sessionID, 0,
                        255, deviceTag, (byte)deviceTag.Length, SOLNELIOCommon.REMOTE_TSAP_ID);

            // When receiving a response
            while (_requestFlag == EnumRequestFlag.Waiting)
            {
                System.Threading.Thread.Sleep(1);
                Application.DoEvents();

                if (!_isGWConnect || !_isSession)
                {
                    _requestFlag = EnumRequestFlag.AbnormalEnd;
                }
            }

            _responseTimer.Stop();

            if (_requestFlag == EnumRequestFlag.NormalEnd)
            {
                leaseID = _responseLeaseID;

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Execute lease deletion
        /// </summary>
        private bool DeleteLease(byte[] networkAddress, uint leaseID)
        {
            // Sends a lease request that names an existing lease ID and network address, then
            // waits like the others. Its confirm is judged by CheckLeaseConfirm.
            bool ret = false;

            _requestFlag = EnumRequestFlag.Waiting;
            _responseTimer.Start();

            _transactionID = _YGSAPper.TransactionID;
            _transactionID = _YGSAPper.YG_Lease_request(_sessionID, 0,
                leaseID, 0, networkAddress, 0, 255,
                false, 1);

            // When receiving a response
            while (_requestFlag == EnumRequestFlag.Waiting)
            {
                System.Threading.Thread.Sleep(1);
                Application.DoEvents();

                if (!_isGWConnect || !_isSession)
                {
                    _requestFlag = EnumRequestFlag.AbnormalEnd;
                }
            }

            _responseTimer.Stop();

            if (_requestFlag == EnumRequestFlag.NormalEnd)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Get information of the target device
        /// </summary>
        /// <param name="listIndex">index of lease list</param>
        /// <param name="sensorRevision">target sensor revision</param>
        /// <returns>success or failure</returns>
        private bool GetSensorRevision(int listIndex, ref string sensorRevision)
        {
            // The sensor revision is requested with the device's lease. The reply text is read
            // only after NormalEnd.
            sensorRevision = string.Empty;

            _requestFlag = EnumRequestFlag.Waiting;
            _responseTimer.Start();

            _transactionID = _YGSAPper.TransactionID;
            _transactionID = _YGSAPper.GetClientServerStatus(_sessionID, _leaseID[listIndex],
                SOLNELIOCommon.OID_UAPMO, 1, 0, 0, false, false, false);

            // When receiving a response
            while (_requestFlag == EnumRequestFlag.Waiting)
            {
                System.Threading.Thread.Sleep(1);
                Application.DoEvents();

                if (!_isGWConnect || !_isSession)
                {
                    _requestFlag = EnumRequestFlag.AbnormalEnd;
                }
            }

            _responseTimer.Stop();

            // SFCError and every other non-normal result both return false. Only NormalEnd goes on
            // to read the reply.
            switch (_requestFlag)
            {
                case EnumRequestFlag.NormalEnd:
                    break;

                case EnumRequestFlag.SFCError:
                    return false;

                default:
                    return false;
            }

            if (_requestFlag != EnumRequestFlag.NormalEnd)
            {
                return false;
            }


            // Reads _tempReadBody, which CheckClientServerConfirm replaced with this reply's
            // parsed body before setting NormalEnd.
            sensorRevision = SOLNELIOCommon.trim0(Encoding.UTF8.GetString(_tempReadBody.GSResponseData.ResponseData));

            return true;
        }

        /// <summary>
        /// Get information of device model
        /// </summary>
        private bool GetModelName(int listIndex, ref string model, ref byte[] identNo)
        {
            model = string.Empty;

            _requestFlag = EnumRequestFlag.Waiting;
            _responseTimer.Start();

            _transactionID = _YGSAPper.TransactionID;
            _transactionID = _YGSAPper.GetClientServerStatus(_sessionID, _leaseID[listIndex],
                SOLNELIOCommon.OID_UAPMO, SOLNELIOCommon.UAPMO_IDENT_NO, 0, 0, false, false, false);

            // When receiving a response
            while (_requestFlag == EnumRequestFlag.Waiting)
            {
                System.Threading.Thread.Sleep(1);
                Application.DoEvents();

                if (!_isGWConnect || !_isSession)
                {
                    _requestFlag = EnumRequestFlag.AbnormalEnd;
                }
            }

            _responseTimer.Stop();

            switch (_requestFlag)
            {
                case EnumRequestFlag.NormalEnd:
                    break;

                case EnumRequestFlag.SFCError:
                    return false;

                default:
                    return false;
            }

            if (_requestFlag != EnumRequestFlag.NormalEnd)
            {
                return false;
            }

            // The first eight reply bytes are the identification number. They give the model name
            // here, and the caller checks support with the same bytes.
            identNo = new byte[8];
            Array.Copy(_tempReadBody.GSResponseData.ResponseData, 0, identNo, 0, 8);
            model = _DataConv.IdentNo2ModelName(identNo);

            return true;
        }

        /// <summary>
        /// Obtaining information of device energy acquisition
        /// </summary>
        private bool GetEnergyLeft(int listIndex, ref string energyLeft)
        {
            energyLeft = string.Empty;

            _requestFlag = EnumRequestFlag.Waiting;
            _responseTimer.Start();

            _transactionID = _YGSAPper.TransactionID;
            _transactionID = _YGSAPper.GetClientServerStatus(_sessionID, _leaseID[listIndex],
                SOLNELIOCommon.OID_UAPMO, SOLNELIOCommon.UAPMO_ENERGY_LEFT, 0, 0, false, false, false);

            // When receiving a response
            while (_requestFlag == EnumRequestFlag.Waiting)
            {
                System.Threading.Thread.Sleep(1);
                Application.DoEvents();

                if (!_isGWConnect || !_isSession)
                {
                    _requestFlag = EnumRequestFlag.AbnormalEnd;
                }
            }

            _responseTimer.Stop();

            switch (_requestFlag)
            {
                case EnumRequestFlag.NormalEnd:
                    break;

                case EnumRequestFlag.SFCError:
                    return false;

                default:
                    return false;
            }

            if (_requestFlag != EnumRequestFlag.NormalEnd)
            {
                return false;
            }


            // The reply is big-endian, so its bytes are swapped for BitConverter's little-endian
            // order. For example, [0x01,0x2C] gives 300; [0xFF,0xFF] gives -1, since ToInt16 is
            // signed.
            byte[] tempData = new byte[2];
            tempData[0] = _tempReadBody.GSResponseData.ResponseData[1]; // Least significant byte
            tempData[1] = _tempReadBody.GSResponseData.ResponseData[0]; // Most significant byte

            energyLeft = (BitConverter.ToInt16(tempData, 0)).ToString();

            return true;
        }

        #endregion

        #region Response data judgment

        /// <summary>
        /// Determination of response data of Client / Server command
        /// </summary>
        private int CheckClientServerConfirm(byte[] srcData)
        {
            // Every confirm replaces both temporary bodies before the transaction check, so a
            // getter must read _tempReadBody before another client/server confirm is parsed.
            SOLNELIOCommonHeader header = new SOLNELIOCommonHeader();
            _tempWriteBody = new SOLNELIOClientServerConfirmWrite();
            _tempReadBody = new SOLNELIOClientServerConfirm();

            byte[] binHeader = new byte[header.GetHeaderSize()];
            Array.Copy(srcData, 0, binHeader, 0, header.GetHeaderSize());
            header.SetBytes(binHeader);

            int binSize = (int)header.DataSize;

            byte[] binData = new byte[binSize];
            Array.Copy(srcData, header.GetHeaderSize(), binData, 0, binSize);

            // A confirm for an earlier transaction is skipped but still consumed, so the receive
            // loop moves past it.
            if (_transactionID != header.TransactionID)
            {
                return header.GetHeaderSize() + binSize;
            }

            // Response already timeout
            if (_requestFlag == EnumRequestFlag.Timeout)
            {
                return header.GetHeaderSize() + binSize;
            }

            // Byte 0 must be 0. Byte 9 then selects the read layout (131) or the write layout
            // (132); anything else ends the wait as a failure.
            if (binData[0] == 0)
            {
                // attribute
                if (binData[9] == 131)
                {
                    _tempReadBody.SetBytes(binData);

                    if (_tempReadBody.GSResponseData.ServiceFeedbackCode == 0)
                    {
                        _requestFlag = EnumRequestFlag.NormalEnd;
                    }
                    else
                    {
                        _requestFlag = EnumRequestFlag.SFCError;
                    }
                }
                // Software Restart
                else if (binData[9] == 132)
                {
                    _tempWriteBody.SetBytes(binData);

                    // For writes, feedback codes 0 and 34 both count as success. Any other code
                    // becomes SFCError.
                    if (_tempWriteBody.GSResponseData.ServiceFeedbackCode == 0 ||
                        _tempWriteBody.GSResponseData.ServiceFeedbackCode == (byte)EnumServiceFeedBackCode.operaionAccepted)
                    {
                        _requestFlag = EnumRequestFlag.NormalEnd;
                    }
                    else
                    {
                        _requestFlag = EnumRequestFlag.SFCError;
                    }
                }
                // Other command
                else
                {
                    _requestFlag = EnumRequestFlag.AbnormalEnd;
                }
            }
            else
            {
                _requestFlag = EnumRequestFlag.AbnormalEnd;
            }

            return header.GetHeaderSize() + binSize;
        }

        /// <summary>
        /// Determination of response data of Session requet
        /// </summary>
        private int CheckSessionConfirm(byte[] srcData)
        {
            SOLNELIOCommonHeader header = new SOLNELIOCommonHeader();
            SOLNELIOSessionConfirm sessionConfirm = new SOLNELIOSessionConfirm();

            byte[] binHeader = new byte[header.GetHeaderSize()];
            Array.Copy(srcData, 0, binHeader, 0, header.GetHeaderSize());
            header.SetBytes(binHeader);

            // The body length comes from the fixed session confirm size, not from the header's
            // DataSize.
            byte[] binData = new byte[sessionConfirm.GetDataDize()];
            Array.Copy(srcData, sessionConfirm.Header.GetHeaderSize(), binData, 0, sessionConfirm.GetDataDize());
            sessionConfirm.SetBytes(binData);

            // Both are cleared first, so any result other than success leaves no session behind.
            _isSession = false;
            _sessionID = 0;

            if (sessionConfirm.Status == 0)
            {
                // A zero session period is treated as a refusal even when the status is 0.
                if (sessionConfirm.SessionPeriod != 0)
                {
                    _isSession = true;
                    // The cast keeps only the low 16 bits: a header ID of 0x00012345 becomes
                    // 0x2345.
                    _sessionID = (ushort)header.SessionID;
                    _requestFlag = EnumRequestFlag.NormalEnd;
                }
                else
                {
                    _requestFlag = EnumRequestFlag.AbnormalEnd;
                }
            }
            else
            {
                _requestFlag = EnumRequestFlag.AbnormalEnd;
            }

            return binHeader.Length + binData.Length;
        }

        #endregion

        #region request service method

        /// <summary>
        /// device list request
        /// </summary>
        /// <returns></returns>
        private bool GetDeviceListReport()
        {
            // Requests the device list. CheckDeviceListConfirm replaces _deviceList and sets the
            // flag from its status.
            _requestFlag = EnumRequestFlag.Waiting;
            _responseTimer.Start();

            _YGSAPper.YG_Device_List_Report_request(_sessionID, false);

            // Until query receive
            while (_requestFlag == EnumRequestFlag.Waiting)
            {
                System.Threading.Thread.Sleep(1);
                Application.DoEvents();

                if (!_isGWConnect || !_isSession)
                {
                    _requestFlag = EnumRequestFlag.AbnormalEnd;
                }
            }

            _responseTimer.Stop();

            if (_requestFlag != EnumRequestFlag.NormalEnd)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// topology request
        /// </summary>
        /// <returns></returns>
        private bool GetTopologyReport()
        {
            // Requests the topology that GetSubnetID walks. CheckTopologyReportConfirm fills
            // _topologyReport.
            _requestFlag = EnumRequestFlag.Waiting;
            _responseTimer.Start();

            _YGSAPper.YG_Topology_Report_request(_sessionID);

            // Until query receive
            while (_requestFlag == EnumRequestFlag.Waiting)
            {
                System.Threading.Thread.Sleep(1);
                Application.DoEvents();

                if (!_isGWConnect || !_isSession)
                {
                    _requestFlag = EnumRequestFlag.AbnormalEnd;
                }
            }

            _responseTimer.Stop();

            if (_requestFlag != EnumRequestFlag.NormalEnd)
            {
                return false;
            }
            return true;
        }

        #endregion

        #endregion

        #endregion

        #region utility method

        #region System Timer

        /// <summary>
        /// at time of session timer elapsed
        /// </summary>
        private void _ResponseTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a pool thread. Only the volatile flag is written, and wait loops read it on
            // their next pass.
            _responseTimer.Stop();
            _requestFlag = EnumRequestFlag.Timeout;
        }

        #endregion

        #region for infrared communication

        /// <summary>
        /// Reads eight attributes over infrared in a fixed order and writes each into row 0. The
        /// first failure marks its cell "(Error)" and returns; support is checked last, so even an
        /// unsupported device shows every value.
        /// </summary>
        private EnumInfraredStatus GetandSetIRAttribute()
        {
            #region Get

            // Subnet ID
            string subnetID = string.Empty;
            // Device Tag
            string deviceTag = string.Empty;
            // Model
            string model = string.Empty;
            // Device Role
            string role = string.Empty;
            // EUI64
            string eui64 = string.Empty;
            // Radio Firmware
            string radiFirm = string.Empty;
            // Sensor Firmware
            string senFirm = string.Empty;
            // Battery
            string energyLeft = string.Empty;
            // Identification number
            byte[] identNo = new byte[0];


            // Subnet ID
            if (!GetIRSubnetID(ref subnetID))
            {
                dgvDeviceList["NetworkID", 0].Value = "(Error)";
                return EnumInfraredStatus.AttributeError;
            }
            dgvDeviceList["NetworkID", 0].Value = subnetID;

            // Device Tag
            if (!GetIRDeviceTag(ref deviceTag))
            {
                dgvDeviceList["DeviceTag", 0].Value = "(Error)";
                return EnumInfraredStatus.AttributeError;
            }
            dgvDeviceList["DeviceTag", 0].Value = deviceTag;

            // Model name
            if (!GetIRModelName(ref model, ref identNo))
            {
                dgvDeviceList["Model", 0].Value = "(Error)";
                return EnumInfraredStatus.AttributeError;
            }
            dgvDeviceList["Model", 0].Value = model;

            // Device Role
            if (!GetIRRole(ref role))
            {
                dgvDeviceList["DeviceRole", 0].Value = "(Error)";
                return EnumInfraredStatus.AttributeError;
            }
            dgvDeviceList["DeviceRole", 0].Value = role;


            // Reset before reading, so a failed read leaves an empty array that no later EUI64
            // read can match in BtnRestart_Click.
            _saveEUI64 = new byte[0];

            // EUI64
            if (!GetIREUI64(ref eui64, ref _saveEUI64))
            {
                dgvDeviceList["EUI64", 0].Value = "(Error)";
                return EnumInfraredStatus.AttributeError;
            }
            dgvDeviceList["EUI64", 0].Value = eui64;

            // Radio Firmware
            if (!GetIRRadioRevision(ref radiFirm))
            {
                dgvDeviceList["RadioRev", 0].Value = "(Error)";
                return EnumInfraredStatus.AttributeError;
            }
            dgvDeviceList["RadioRev", 0].Value = radiFirm;

            // Sensor Firmware
            if (!GetIRSensorRevision(ref senFirm))
            {
                dgvDeviceList["SensorRev", 0].Value = "(Error)";
                return EnumInfraredStatus.AttributeError;
            }
            dgvDeviceList["SensorRev", 0].Value = senFirm;

            // Battery
            if (!GetIREnergyLeft(ref energyLeft))
            {
                dgvDeviceList["EnergyLeft", 0].Value = "(Error)";
                return EnumInfraredStatus.AttributeError;
            }
            dgvDeviceList["EnergyLeft", 0].Value = energyLeft;
            #endregion

            #region AttributeCheck

            // check of Support Device
            dgvDeviceList.ClearSelection();
            if (!_DataConv.CheckValidDevice(identNo))
            {
                return EnumInfraredStatus.NotSupported;
            }

            #endregion

            return EnumInfraredStatus.Success;
        }


        // Battery
        private bool GetIREnergyLeft(ref string energyLeft)
        {
            #region Get

            byte[] rcvData = new byte[0];

            // A return byte of 0 means success for every ReadRequest here; anything else fails the
            // attribute.
            byte comm = _IRComm.ReadRequest(0x02, 0x01, 103, 0x00, 0x00, ref rcvData);

            if (comm != 0)
            {
                return false;
            }

            byte[] temp = new byte[2];

            // Same byte swap and signed conversion as GetEnergyLeft on the gateway side.
            temp[0] = rcvData[1];       // Least significant byte
            temp[1] = rcvData[0];       // Most significant byte

            energyLeft = (BitConverter.ToInt16(temp, 0)).ToString();

            #endregion

            return true;
        }


        // Sensor Revision
        private bool GetIRSensorRevision(ref string sensorRev)
        {
            #region Get

            byte[] rcvData = new byte[0];

            byte comm = _IRComm.ReadRequest(0x02, 0x01, 1, 0x00, 0x00, ref rcvData);

            if (comm != 0)
            {
                return false;
            }

            sensorRev = SOLNELIOCommon.trim0(Encoding.UTF8.GetString(rcvData));
            #endregion

            return true;
        }

        // Radio Revision
        private bool GetIRRadioRevision(ref string radioRev)
        {
            #region Get

            byte[] rcvData = new byte[0];

            byte comm = _IRComm.ReadRequest(0x00, 0x01, 22, 0x00, 0x00, ref rcvData);

            if (comm != 0)
            {
                return false;
            }

            radioRev = SOLNELIOCommon.trim0(Encoding.UTF8.GetString(rcvData));
            #endregion

            return true;
        }

        // EUI64
        private bool GetIREUI64(ref string eui64, ref byte[] srcEUI64)
        {
            #region Get

            byte[] rcvData = new byte[0];

            // The first eight bytes are kept raw in srcEUI64 for comparison, then shown as four
            // upper-case hex groups.
            byte comm = _IRComm.ReadRequest(0x00, 0x01, 1, 0x00, 0x00, ref rcvData);

            if (comm != 0)
            {
                return false;
            }
            byte[] temp1 = new byte[2];
            byte[] temp2 = new byte[2];
            byte[] temp3 = new byte[2];
            byte[] temp4 = new byte[2];

            srcEUI64 = new byte[8];
            Array.Copy(rcvData, 0, srcEUI64, 0, 8);

            Array.Copy(rcvData, 0, temp1, 0, 2);
            Array.Copy(rcvData, 2, temp2, 0, 2);
            Array.Copy(rcvData, 4, temp3, 0, 2);
            Array.Copy(rcvData, 6, temp4, 0, 2);

            eui64 = ByteArrayToHexString(temp1).ToUpper() + ":" + ByteArrayToHexString(temp2).ToUpper() +
                    ":" + ByteArrayToHexString(temp3).ToUpper() + ":" + ByteArrayToHexString(temp4).ToUpper();
            #endregion

            return true;
        }

        // Device Role
        private bool GetIRRole(ref string role)
        {
            #region Get

            byte[] rcvData5 = new byte[0];

            byte comm = _IRComm.ReadRequest(0x00, 0x01, 5, 0x00, 0x00, ref rcvData5);

            if (comm != 0)
            {
                return false;
            }

            // Big-endian role word with the same bits as the gateway path. When neither bit is
            // set, role stays empty and the method still returns true.
            ushort device = (ushort)((rcvData5[0] << 8) | rcvData5[1]);

            role = string.Empty;

            if ((device & 1) == 1 &&
                (device & 2) == 2)
            {
                role = Resources.STRING_ROLE_IOROUTER;
            }
            else if ((device & 1) == 1)
            {
                role = Resources.STRING_ROLE_IO;
            }
            else if ((device & 2) == 2)
            {
                role = Resources.STRING_ROLE_ROUTER;
            }

            #endregion

            return true;
        }

        // ModelName
        private bool GetIRModelName(ref string model, ref byte[] identNo)
        {
            #region Get

            byte[] rcvData64 = new byte[0];

            byte comm = _IRComm.ReadRequest(0x02, 0x01, 64, 0x00, 0x00, ref rcvData64);

            if (comm != 0)
            {
                return false;
            }

            identNo = new byte[8];
            // The first eight bytes are the identification number that GetandSetIRAttribute later
            // checks for support.
            Array.Copy(rcvData64, 0, identNo, 0, 8);
            model = _DataConv.IdentNo2ModelName(identNo);
            #endregion

            return true;
        }

        // DeviceTag
        private bool GetIRDeviceTag(ref string deviceTag)
        {
            #region Get

            byte[] rcvData = new byte[0];

            byte comm = _IRComm.ReadRequest(0x00, 0x01, 8, 0x00, 0x00, ref rcvData);

            if (comm != 0)
            {
                return false;
            }

            deviceTag = SOLNELIOCommon.trim0(Encoding.UTF8.GetString(rcvData));
            return true;
            #endregion
        }

        // BackboneID
        private bool GetIRSubnetID(ref string subnetID)
        {
            #region Get

            byte[] rcvData = new byte[0];

            byte comm = _IRComm.ReadRequest(0x00, 0x09, 11, 0x00, 0x00, ref rcvData);

            if (comm != 0)
            {
                return false;
            }

            // Big-endian: [0x00,0x0C] gives "12".
            ushort dev = (ushort)((rcvData[0] << 8) | rcvData[1]);

            subnetID = dev.ToString();
            return true;
            #endregion
        }

        /// <summary>
        /// change availability of window object
        /// </summary>
        /// <param name="mode">mode of window object</param>
        private void IRFormButtonControl(EnumIRControl mode)
        {
            // Invoke blocks the caller until the UI thread has applied the mode.
            if (this.InvokeRequired)
            {
                IRFormButtonControlDelegate d = new IRFormButtonControlDelegate(IRFormButtonControl);
                this.Invoke(d, mode);
            }
            else
            {
                switch (mode)
                {
                    case EnumIRControl.AllOff:
                        cmbConnectType.Enabled = false;
                        cmbPortList.Enabled = false;
                        btnConnectIR.Enabled = false;
                        btnRestart.Enabled = false;
                        dgvDeviceList.Enabled = false;
                        break;

                    case EnumIRControl.Initial:
                        cmbConnectType.Enabled = true;
                        cmbPortList.Enabled = true;
                        btnConnectIR.Enabled = true;
                        btnRestart.Enabled = false;
                        dgvDeviceList.Enabled = false;
                        break;

                    case EnumIRControl.Connected:
                        cmbConnectType.Enabled = false;
                        cmbPortList.Enabled = false;
                        btnConnectIR.Enabled = true;
                        btnRestart.Enabled = true;
                        dgvDeviceList.Enabled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// change color of background in connectbutton of Gateway
        /// </summary>
        /// <param name="connect">connect or not</param>
        private void ChangeGatewayColorConnectButton(bool connect)
        {
            // Same marshalling pattern as ChangeLabelColor: a lost connection is reported on the
            // client's thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new changeColorConnectButtonDelegate(ChangeGatewayColorConnectButton), connect);
                return;
            }
            if (connect)
            {
                // Turquoise means connected and Coral disconnected, for both connect buttons.
                btnGatewayConnect.BackColor = Color.Turquoise;
            }
            else
            {
                btnGatewayConnect.BackColor = Color.Coral;
            }
        }

        /// <summary>
        /// change color of background in connectbutton of Infrared
        /// </summary>
        /// <param name="connect">connect or not</param>
        private void ChangeIRColorConnectButton(bool connect)
        {
            if (connect)
            {
                btnConnectIR.BackColor = Color.Turquoise;
            }
            else
            {
                btnConnectIR.BackColor = Color.Coral;
            }
        }
        
        #endregion

        #region utility

        /// <summary>
        /// byte to hex string
        /// </summary>
        /// <param name="bytes">target data</param>
        /// <returns>with conversion to hex</returns>
        private string ByteArrayToHexString(byte[] bytes)
        {
            // StringBuilder
            StringBuilder hexData = new StringBuilder(bytes.Length * 2);
            // Two lowercase digits per byte: 0x0A gives "0a" and 0xFF gives "ff". Callers
            // upper-case the result.
            foreach (byte tempByte in bytes)
            {
                // LessThan16 concatenates 0
                if (tempByte < 16) hexData.Append('0');
                hexData.Append(Convert.ToString(tempByte, 16));
            }
            return hexData.ToString();
        }

        /// <summary>
        /// Get serial port names and details
        /// </summary>
        /// <param name="portName">PortName</param>
        /// <param name="portDetail">PortDetail</param>
        private void GetSerialPortNameAndDetail(ref List<string> portName, ref List<string> portDetail)
        {
            portName = new List<string>();
            portDetail = new List<string>();

            try
            {
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"(COM[1-9][0-9]?[0-9]?)");

                // 何故かWin32_SerialPortから取得できる情報ではポート名を
                // ハードウェアに紐付けることができない為、
                // ManagementClass経由でPnpEntityから直接を情報を取得する
                System.Management.ManagementClass cimClass = new System.Management.ManagementClass("Win32_PnPEntity");
                // Every Plug and Play device is scanned, and only those whose Name contains "(COM"
                // are kept.
                foreach (System.Management.ManagementObject port in cimClass.GetInstances())
                {
                    object val = port.GetPropertyValue("Name");
                    if (val == null)
                    {
                        continue;
                    }

                    string name = val.ToString();
                    int startIndex = name.IndexOf("(COM");
                    if (startIndex >= 0)
                    {
                        // For example, "USB Serial Device (COM3)" becomes "COM3": the text after
                        // the parenthesis, with ")" removed.
                        string portNumber = name.Substring(startIndex + 1).Replace(")", "");

                        portName.Add(portNumber);
                        // The Caption is kept as the detail shown after " - " in the port combo.
                        string detail = (string)port.GetPropertyValue("Caption");
                        portDetail.Add(detail);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any query failure empties both lists, so the port combo stays empty and
                // BtnIRConnect_Click returns early.
                System.Diagnostics.Trace.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
                portName = new List<string>();
                portDetail = new List<string>();
            }
        }
        #endregion

        #region Error&Message print

        /// <summary>
        /// Insert a blink at the message
        /// </summary>
        /// <param name="start">start or stop blinking</param>
        private void MessageBlink(bool start)
        {
            // The first tick finds _messageON true and shows the text, the next tick blanks it,
            // and so on.
            if (start)
            {
                _messageON = true;
                _messageTimer.Start();
            }
            else
            {
                // Stopping restores the last message, so the label never stays blank after
                // blinking.
                _messageTimer.Stop();
                _messageON = false;
                OutMessage(_messageText);
            }
        }

        /// <summary>
        /// print message (non multi-threading)
        /// </summary>
        /// <param name="messageText">message</param>
        private void OutMessage(string messageText)
        {
            // Saved so blinking and MessageBlink(false) can restore it.
            _messageText = messageText;
            OutputMessageLabel(messageText);
        }

        /// <summary>
        /// Message timer elapsed event
        /// also display blink
        /// </summary>
        private void _messageTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_messageON)
            {
                OutputMessageLabel(_messageText);
                _messageON = false;
            }
            else
            {
                OutputMessageLabel(string.Empty);
                _messageON = true;
            }
        }

        /// <summary>
        /// print message (multi-threading)
        /// </summary>
        /// <param name="message">message</param>
        private void OutputMessageLabel(string message)
        {
            #region safety code

            try
            {
                #endregion

                if (this.InvokeRequired)
                {
                    // Invoke blocks the timer thread until the UI thread runs it. During wait
                    // loops the UI thread does so from DoEvents.
                    this.Invoke(new messageLabelDelegate(OutputMessageLabel), message);
                    return;
                }

                statusLabel.Text = message;
                // DoEvents repaints the label during long work, but it also lets queued clicks
                // run, which the busy flag and disabled controls guard against.
                Application.DoEvents();

                #region safety code

            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
            }

            #endregion
        }

        /// <summary>
        /// change color of message (for multi-threading)
        /// </summary>
        /// <param name="cColor">fore color</param>
        private void ChangeLabelColor(Color cColor)
        {
            #region safety code

            try
            {
                #endregion

                if (this.InvokeRequired)
                {
                    // Same marshalling pattern as OutputMessageLabel, for the label color.
                    this.Invoke(new changeLabelColorDelegate(ChangeLabelColor), cColor);
                    return;
                }
                statusLabel.ForeColor = cColor;

                #region safety code

            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
            }
            #endregion
        }

        #endregion

        /// <summary>
        /// releace resource
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The timers are static, so they are stopped before disposal to prevent later ticks
            // reaching this form.
            if (_messageTimer != null)
            {
                _messageTimer.Stop();
                _messageTimer.Dispose();
            }

            if (_responseTimer != null)
            {
                _responseTimer.Stop();
                _responseTimer.Dispose();
            }

            if (_YGSAPper != null)
            {
                _YGSAPper.Dispose();
            }

            if (_IRComm != null)
            {
                _IRComm.Dispose();
            }

            // Any wait loop still spinning sees a value other than Waiting and ends.
            _requestFlag = EnumRequestFlag.AbnormalEnd;
            
            // The current address and gateway type are saved on every Dispose, and MainForm_Shown
            // reloads them at the next start.
            _commSetting.IPAddress = ipAddressControl.Text;
            _commSetting.GatewayType = cmbGWType.Text;

            _settingXML.Save(_commSetting);

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
    #endregion
    }
}
