/*
 * Wraps received bytes with the local time of receipt, taken from DateTime.Now in the constructor;
 * the array reference is stored and not copied.
 */
using System;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    /// <summary>
    ///     パブリッシュ受信用クラス
    /// </summary>
    public class PublishResponseClass
    {
        //コンストラクタ
        public PublishResponseClass(byte[] srcData)
        {
            nowdateTime = DateTime.Now;
            responseData = srcData;
        }

        //受信時刻
        public DateTime nowdateTime { get; set; }

        //受信データ
        public byte[] responseData { get; set; }
    }
}
