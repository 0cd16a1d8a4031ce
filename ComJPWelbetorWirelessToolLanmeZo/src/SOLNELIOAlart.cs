/*
 * Plain holder for the fields of an alert message, with no serialization logic of its own. The
 * constructor creates the header, the 16-byte network address and the tiem object, so none of them
 * starts out null.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    [Serializable()]
    public class SOLNELIOAlart
    {
        public SOLNELIOAlart()
        {
            Header = new SOLNELIOCommonHeader();
            NetworkAddress = new in6_Addr();
            tiem = new YGSAPTAITime();
        }

        public SOLNELIOCommonHeader Header { get; set; }   // メッセージ共通部

        public in6_Addr NetworkAddress { get; set; }
        public ushort EndpointPort { get; set; }
        public ushort ObjectID { get; set; }
        public YGSAPTAITime tiem { get; set; }
        public byte AClass { get; set; }
        public byte Direction { get; set; }
        public byte Category { get; set; }
        public byte Type { get; set; }
        public byte Priority { get; set; }
        /// <summary>
        /// DataLength and Data are separate properties; nothing in this class keeps them
        /// consistent.
        /// </summary>
        public ushort DataLength { get; set; }
        public string Data { get; set; }
        public uint DataCRC { get; set; }             // メッセージ個別部チェックサム

    }
}
