/*
 * Plain holder for the fields of a publish/subscribe message (lease ID, two-part send time,
 * payload text and checksum); the constructor creates its header, and the class has no
 * serialization logic of its own.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    [Serializable()]
    public class SOLNELIOPublishSubscribe
    {
        public SOLNELIOPublishSubscribe()
        {
            Header = new SOLNELIOCommonHeader();
        }

        public SOLNELIOCommonHeader Header { get; set; }   // メッセージ共通部

        public uint LeaseID { get; set; }
        public uint TxSeconds { get; set; }
        public uint TxUseconds { get; set; }
        public string pdata { get; set; }
        public uint DataCRC { get; set; }             // メッセージ個別部チェックサム
    }
}
