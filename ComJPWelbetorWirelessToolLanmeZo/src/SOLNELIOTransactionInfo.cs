/*
 * Holds transaction info as a two-byte size plus data, and GetSize is 2 + TransactionInfoSize. The
 * parameterless constructor leaves the size at 0 and TransactionInfoData null, which is written as
 * just the size field.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    [Serializable()]
    public class SOLNELIOTransactionInfo
    {
        public SOLNELIOTransactionInfo()
        {
        }
        public SOLNELIOTransactionInfo(int transactionInfoSize)
        {
            TransactionInfoSize = (ushort)transactionInfoSize;
            TransactionInfoData = new byte[transactionInfoSize];
        }

        public ushort TransactionInfoSize { get; set; }
        public byte[] TransactionInfoData { get; set; }

        public int GetSize()
        {
            return (2 + TransactionInfoSize);
        }
    } // end of class SOLNELIOTransactionInfo
}
