/*
 * Holds the request echo parsed from replies. The write form has only type, object and feedback
 * code; the read and execute form adds a length and the returned data. Each GetSize gives its
 * form's size in bytes.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    [Serializable()]
    public class SOLNELIOResponseDataWrite
    {
        public SOLNELIOResponseDataWrite()
        {
        }

        public byte RequestType { get; set; }
        public ushort ObjectID { get; set; }
        public byte ServiceFeedbackCode { get; set; }


        public int GetSize()
        {
            return (4);
        }
    }

    [Serializable()]
    public class SOLNELIOResponseDataReadExecute
    {
        public SOLNELIOResponseDataReadExecute()
        {

        }
        public SOLNELIOResponseDataReadExecute(int responseLength)
        {
            ResponseData = new byte[responseLength];
        }

        public byte RequestType { get; set; }
        public ushort ObjectID { get; set; }
        public byte ServiceFeedbackCode { get; set; }
        public ushort ResponseLength { get; set; }
        public byte[] ResponseData { get; set; }


        public int GetSize()
        {
            // 1 + 2 + 1 + 2 fixed bytes plus the data, e.g. 6 + 10 = 16 for ResponseLength 10. The
            // parameterless constructor leaves ResponseData null until something assigns it.
            return (6 + ResponseLength);
        }
    }
}
