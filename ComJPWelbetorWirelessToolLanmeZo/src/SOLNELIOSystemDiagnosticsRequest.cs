/*
 * Builds a system diagnostics request made of the common header alone, with DataSize set to zero
 * and no payload or data CRC.
 */
using System;
using System.Text;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    //----------------------------------------------------
    // システム状態リクエストクラス
    //----------------------------------------------------

    /// <summary>
    ///     System diagnostics request
    /// </summary>
    [Serializable()]
    public class SOLNELIOSystemDiagnosticsRequest
    {
        //----------------------------------------------------
        //コンストラクタ
        public SOLNELIOSystemDiagnosticsRequest()
        {
            Header = new SOLNELIOCommonHeader();
        }

        //----------------------------------------------------
        //フィールド

        public SOLNELIOCommonHeader Header { get; set; }

        public byte[] GetBytes()
        {
            Header.HeaderCRC = 0;
            Header.DataSize = 0;
            byte[] bytes = Header.GetBytes();

            // The header bytes are copied into a second array of the same length, so the returned
            // array is a separate object from the one Header.GetBytes produced.
            byte[] dataBytes = new byte[bytes.Length];
            Array.Copy(bytes, 0, dataBytes, 0, bytes.Length);

            return dataBytes;
        }
    }
}
