/*
 * Defines the codes shared by the tool and the library: request kinds, device feedback codes,
 * predefined commands and the bit fields of the first APDU byte. It also defines a data holder
 * that carries one request and its result through events.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.IrDAComLib
{
    /// <summary>
    /// Request Enum to C# App
    /// </summary>
    public enum EnumRequestType : byte
    {
        NON = 0x00,
        /// <summary>
        /// READ, WRITE and EXECUTETE use the same numbers as the matching ASL service types.
        /// </summary>
        READ = 0x03, //3cmd//3rd layer service//UDO read
        WRITE = 0x04,
        EXECUTETE = 0x05,
        WAKEUP = 0x63 //99 Need magic//To avoid protocol problem
    }

    /// <summary>
    /// Wireless Technology Blank Board Service Feed Back Codes
    /// </summary>
    public enum EnumServiceFeedBackCode : byte
    {
        /// <summary>
        /// 0x00 and 0x22 are the only codes for which IrDACommManager extracts user data. 0xFF is
        /// what the manager returns when receiving or checking a reply fails.
        /// </summary>
        success = 0x00, //Success
        operaionAccepted = 0x22, //Operation Accepted
        userException = 0xFF //Some error which be invoked by app or Library
    }

    /// <summary>
    /// Predefined Command of Wireless Tag HH 
    /// </summary>
    public enum EnumRequestCommand : byte
    {
        NON = 0x00,
        /// <summary>
        /// UDO command:
        /// Read Tag Name
        /// </summary>
        READ_TAGNAME = 0x01,
        /// <summary>
        /// UDO command:
        /// Read EUI-64 Code
        /// </summary>
        READ_EUI64 = 0x02,
        /// <summary>
        /// UDO command:
        /// Read Serial Number
        /// </summary>
        READ_IDENTNO = 0x03,
        /// <summary>
        /// From Libarary command:
        /// Read UDO-Header(54byte)
        /// </summary>
        GET_UDOHEADER = 0x04
    }


    /// <summary>
    /// Definition of Frame Control field (AL header = One byte)
    /// </summary>
    enum EnumASLPrimitiveType : byte
    {
        /// <summary>
        /// Request
        /// </summary>
        REQUEST_PRIMITIVE = 0x00,
        /// <summary>
        /// Value of bit 7 of the first APDU byte. Frames sent by IRComm leave this bit clear.
        /// </summary>
        RESPONSE_PRIMITIVE = 0x01
    }

    /// <summary>
    /// Value of bits 5-6 of the first APDU byte, which decides how many object-ID bytes come before
    /// the request ID.
    /// </summary>
    enum EnumASLObjectIDAddrMode : byte
    {
        /// <summary>
        /// 4 bit Address mode
        /// </summary>
        FOUR_BIT_OBJECTID_MODE = 0x00,
        /// <summary>
        /// 8 bit Address mode
        /// </summary>
        EIGHT_BIT_OBJECTID_MODE = 0x01,
        /// <summary>
        /// 16 bit Address mode[Not Implemented]
        /// </summary>
        SIXTEEN_BIT_OBJECTID_MODE = 0x02,
        /// <summary>
        /// inferred Address mode[Not Implemented]
        /// </summary>
        INFERRED_OBJECTID_MODE = 0x03
    }

    /// <summary>
    /// Value of bits 0-4 of the first APDU byte. IRComm sends only read, write and execute.
    /// </summary>
    enum EnumASLServiceType : byte
    {
        /// <summary>
        /// publish<-
        /// </summary>
        ASL_PUBLISH_SERVICE = 0x00,
        /// <summary>
        /// Alert<-
        /// </summary>
        ASL_ALERT_SERVICE = 0x01,
        /// <summary>
        /// AlertAck<-
        /// </summary>
        ASL_ALERT_ACK_SERVICE = 0x02,
        /// <summary>
        /// Read<->
        /// </summary>
        ASL_READ_SERVICE = 0x03,
        /// <summary>
        /// Write<->
        /// </summary>
        ASL_WRITE_SERVICE = 0x04,
        ASL_EXECUTE_SERVICE = 0x05,
        ASL_TUNNEL_SERVICE = 0x06
    }
    
    /// <summary>
    /// IrDAComLib's frame,for avoid primitive type&char
    /// </summary>
    public class IrDAMCommData : EventArgs
    {
        /// <summary>
        /// The defaults give an empty, non-null CommData. RequestCommand keeps its zero value, NON.
        /// </summary>
        public IrDAMCommData()
        {
            ServiceType = EnumRequestType.NON;
            DstPort = 0x00;
            DstObjectID = 0x00;
            DstAttrMethod = 0x00;
            CommData = new byte[0];
            SFC = 0x00;
        }

        public EnumRequestType ServiceType { get; set; }
        public EnumRequestCommand RequestCommand { get; set; } //<-high order application layer manegement
        public byte DstPort { get; set; }
        public byte DstObjectID { get; set; }
        public byte DstAttrMethod { get; set; }
        /// <summary>
        /// Holds the payload to send or the data read back.
        /// </summary>
        public byte[] CommData { get; set; }
        public byte SFC { get; set; } //CAUTION SFC is handled  at only IrDACommManager

    }
}
