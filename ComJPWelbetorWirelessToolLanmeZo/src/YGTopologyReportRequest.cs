/*
 * Builds a topology report request made of the common header alone, with DataSize zero. Unlike the
 * system diagnostics request, it returns Header.GetBytes(false) directly without copying it.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    //----------------------------------------------------
    // トポロジーレポートリクエストクラス
    //----------------------------------------------------

    /// <summary>
    ///     Topology information report request
    /// </summary>
    [Serializable()]
    public class YGTopologyReportRequest
    {
        public YGTopologyReportRequest()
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
            byte[] bytes = Header.GetBytes(false);
            return bytes;
        }
    }
}
