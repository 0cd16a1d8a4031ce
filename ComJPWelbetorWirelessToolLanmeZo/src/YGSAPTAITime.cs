/*
 * Holds a TAI time as 4-byte unsigned seconds plus a 2-byte fraction; GetSize returns 6, the width
 * the message classes read and write for it.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    /// <summary>
    ///     SOLNELIO TAI時刻クラス
    /// </summary>
    [Serializable()]
    public class YGSAPTAITime
    {
        public uint Second
        {
            get;
            set;
        }
        public ushort Fraction { get; set; }
        public int GetSize()
        {
            return (4 + 2);
        }

        //--------------------------------------------
        //コンストラクタ

        //PCコンストラクタ
        public YGSAPTAITime()
        {
        }
    }
}
