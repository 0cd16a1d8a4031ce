/*
 * Protocol constants plus shared static helpers: the checksum used in message trailers,
 * conversions between bytes, hex and strings, rounding a time up to the minute, and Windows Forms
 * file dialogs. The request classes call getCRC32 and then setCRC when they build messages. The
 * CRC table is filled lazily on the first checksum call. The two version properties are
 * process-wide settings that any caller can read or change.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    public class SOLNELIOCommon
    {
        // SOLNELIO general use
        public const ushort SOLNELIO_NETWORK_ID = 1;

        // Alert ALERT_CATEGORY
        public const byte SOLNELIO_ALERT_CATEGORY_DEVICE = 0x00;
        public const byte SOLNELIO_ALERT_CATEGORY_NETWORK = 0x01;
        public const byte SOLNELIO_ALERT_CATEGORY_SECURITY = 0x02;
        public const byte SOLNELIO_ALERT_CATEGORY_PROCESS = 0x03;

        // Alert SESSION
        public const int SOLNELIO_SESSION_ID_CREATE = 0;
        public const int SOLNELIO_SESSION_PERIOD_INFINITE = -1;
        public const int SOLNELIO_SESSION_PERIOD_DELETE = 0;

        // ステータス対応
        public const byte SOLNELIO_STATUS_SUCCESS = 0x00;
        public const byte SOLNELIO_STATUS_NOT_ACCESSIBLE = 0x0E;
        public const byte SOLNELIO_STATUS_CACHE_MISS = 0x0F;
        public const byte SOLNELIO_STATUS_INVALID_LEASE = 0x11;
        public const byte SOLNELIO_STATUS_LEASE_EXPIRED = 0xFF;
        public const byte SOLNELIO_STATUS_FAILURE = 0xFA;

        // リース関連

        public const int LEASE_ID_CREATE = 0;
        public const int LEASE_PERIOD_INFINITE = 0;

        public const byte LEASE_TYPE_CLIENT = 0x00;
        public const byte LEASE_TYPE_SERVER = 0x01;
        public const byte LEASE_TYPE_PUBLISHER = 0x02;
        public const byte LEASE_TYPE_SUBSCRIBER = 0x03;
        public const byte LEASE_TYPE_BULK_TRANSFER_CLIENT = 0x04;
        public const byte LEASE_TYPE_BULK_TRANSFER_SERVER = 0x05;
        public const byte LEASE_TYPE_ALERT_SUBSCRIPTION = 0x06;

        // Client/Server ClientMessage通信

        public const byte GS_REQUEST_TYPE_READ = 0x03;
        public const byte GS_REQUEST_TYPE_WRITE = 0x04;
        public const byte GS_REQUEST_TYPE_EXECUTE = 0x05;
        public const byte TARGET_SELECTOR_NONE = 0x00;
        public const byte TARGET_SELECTOR_TAGID = 0x00;
        public const byte TARGET_SELECTOR_ADDRESS = 0x01;

        public const byte CLSV_BUFFER_DISABLED = 0x00;
        public const byte CLSV_BUFFER_ENABLED = 0x01;
        public const byte CLSV_TRANSFER_MODE_NONE = 0x00;

        public const ushort LOCAL_TSAP_ID = 0x00;   // UAP所属のロ－カルエンドポイントのTSAP ID(0x00)
        public const ushort LOCAL_OID = 0x0000;     // 独立変数アドレスでは0(後に付加するデ－タの数に関係なく)
        public const ushort REMOTE_TSAP_ID = 0x02; // 相手UAPが所属するリモ－トエンドポイントのTSAP ID(0x02)
        public const ushort REMOTE_OID = 0x0004;   // 独立変数アドレスにて要素の数分付加する
        public const ushort GS_LEASE_UPDATE_POLICY_PERIODIC = 0x0000;	// リ－スを定期更新
        public const ushort GS_LEASE_UPDATE_POLICY_COST = 0x0001;	// リ－スをデ－タ要求時に更新
        public const byte GS_LEASE_PERIOD_DEFAULT = 0x00;	// ルータの提示値を受け入れる
        public const byte GS_LEASE_PERIOD = 0xFF;	// リ－ス要求時に提示する値
        public const byte GS_LEASE_PHASE = 0x00;	// ２個以上のリ－ス要求が同時期になるのを回避
        public const byte GS_LEASE_STALE_LIMIT = 0x30;	// 同一リクエストに対してキャッシュ最新化しているときに受け入れ可能な時間

        public const ushort OID_UAPMO = 0x0001;    // UAプロセスマネジメントオブジェクトの旧OID
        public const ushort OID_UDO = 0x0002;      //ユニバーサルデバイスオブジェクトの旧OID
        public const ushort OID_CO = 0x0003;       // コンフィギュレーションオブジェクトの新OID

        public const ushort UAPMO_ENERGY_LEFT = 0x0067;   // UAPMOのEnergyLeft
        public const ushort UAPMO_IDENT_NO = 0x0040;	// Identification Number

        public const ushort CO_COMM_ENDPOINT = 0x0002;

        public const ushort GSAP_SESSION_ID_INIT = 0x0000;
        public const ushort GSAP_TRANSACTION_ID_INIT = 0x0001;

        public const byte STATUS_DISCONNECTED = 0x00;
        public const byte STATUS_JOINED = 0x01;
        public const byte STATUS_SEC_JOIN_REQUEST_RECEIVED = 0x04;
        public const byte STATUS_SEC_JOIN_RESPONSE_SENT = 0x05;
        public const byte STATUS_SM_JOIN_RECEIVED = 0x06;
        public const byte STATUS_SM_JOIN_RESPONSE_SENT = 0x07;
        public const byte STATUS_SM_CONTRACT_JOIN_RECEIVED = 0x08;
        public const byte STATUS_SM_CONTRACT_JOIN_RESPONSE_SENT = 0x09;
        public const byte STATUS_SEC_CONFIRM_RECEIVED = 0x0A;
        public const byte STATUS_SEC_CONFIRM_RESPONSE_SENT = 0x0B;
        public const byte STATUS_JOINED_AND_CONFIGURED = 0x14;

        /// <summary>
        /// Both version settings start at SOLNELIO_VERSION_NEW and are shared by every user of the
        /// class in the process.
        /// </summary>
        private static byte _solnelioVersion = SOLNELIOCommon.SOLNELIO_VERSION_NEW;
        private static byte _solnelioVersion4Modbus = SOLNELIOCommon.SOLNELIO_VERSION_NEW;
        public static byte SOLNELIO_VERSION
        {
            get { return _solnelioVersion; }
            set { _solnelioVersion = value; }
        }
        public static byte SOLNELIO_VERSION_4MODBUS
        {
            get { return _solnelioVersion4Modbus; }
            set { _solnelioVersion4Modbus = value; }
        }

        public const int PUBLISH_TRANSACTION_WRITE_RECORD = 500;

        public const byte SOLNELIO_VERSION_USER = 0xFF;  // ユーザー
        public const byte SOLNELIO_VERSION_OLD = 0x04;   // 旧モデム向け
        public const byte SOLNELIO_VERSION_NEW = 0xF0;   // 新モデム向け


        public const byte ExceptionConnectionLost = 0xFF;
        public const byte ExceptionYFGW410Client = 0xFE;
        public const byte ExceptionCantConnet = 0xFD;

        /// <summary>
        /// Code that SOLNELIOClient passes as the sender of OnException (and as the Function of
        /// ResponseDataEventArgs). Disconnect, SocketConnectionError and SocketSendError end the
        /// connection; SocketException reports a framing fault and the link stays up.
        /// </summary>
        public enum ExceptionFunction : byte
        {
            None = 0x00,
            SocketException = 0x01,
            SocketSendError = 0xFD,
            SocketConnectionError = 0xFE,
            Disconnect = 0xFF
        }

        /// <summary>
        /// Target selector of a device list request, as TARGET_SELECTOR_TAGID and
        /// TARGET_SELECTOR_ADDRESS.
        /// </summary>
        public enum DeviceTargetSelect : byte
        {
            DEVICE_TAG_SELECTION = TARGET_SELECTOR_TAGID,
            DEVICE_ADDRESS_SELECTION = TARGET_SELECTOR_ADDRESS
        }

        //####### 転送処理のためのパラメータ指定

        private const uint CRC32POLY = 0x82F63B78;
        private const int CRCTableSize = 256;

        private static readonly uint[] crcTable = new uint[CRCTableSize];
        /// <summary>
        /// Tells getCRC32 whether crcTable still has to be filled by makeCRCtable.
        /// </summary>
        private static bool crcTableinit = false;

        /// <summary>
        /// For each byte value i, shifts eight times, XORing in the polynomial whenever the bit
        /// shifted out is 1. Entry 0 therefore stays 0.
        /// </summary>
        private static void makeCRCtable()
        {
            uint _data;
            // CRC値テーブルを作成する
            for (uint i = 0; i < CRCTableSize; ++i)
            {
                _data = i;
                for (int j = 8; j > 0; --j)
                {
                    if ((_data & 1) == 1)
                        _data = ((_data >> 1) ^ CRC32POLY);
                    else
                        _data >>= 1;
                }

                // 値を格納
                crcTable[i] = _data;
            }
        }


        // 32bitでCRCの計算をする関数
        public static uint getCRC32(byte[] srcData, int size)
        {
            uint i;
            uint _data = 0xFFFFFFFF;

            // The table is built on the first call and reused by every later call.
            if (!crcTableinit)
            {
                makeCRCtable();
                crcTableinit = true;
            }


            i = 0;
            while (i < size)
            {
                // Each step XORs the running value with the next input byte, uses the low byte of
                // the result to pick a table entry, and XORs that entry into the value shifted
                // right by eight. size must not exceed srcData.Length. With size 0 the result is
                // 0xFFFFFFFF ^ 0xFFFFFFFF = 0.
                _data = ((_data >> 8) & 0x00FFFFFF) ^ crcTable[((uint)_data ^ srcData[i]) & 0xFF];

                ++i;
            }

            _data ^= 0xFFFFFFFF;

            return (_data);
        }

        /// <summary>
        /// Writes crcCode into the last four bytes of the array, lowest byte first: 0x11223344
        /// makes the array end in 44 33 22 11. The array must be at least 4 bytes long.
        /// </summary>
        public static void setCRC(byte[] srcData, uint crcCode)
        {
            int length = srcData.Length;
            srcData[length - 1] = (Byte)((crcCode & 0xff000000) >> 24);
            srcData[length - 2] = (Byte)((crcCode & 0x00ff0000) >> 16);
            srcData[length - 3] = (Byte)((crcCode & 0x0000ff00) >> 8);
            srcData[length - 4] = (Byte)(crcCode & 0x000000ff);
        }

        /// <summary>
        /// Reads four bytes from index with the first as the highest byte, the reverse of setCRC's
        /// order: 44 33 22 11 gives 0x44332211.
        /// </summary>
        public static uint RecvCRC(byte[] srcData, int index)
        {
            uint v0 = srcData[index];
            uint v1 = srcData[index + 1];
            uint v2 = srcData[index + 2];
            uint v3 = srcData[index + 3];

            return (v0 << 24 | v1 << 16 | v2 << 8 | v3);
        }

        /// <summary>
        /// Finds the first NUL byte, keeps the bytes before it and decodes them as UTF-8; with no
        /// NUL, all bytes are kept. Example: bytes of "AB\0C" give "AB".
        /// </summary>
        public static string trim0(byte[] srcData)
        {
            int index = Array.IndexOf(srcData, (byte)0);
            if (index == -1)
            {
                index = srcData.Length;
            }
            byte[] data = new byte[index];
            for (int i = 0; i < index; i++)
            {
                data[i] = srcData[i];
            }
            return (System.Text.Encoding.UTF8.GetString(data));
        }

        /// <summary>
        /// Decodes exactly the first size bytes. NUL bytes inside them stay in the result, and a
        /// size larger than the array throws.
        /// </summary>
        public static string trim0(byte[] srcData, int size)
        {
            byte[] data = new byte[size];
            for (int i = 0; i < size; i++)
            {
                data[i] = srcData[i];
            }
            return (System.Text.Encoding.UTF8.GetString(data));
        }

        /// <summary>
        /// Cuts at the first NUL: "AB\0CD" gives "AB", and a string without NUL comes back
        /// unchanged.
        /// </summary>
        public static string trim0(string srcData)
        {
            int index = srcData.IndexOf("\0");
            if (index == -1) return (srcData);
            return (srcData.Substring(0, index));
        }

        /// <summary>
        /// Cuts at the first space anywhere, not only at the end: "AB CD " gives "AB", and a
        /// leading space gives "".
        /// </summary>
        public static string trimSpace(string srcData)
        {
            int index = srcData.IndexOf(" ");
            if (index == -1) return (srcData);
            return (srcData.Substring(0, index));
        }

        //----------------------
        // 文字列への変換
        //----------------------
        public static string ToHexString(byte[] bytes)
        {
            // Two lowercase hex digits per byte; the '0' pad is needed because
            // Convert.ToString(val, 16) drops the leading zero. Example: {0x0A, 0xFF} gives
            // "0aff".
            StringBuilder txt = new StringBuilder(bytes.Length * 2);
            //文字置き換え
            foreach (byte val in bytes)
            {
                if (val < 0x10) txt.Append('0');
                txt.Append(Convert.ToString(val, 16));
            }
            return (txt.ToString());
        }

        //----------------------
        // 文字列への変換
        //----------------------
        public static string To16Strings(byte[] srcData)
        {
            // A null array gives "". Otherwise bytes are space-separated and the trailing space is
            // trimmed: {0x0A, 0xFF} gives "0a ff".
            if (srcData == null) return ("");
            StringBuilder txt = new StringBuilder(srcData.Length * 2);
            //文字置き換え
            foreach (byte val in srcData)
            {
                if (val < 0x10)
                {
                    txt.Append('0');
                }
                txt.Append(Convert.ToString(val, 16));
                txt.Append(" ");
            }
            return (txt.ToString().TrimEnd());
        }

        //----------------------
        // １バイト表示へ変換
        //----------------------
        public static string convertbyte2hex(byte src)
        {
            // Always two hex digits after the prefix: 0x0A gives "0x0a".
            StringBuilder sb = new StringBuilder(4);
            sb.Append("0x");
            if (src < 0x10)
                sb.Append('0');
            sb.Append(System.Convert.ToString(src, 16));
            return (sb.ToString());
        }
        //----------------------
        //  16進文字列からデコード
        //----------------------

        public static byte[] FromHexString(string str)
        {
            // Reads pairs of hex digits in either case, and an odd last character is ignored:
            // "0aF" gives {0x0A}. Any non-hex pair throws FormatException.
            int len = str.Length / 2;
            byte[] res = new byte[len];
            int idx = 0;

            for (int i = 0; i < len; i++)
            {
                res[i] = System.Convert.ToByte(str.Substring(idx, 2), 16);
                idx += 2;
            }

            return (res);
        }

        // datetimeの秒切捨て（59秒補正）
        public static DateTime DateTimeSecCorrection(DateTime srcDateTime)
        {
            try
            {
                // Rounds up to the next whole minute unless the time is already on one. The format
                // drops fractions of a second, 59 seconds are added, and then the seconds are set
                // to 00. Examples: 10:15:00 becomes 10:15:59, then 10:15:00; 10:15:01 becomes
                // 10:16:00; 10:15:00.5 stays 10:15:00. The result's Kind is Unspecified.
                DateTime prevDateTime = srcDateTime;

                string prevDateStr = string.Format("{0}/{1}/{2} {3}:{4}:{5}",
                    prevDateTime.Year, prevDateTime.Month, prevDateTime.Day,
                    prevDateTime.Hour, prevDateTime.Minute, prevDateTime.Second);

                // DateTime.Parse uses the current culture. If it cannot read the year/month/day
                // form, the catch returns DateTime.MinValue. Adding seconds can roll over to the
                // next day or year, e.g. Dec 31 23:59:30 becomes Jan 1 00:00.
                prevDateTime = DateTime.Parse(prevDateStr).AddSeconds(59);
                prevDateStr = string.Format("{0}/{1}/{2} {3}:{4}:00",
                    prevDateTime.Year, prevDateTime.Month, prevDateTime.Day,
                    prevDateTime.Hour, prevDateTime.Minute);

                return (DateTime.Parse(prevDateStr));
            }
            catch
            {
                return (DateTime.MinValue);
            }

        }

        /// <summary>
        /// Shows a save dialog that proposes fileName plus ".csv" and asks before overwriting.
        /// Returns the chosen path, or an empty string on cancel. Like any Windows Forms dialog, it
        /// must run on an STA thread.
        /// </summary>
        public static string saveCSVFile(string fileName)
        {
            SaveFileDialog dialog = new SaveFileDialog()
            {
                FileName = fileName + ".csv",
                Filter = "CSV(*.csv)|*.csv|All(*.*)|*.*",
                FilterIndex = 1,
                Title = "Select CSV File",
                RestoreDirectory = true,
                OverwritePrompt = true,
                CheckPathExists = true
            };

            using (dialog)
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return (dialog.FileName);
                }
                else return string.Empty;
            }
        }

        /// <summary>
        /// Shows an open dialog that accepts only an existing file and uses message as its title.
        /// Returns the chosen path, or an empty string on cancel.
        /// </summary>
        public static string selectCSVFile(string defaultFileName, string message)
        {
            OpenFileDialog dialog = new OpenFileDialog()
            {
                FileName = defaultFileName,
                Filter = "CSV File(*.csv)|*.csv|All(*.*)|*.*",
                Title = message,
                RestoreDirectory = true,
                CheckFileExists = true,
                CheckPathExists = true
            };

            using (dialog)
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return (dialog.FileName);
                }
                else return string.Empty;
            }
        }

        /// <summary>
        /// Shows a save dialog that starts with NewFile.jpg and uses addMessage as its title.
        /// Returns the chosen path, or "" on cancel.
        /// </summary>
        public static string saveJpgFileInput(string addMessage)
        {
            SaveFileDialog dialog =
            new SaveFileDialog()
            {
                FileName = "NewFile.jpg",
                InitialDirectory = @"",
                Filter = "jpg file(*.jpg)|*.jpg|All(*.*)|*.*",
                FilterIndex = 1,
                Title = addMessage,
                RestoreDirectory = true,
                OverwritePrompt = true,
                CheckPathExists = true
            };

            using (dialog)
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return (dialog.FileName);
                }
                return ("");
            }
        }

    }
}
