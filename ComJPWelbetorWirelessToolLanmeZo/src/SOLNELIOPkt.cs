/*
 * Builds and parses the byte frames of a set of request and confirm messages. Each request
 * serializes its data fields, writes a CRC-32 over them into the data buffer, sets the shared
 * 18-byte SOLNELIOCommonHeader's DataSize to the data length, serializes that header with its own
 * CRC and returns the header followed by the data. Each confirm's SetBytes reads only the data
 * part, starting from index 0, and leaves Header untouched, so the 18 header bytes must be
 * stripped and parsed separately, for example with SOLNELIOCommonHeader.SetBytes. Multi-byte
 * integers pass through ByteSwap.swap around BitConverter in both directions, so encoding and
 * decoding use the same byte order. The parsers store the received CRCs without checking them, and
 * on input that is too short Array.Copy throws.
 */
using System;
using System.Linq;
using System.Text;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    /// <summary>
    /// Fixed 18-byte header: Version (1), ServiceType (1), then SessionID, TransactionID, DataSize
    /// and HeaderCRC (4 bytes each) at offsets 2, 6, 10 and 14.
    /// </summary>
    public class SOLNELIOCommonHeader
    {
        public byte    Version{get;set;}
        public byte    ServiceType{get;set;}
        public UInt32  SessionID{get;set;}
        public UInt32  TransactionID{get;set;}
        public UInt32  DataSize{get;set;}
        public UInt32  HeaderCRC{get;set;}

        /// <summary>
        /// Serializes the header, with CRCError choosing between the real checksum and a forced
        /// one. Only the first 14 bytes are copied in, and offset is 14 when getCRC32 runs, so the
        /// CRC covers Version through DataSize. The buffer and the computed value go to setCRC, so
        /// whatever the HeaderCRC property holds never reaches the output.
        /// </summary>
        public byte[] GetBytes( bool CRCError )
        {
            //http://www.atmarkit.co.jp/fdotnet/dotnettips/027getbytes/getbytes.html

            //Integerを byte[] に変換
            byte[] yInt32Ver = new byte[1];
            yInt32Ver[0] = Version;

            byte[] yInt32ServiceType = new byte[1];
            yInt32ServiceType[0] = ServiceType;

            // Each 4-byte field passes through ByteSwap.swap before BitConverter.GetBytes, whose
            // output follows the machine's byte order; SetBytes reverses this the same way, so a
            // value written here reads back unchanged.
            byte[] yInt32SessionID = BitConverter.GetBytes( ByteSwap.swap( SessionID ) );
            byte[] yInt32TransactionID = BitConverter.GetBytes( ByteSwap.swap( TransactionID ) );
            byte[] yInt32DataSize = BitConverter.GetBytes( ByteSwap.swap( DataSize ) );
            byte[] yInt32HeaderCRC = BitConverter.GetBytes( ByteSwap.swap( HeaderCRC ) );	//MicroSoftが出力するのはLittleEndian、IPはnetworkbyteOrderのBigEndian

            //結合して保存
            byte[] byteAll = new byte[ yInt32Ver.Length+yInt32ServiceType.Length+yInt32SessionID.Length+yInt32TransactionID.Length+yInt32DataSize.Length+yInt32HeaderCRC.Length ];

            //from で指定したバッファから、to で指定したバッファへ、length バイトのメモリ ブロックをコピーします。
            int offset = 0;
            System.Array.Copy( yInt32Ver, 0, byteAll, offset, yInt32Ver.Length );
            offset += yInt32Ver.Length;

            System.Array.Copy( yInt32ServiceType, 0,byteAll, offset, yInt32ServiceType .Length );
            offset += yInt32ServiceType.Length;

            System.Array.Copy( yInt32SessionID, 0, byteAll, offset, yInt32SessionID.Length );
            offset += yInt32SessionID.Length;

            System.Array.Copy( yInt32TransactionID, 0, byteAll , offset, yInt32TransactionID.Length );
            offset += yInt32TransactionID.Length;

            System.Array.Copy( yInt32DataSize, 0, byteAll , offset, yInt32DataSize.Length );
            offset += yInt32DataSize.Length;

            //CRCを求める
            uint crc = SOLNELIOCommon.getCRC32(byteAll, offset);

            if( CRCError == true )
            {
                // With CRCError true, 0xFFFFFFFF replaces the computed checksum, so the header's
                // CRC does not match its content unless the real CRC happened to equal 0xFFFFFFFF.
                // SOLNELIOLeaseRequest passes its own flag in here.
                crc = 0xFFFFFFFF;
            }

            SOLNELIOCommon.setCRC( byteAll, crc );

            return byteAll;
        }

        /// <summary>
        /// Same layout and CRC steps as GetBytes(bool) with CRCError false; the two copies must be
        /// changed together if the header layout changes.
        /// </summary>
        public byte[] GetBytes()
        {
            //http://www.atmarkit.co.jp/fdotnet/dotnettips/027getbytes/getbytes.html

            //Integerを byte[] に変換
            byte[] yInt32Ver = new byte[1];
            yInt32Ver[0] = Version;

            byte[] yInt32ServiceType = new byte[1];
            yInt32ServiceType[0] = ServiceType;

            byte[] yInt32SessionID = BitConverter.GetBytes(ByteSwap.swap(SessionID));
            byte[] yInt32TransactionID = BitConverter.GetBytes(ByteSwap.swap(TransactionID));
            byte[] yInt32DataSize = BitConverter.GetBytes(ByteSwap.swap(DataSize));
            byte[] yInt32HeaderCRC = BitConverter.GetBytes(ByteSwap.swap(HeaderCRC));	//MicroSoftが出力するのはLittleEndian、IPはnetworkbyteOrderのBigEndian

            //結合して保存
            byte[] byteAll = new byte[yInt32Ver.Length + yInt32ServiceType.Length + yInt32SessionID.Length + yInt32TransactionID.Length + yInt32DataSize.Length + yInt32HeaderCRC.Length];

            //from で指定したバッファから、to で指定したバッファへ、length バイトのメモリ ブロックをコピーします。
            int offset = 0;
            System.Array.Copy(yInt32Ver, 0, byteAll, offset, yInt32Ver.Length);
            offset += yInt32Ver.Length;

            System.Array.Copy(yInt32ServiceType, 0, byteAll, offset, yInt32ServiceType.Length);
            offset += yInt32ServiceType.Length;

            System.Array.Copy(yInt32SessionID, 0, byteAll, offset, yInt32SessionID.Length);
            offset += yInt32SessionID.Length;

            System.Array.Copy(yInt32TransactionID, 0, byteAll, offset, yInt32TransactionID.Length);
            offset += yInt32TransactionID.Length;

            System.Array.Copy(yInt32DataSize, 0, byteAll, offset, yInt32DataSize.Length);
            offset += yInt32DataSize.Length;

            //CRCを求める
            uint crc = SOLNELIOCommon.getCRC32(byteAll, offset);

            SOLNELIOCommon.setCRC(byteAll, crc);

            return byteAll;
        }

        /// <summary>
        /// Reads the 18-byte layout at fixed offsets 0, 1, 2, 6, 10 and 14. An empty array throws
        /// at srcBytes[0], an array shorter than 18 makes Array.Copy throw ArgumentException, and
        /// bytes past index 17 are ignored. HeaderCRC is stored as read and is not compared with a
        /// computed value.
        /// </summary>
        public void SetBytes( byte[] srcBytes )
        {
            Version = srcBytes[0];
            ServiceType = srcBytes[1];

            int nOffset = 2;
            byte[] byteSessionID = new byte[4];

            Array.Copy( srcBytes, nOffset, byteSessionID, 0, 4 );
            SessionID = ByteSwap.swap( BitConverter.ToUInt32( byteSessionID, 0 ) );

            nOffset += 4;
            byte[] byteTransactionID = new byte[4];

            Array.Copy( srcBytes, nOffset, byteTransactionID, 0, 4 );
            TransactionID = ByteSwap.swap( BitConverter.ToUInt32( byteTransactionID, 0 ) );

            nOffset += 4;
            byte[] byteDataSize = new byte[4];

            Array.Copy( srcBytes, nOffset, byteDataSize, 0, 4 );
            DataSize = ByteSwap.swap( BitConverter.ToUInt32( byteDataSize, 0 ) );

            nOffset += 4;
            byte[] byteHeaderCRC = new byte[4];

            Array.Copy( srcBytes, nOffset, byteHeaderCRC, 0, 4 );
            HeaderCRC = ByteSwap.swap( BitConverter.ToUInt32( byteHeaderCRC, 0 ) );

        }

        /// <summary>
        /// 18 = 1 + 1 + 4 * 4, the same as the array length GetBytes produces.
        /// </summary>
        public int GetHeaderSize()
        {
            //The SAP XDR stream protocol header size is HLen.(18Bytes)
            return 18;
        }
    }

    /// <summary>
    /// Device health request data: NumberOfDevices (2 bytes), 34 bytes for each RequestList entry,
    /// then the 4-byte DataCRC.
    /// </summary>
    [Serializable]
    public class SOLNELIODeviceHealthReportRequest
    {
        public SOLNELIOCommonHeader  Header{get;set;}
        public UInt16   NumberOfDevices{get;set;}
        public SOLNELIODeviceHealthRequest[] RequestList{get;set;}
        public UInt32  DataCRC{get;set;}

        /// <summary>
        /// RequestList starts as numberOfDevice null slots. Every slot must be assigned before
        /// GetDataDize or GetBytes, or they throw NullReferenceException. With numberOfDevice 0,
        /// GetDataDize throws IndexOutOfRangeException at RequestList[0].
        /// </summary>
        public SOLNELIODeviceHealthReportRequest( UInt16 numberOfDevice )
        {
            Header = new SOLNELIOCommonHeader();

            NumberOfDevices = numberOfDevice;
            RequestList = new SOLNELIODeviceHealthRequest[numberOfDevice]; 
        }

        /// <summary>
        /// Sizes every entry by entry 0, which always returns 34; for example, 3 devices give 2 +
        /// 34 * 3 + 4 = 108 bytes.
        /// </summary>
        public int GetDataDize()
        {
            return sizeof(UInt16)//NumberOfDevices
               + RequestList[0].GetDataDize()*NumberOfDevices
               + 4;//DataCRC
        }

        public byte[] GetBytes()
        {
            // Both CRC properties are zeroed before building. The computed checksums go only into
            // the byte arrays and are not stored back into these properties.
            DataCRC = 0;
            Header.HeaderCRC = 0;
            byte[] pData = new byte[GetDataDize()];

            int offset = 0;
            byte[] byteNumberOfDevices = BitConverter.GetBytes( ByteSwap.swap(NumberOfDevices) );
            System.Array.Copy( byteNumberOfDevices, 0, pData, offset, byteNumberOfDevices.Length );
            offset += byteNumberOfDevices.Length;

            // Entries are copied using the lengths of their own DeviceTag and NewtworkAddress
            // arrays. The constructor gives 16 bytes to each; any other length moves the layout
            // away from the 34-byte size allocated above, which leaves bytes unfilled or makes
            // Array.Copy throw.
            for( UInt16 i=0; i<NumberOfDevices; i++ )
            {
                pData[offset++] = RequestList[i].TargetSelector;
                pData[offset++] = RequestList[i].DeviceTagSize;

                System.Array.Copy( RequestList[i].DeviceTag,        0, pData, offset, RequestList[i].DeviceTag.Length );
                offset += RequestList[i].DeviceTag.Length;
                
                System.Array.Copy( RequestList[i].NewtworkAddress,  0, pData, offset, RequestList[i].NewtworkAddress.Length );
                offset += RequestList[i].NewtworkAddress.Length;
            }

            //CRCを求める
            uint crc = SOLNELIOCommon.getCRC32(pData, offset );//DataCRC以外が計算対象
            // After the loop, offset equals the data length minus 4, so the CRC passed here covers
            // everything except its own 4-byte slot.
            SOLNELIOCommon.setCRC(pData, crc);

            // DataSize counts only the data part, DataCRC included, and not the 18 header bytes;
            // for 3 devices it is 108, and the returned buffer is 126 bytes.
            Header.DataSize = (uint)GetDataDize();
            byte[] pHeader = Header.GetBytes(CRCError: false);

            byte[] buffer = new byte[pHeader.Length + pData.Length];//

            //ヘッダ
            System.Array.Copy(pHeader, 0, buffer, 0, pHeader.Length);
            //データ部
            System.Array.Copy(pData, 0, buffer, pHeader.Length, pData.Length);

            return buffer;
        }
    }

    /// <summary>
    /// Device health confirm data: Status (1), NumberOfDevices (2), 32 bytes per device (a 16-byte
    /// address and four 4-byte counters), then DataCRC (4).
    /// </summary>
    [Serializable]
    public class SOLNELIODeviceHealthReportConfirm
    {
        public SOLNELIOCommonHeader  Header{get;set;}
        public byte  Status{get;set;}
        public UInt16 NumberOfDevices{get;set;}
        public SOLNELIODeviceHealthReport[] DeviceHealthList{get;set;}
        public UInt32  DataCRC{get;set;}

        public SOLNELIODeviceHealthReportConfirm()
        {
            Header = new SOLNELIOCommonHeader();
        }

        // byte[]を変数にセットする
        public void SetBytes( byte[] srcBytes )
        {
            //先頭は SOLNELIOCommonHeader と SOLNELIOCommonHeaderは共通で、すでにセットされている

            int nOffset = 0;

            //data部
            Status = srcBytes[nOffset];
            nOffset += 1;

            // srcBytes must begin at Status, which is the first data byte. The count read here
            // sizes DeviceHealthList; a count of 0 gives an empty array, and the CRC is then read
            // at index 3. The input needs 3 + 32 * N + 4 bytes, for example 71 for two devices.
            byte[] byteNumberOfDevices = new byte[2];
            Array.Copy(srcBytes, nOffset, byteNumberOfDevices, 0, 2);
            NumberOfDevices = ByteSwap.swap( BitConverter.ToUInt16(byteNumberOfDevices, 0) );
            nOffset += 2;
            //List分を求める
            DeviceHealthList = new SOLNELIODeviceHealthReport[NumberOfDevices];//要素数を決める

            for (UInt16 i = 0; i < NumberOfDevices; i++ )
            {
                DeviceHealthList[i] = new SOLNELIODeviceHealthReport();

                // The address goes straight into the Bytes array of the in6_Addr that
                // SOLNELIODeviceHealthReport's constructor creates; 16 bytes are taken here,
                // whatever NetworkAddress.GetSize() returns.
                Array.Copy(srcBytes, nOffset, DeviceHealthList[i].NetworkAddress.Bytes, 0, 16);
                nOffset += 16;

                byte[] byteDpdusTransmitted = new byte[4];
                Array.Copy(srcBytes, nOffset, byteDpdusTransmitted, 0, 4);
                DeviceHealthList[i].DpdusTransmitted = ByteSwap.swap(BitConverter.ToUInt32(byteDpdusTransmitted, 0));
                nOffset += 4;

                byte[] byteDpdusReceived = new byte[4];
                Array.Copy(srcBytes, nOffset, byteDpdusReceived, 0, 4);
                DeviceHealthList[i].DpdusReceived = ByteSwap.swap(BitConverter.ToUInt32(byteDpdusReceived, 0));
                nOffset += 4;

                byte[] byteDpdusFailedTransmission = new byte[4];
                Array.Copy(srcBytes, nOffset, byteDpdusFailedTransmission, 0, 4);
                DeviceHealthList[i].DpdusFailedTransmission = ByteSwap.swap(BitConverter.ToUInt32(byteDpdusFailedTransmission, 0));
                nOffset += 4;

                byte[] byteDpdusFailedReception = new byte[4];
                Array.Copy(srcBytes, nOffset, byteDpdusFailedReception, 0, 4);
                DeviceHealthList[i].DpdusFailedReception = ByteSwap.swap(BitConverter.ToUInt32(byteDpdusFailedReception, 0));
                nOffset += 4;
            }
            // After the loop, nOffset is 3 + 32 * N (67 for two devices). DataCRC is stored as
            // read and not verified.
            byte[] byteDataCRC = new byte[4];

            Array.Copy(srcBytes, nOffset, byteDataCRC, 0, 4);
            DataCRC = ByteSwap.swap(BitConverter.ToUInt32(byteDataCRC, 0));
        }
    }
    /// <summary>
    /// One entry of SOLNELIODeviceHealthReportRequest's list, serialized field by field by that
    /// class.
    /// </summary>
    [Serializable]
    public class SOLNELIODeviceHealthRequest
    {
        public SOLNELIODeviceHealthRequest()
        {
            DeviceTag = new byte[16];
            NewtworkAddress = new byte[16];
        }

        public byte       TargetSelector{get;set;}
        public byte       DeviceTagSize{get;set;}
        public byte[]     DeviceTag{get;set;}//[16]
        public byte[]     NewtworkAddress{get;set;}//[16]

        /// <summary>
        /// 34 = 1 + 1 + 16 + 16, fixed whatever the arrays hold; SOLNELIODeviceHealthReportRequest
        /// multiplies it by the device count and adds the count and CRC separately.
        /// </summary>
        public int GetDataDize()
        {
            //The TargetSelector is a 1 byte unsigned integer.
            //The DeviceTagSize is a 1 byte unsigned integer.
            //The DeviceTag is an ASCII string of 16 characters.
            //The NetworkAddress is a 128 bit IPv6 address.
            return 34;
        }
    }
    /// <summary>
    /// Per-device counters filled by SOLNELIODeviceHealthReportConfirm.SetBytes.
    /// </summary>
    [Serializable]
    public class SOLNELIODeviceHealthReport
    {
        public SOLNELIODeviceHealthReport()
        {
            NetworkAddress = new in6_Addr();
        }

        public in6_Addr   NetworkAddress{get;set;}//sizeof(in6_Addr)
        public UInt32 DpdusTransmitted{get;set;}
        public UInt32 DpdusReceived{get;set;}
        public UInt32 DpdusFailedTransmission{get;set;}
        public UInt32 DpdusFailedReception{get;set;}

        /// <summary>
        /// The 16 counter bytes plus in6_Addr.GetSize(); the confirm parser itself always steps 16
        /// + 16 = 32 bytes per device.
        /// </summary>
        public int GetDataDize()
        {
            //case AC352 Rev3
            return NetworkAddress.GetSize() + 4 + 4 + 4 + 4;
        }
    }
    /// <summary>
    /// Device list request for a single target: 34 bytes of fields followed by the 4-byte DataCRC.
    /// </summary>
    [Serializable]
    public class SOLNELIODeviceListReportRequest
    {
        public SOLNELIODeviceListReportRequest()
        {
            Header = new SOLNELIOCommonHeader();
            DeviceTag = new byte[16];
            NetworkAddress = new byte[16];
        }

        public SOLNELIOCommonHeader  Header{get;set;}
        public byte    TargetSelector{get;set;}
        public byte    DeviceTagSize{get;set;}
        public byte[]  DeviceTag{get;set;}//[16]
        public byte[]  NetworkAddress{get;set;}//[16]
        public UInt32  DataCRC{get;set;}

        // クラスをbyte配列に変換
        public byte[] GetBytes()
        {
            DataCRC = 0;
            Header.HeaderCRC = 0;
            byte[] byteData = new byte[GetDataDize()];

            byteData[0] = TargetSelector;
            byteData[1] = DeviceTagSize;

            int nOffset = 2;
            // Exactly 16 bytes are copied from each array. An array shorter than 16 makes
            // Array.Copy throw, and bytes past 16 are dropped. DeviceTagSize is written as the
            // caller set it and is not derived from DeviceTag.
            Array.Copy( DeviceTag,          0, byteData, nOffset, 16 );
			nOffset += 16;
			
            Array.Copy( NetworkAddress,     0, byteData, nOffset, 16 );
			nOffset += 16;

			//CRCを求める
			uint crc = SOLNELIOCommon.getCRC32( byteData, nOffset );
			// nOffset is 34 when the CRC is computed, so the checksum covers the four fields and
			// fills the last 4 of the 38 data bytes.
			SOLNELIOCommon.setCRC( byteData, crc );

            //ヘッダと連結
			// ※ヘッダのみ付ける！
            Header.DataSize = (uint)(GetDataDize());
            // DataSize is 38, so the returned frame is 18 + 38 = 56 bytes.
            byte[] byteHeader = Header.GetBytes( CRCError: false );

        	byte[] borrow = new byte[byteHeader.Length + byteData.Length];//

        	//ヘッダ
        	System.Array.Copy( byteHeader,    0, borrow, 0,                     byteHeader.Length );
         	//データ部
        	System.Array.Copy( byteData     , 0, borrow, byteHeader.Length,     byteData.Length   );

        	return borrow;
        }
        /// <summary>
        /// 38 = 1 + 1 + 16 + 16 plus 4 for DataCRC. SOLNELIODeviceHealthRequest's 34 leaves the CRC
        /// out, because its owner adds it once.
        /// </summary>
        public int GetDataDize()
        {
            //The TargetSelector is a 1 byte unsigned integer.
            //The DeviceTagSize is a 1 byte unsigned integer.
            //The DeviceTag is an ASCII string of 16 characters.
            //The NetworkAddress is a 128 bit IPv6 address.
            return 38;
        }
    }

    /// <summary>
    /// Device list confirm data: Status, a 2-byte count, then for each device a fixed 28-byte part
    /// and five length-prefixed strings, then DataCRC. Entries vary in length, so each field's
    /// position is known only after the fields before it are read.
    /// </summary>
    [Serializable]
    public class SOLNELIODeviceListReportConfirm
    {
        public SOLNELIODeviceListReportConfirm()
        {
            Header = new SOLNELIOCommonHeader();
        }

        public SOLNELIOCommonHeader  Header{get;set;}
        public byte  Status{get;set;}

        public UInt16  NumberOfDevice{get;set;}
        public SOLNELIODevice[]  DeviceList{get;set;}
        public UInt32 DataCRC{get;set;}

        // byte[]を変数にセットする
        public void SetBytes( byte[] srcBytes )
        {
            //先頭は SOLNELIOCommonHeader と SOLNELIOCommonHeaderは共通で、すでにセットされている

            int nOffset = 0;

            //data部
            Status = srcBytes[nOffset];
            nOffset += 1;

            // As in the other confirms, index 0 is Status, not the header; the count sets how many
            // SOLNELIODevice entries are parsed.
            byte[] byteNumberOfDevices = new byte[2];
            Array.Copy(srcBytes, nOffset, byteNumberOfDevices, 0, 2);
            NumberOfDevice = ByteSwap.swap(BitConverter.ToUInt16(byteNumberOfDevices, 0));
            nOffset += 2;

            //List分を求める
            DeviceList = new SOLNELIODevice[NumberOfDevice];//要素数を決める

			// Worked size: with string lengths 5, 16, 3, 8 and 10, an entry takes 28 + 5 length
			// bytes + 42 = 75 bytes.
			for (UInt16 i = 0; i < NumberOfDevice; i++ )
			{
				DeviceList[i] = new SOLNELIODevice();

				// Fixed part: a 16-byte address, DeviceType (2), UniqueDeviceID (8, swapped as a
				// UInt64), PowerSupplyStatus and JoinStatus (1 each), 28 bytes in total.
				Array.Copy(srcBytes, nOffset, DeviceList[i].NetworkAddress, 0, 16);
				nOffset += 16;

				byte[] byteDeviceType = new byte[2];
				Array.Copy(srcBytes, nOffset, byteDeviceType, 0, 2);
				DeviceList[i].DeviceType = ByteSwap.swap(BitConverter.ToUInt16(byteDeviceType, 0));
				nOffset += 2;

				byte[] byteUniqueDeviceID = new byte[8];
				Array.Copy(srcBytes, nOffset, byteUniqueDeviceID, 0, 8);
				DeviceList[i].UniqueDeviceID = ByteSwap.swap(BitConverter.ToUInt64(byteUniqueDeviceID, 0));
				nOffset += 8;

				DeviceList[i].PowerSupplyStatus = srcBytes[nOffset];
				nOffset += 1;

				DeviceList[i].JoinStatus = srcBytes[nOffset];
				nOffset += 1;

                //Visible String分を求める
                int nManufacturerStringLength =0;
                // Each string is one length byte followed by that many bytes, so a length runs
                // from 0 to 255. A SOLNELIOVisibleString is created for that length, and its Size
                // is set to it.
                nManufacturerStringLength      = srcBytes[nOffset];
                nOffset += 1;

                //メモリ確保
                DeviceList[i].Manufacturer     = new SOLNELIOVisibleString( nManufacturerStringLength );
                DeviceList[i].Manufacturer.Size = (byte)nManufacturerStringLength;

				Array.Copy(srcBytes, nOffset, DeviceList[i].Manufacturer.Text, 0, nManufacturerStringLength);
				nOffset += nManufacturerStringLength;


				int nModelStringLength = 0;
				nModelStringLength = srcBytes[nOffset];
				nOffset += 1;

				DeviceList[i].Model = new SOLNELIOVisibleString( nModelStringLength );//構造体YGSAPVisibleStringは、24オクテットでなければならない でも実際は16
				DeviceList[i].Model.Size = (byte)nModelStringLength;
				// Model's copy is clamped to 16 bytes, while nOffset still advances by the full
				// length and Size keeps it. A longer Model is cut short in Text, but Revision
				// stays aligned: a length of 20 copies 16 bytes and skips 20.
				int t = nModelStringLength;//念のため
				if(t >16) t = 16;
				Array.Copy(srcBytes, nOffset, DeviceList[i].Model.Text, 0, t );
				nOffset += nModelStringLength;


                int nRevisionStringLength = 0;
                nRevisionStringLength = srcBytes[nOffset];
                nOffset += 1;

                DeviceList[i].Revision = new SOLNELIOVisibleString(nRevisionStringLength);
                DeviceList[i].Revision.Size = (byte)nRevisionStringLength;

                // Unlike Model, Revision, DeviceTag and SerialNo copy their full declared length
                // into Text.
                Array.Copy(srcBytes, nOffset, DeviceList[i].Revision.Text, 0, nRevisionStringLength);
				nOffset += nRevisionStringLength;


				int nDeviceTagStringLength = 0;
				nDeviceTagStringLength = srcBytes[nOffset];
				nOffset += 1;

                DeviceList[i].DeviceTag = new SOLNELIOVisibleString( nDeviceTagStringLength );
                DeviceList[i].DeviceTag.Size = (byte)nDeviceTagStringLength;

				Array.Copy(srcBytes, nOffset, DeviceList[i].DeviceTag.Text, 0, nDeviceTagStringLength);
				nOffset += nDeviceTagStringLength;


				int nSerialNoStringLength = 0;
				nSerialNoStringLength = srcBytes[nOffset];
				nOffset += 1;

                DeviceList[i].SerialNo = new SOLNELIOVisibleString( nSerialNoStringLength );
                DeviceList[i].SerialNo.Size = (byte)nSerialNoStringLength;

				Array.Copy(srcBytes, nOffset, DeviceList[i].SerialNo.Text, 0, nSerialNoStringLength);
				nOffset += nSerialNoStringLength;

			}

			// DataCRC directly follows the last device's SerialNo and is stored as read, without
			// verification.
			byte[] byteDataCRC = new byte[4];

			Array.Copy(srcBytes, nOffset, byteDataCRC, 0, 4);
			DataCRC = ByteSwap.swap(BitConverter.ToUInt32(byteDataCRC, 0));

		}
    }

    /// <summary>
    /// One parsed device. NetworkAddress is a plain 16-byte array, not an in6_Addr, and the five
    /// strings stay null until SetBytes assigns them.
    /// </summary>
    [Serializable]
    public class SOLNELIODevice
    {
		public SOLNELIODevice()
		{
			NetworkAddress = new byte[16];
		}

		public byte[] NetworkAddress{get;set;}//[16]
		public UInt16 DeviceType{get;set;}
		public UInt64 UniqueDeviceID{get;set;}
		public byte PowerSupplyStatus{get;set;}
		public byte JoinStatus{get;set;}

		public SOLNELIOVisibleString Manufacturer{get;set;}
		public SOLNELIOVisibleString Model{get;set;}
		public SOLNELIOVisibleString Revision{get;set;}
		public SOLNELIOVisibleString DeviceTag{get;set;}
		public SOLNELIOVisibleString SerialNo{get;set;}
	}

    /// <summary>
    /// Lease request data: LeaseID and LeasePeriod (4 bytes each); LeaseType, ProtcolType and
    /// GSAddrListSize (1 byte each); the address list items; the lease parameters; and DataCRC.
    /// </summary>
    [Serializable]
    public class SOLNELIOLeaseRequest
    {
        /// <summary>
        /// Creates elementCount items, each with an in6_Addr but no DeviceTag, plus lease
        /// parameters with no ConnectionInfo. Before GetDataDize or GetBytes, DeviceTag must be set
        /// on every item, and ConnectionInfo must be set whenever ConnectionInfoSize is above 0.
        /// </summary>
        public SOLNELIOLeaseRequest( int elementCount )
        {
            Header = new SOLNELIOCommonHeader();

            GSAddrListElement = new SOLNELIOLeaseGSNetworkAddressListItem[elementCount];
            for(int i = 0;i<elementCount;i++)
			{
                GSAddrListElement[i] = new SOLNELIOLeaseGSNetworkAddressListItem();
            }

            GSLeaseParam = new SOLNELIOLeaseParameters();
        }

        public SOLNELIOCommonHeader  Header{get;set;}
        public UInt32  LeaseID{get;set;}
        public UInt32  LeasePeriod{get;set;}
        public byte    LeaseType{get;set;}
        public byte    ProtcolType{get;set;}
        /// <summary>
        /// GSAddrListSize is written as set, while serialization loops over
        /// GSAddrListElement.Length; the two must agree for the count byte to describe the items
        /// that follow.
        /// </summary>
        public byte    GSAddrListSize{get;set;}

        public SOLNELIOLeaseGSNetworkAddressListItem[]   GSAddrListElement{get;set;}//array[GSAddrListSize]
        public SOLNELIOLeaseParameters  GSLeaseParam{get;set;}//sizeof(SOLNELIOLeaseParameters)=8+可変
        public UInt32  DataCRC{get;set;}

        /// <summary>
        /// Every item is sized as element 0, so all DeviceTags need the same GetSize(), and
        /// elementCount 0 throws IndexOutOfRangeException. Example, assuming DeviceTag.GetSize() is
        /// 17 and a 16-byte address: one item takes 1 + 17 + 16 + 8 = 42 bytes, and with
        /// ConnectionInfoSize 3 the data is 11 + 42 + 11 + 4 = 68 bytes.
        /// </summary>
        public int GetDataDize()
        {
            //The SOLNELIOLeaseGSNetworkAddressListItem is a structured object with at least 1 element, but is 21 elements max.
            //21*bytes
            //The SOLNELIOLeaseParameters object has at least 1 element, but is 4 elements max.

            return sizeof(UInt32)//LeaseID
                 + sizeof(UInt32)//LeasePeriod
                 + sizeof(byte)//LeaseType
                 + sizeof(byte)//ProtcolType
                 + sizeof(byte)//GSAddrListSize
                 +GSAddrListElement[0].GetSize()*GSAddrListElement.Length
                 + GSLeaseParam.GetSize()
                 + 4;//DataCRC
        }

        public byte[] GetBytes(bool CRCError )
        {
            DataCRC = 0;
            Header.HeaderCRC = 0;
            byte[] pData = new byte[GetDataDize()];

            int offset = 0;
            byte [] byteLeaseID = BitConverter.GetBytes( ByteSwap.swap( LeaseID ) );
            System.Array.Copy( byteLeaseID, 0, pData, offset, byteLeaseID.Length );
            offset += byteLeaseID.Length;

            byte[] byteLeasePeriod = BitConverter.GetBytes( ByteSwap.swap(LeasePeriod) );
            System.Array.Copy( byteLeasePeriod, 0, pData, offset, byteLeasePeriod.Length );
            offset += byteLeasePeriod.Length;

            pData[offset++] = LeaseType;
            pData[offset++] = ProtcolType;
            pData[offset++] = GSAddrListSize;


            // Each item writes TargetSelector, the Size byte and then GetSize() - 1 Text bytes, so
            // the tag takes exactly DeviceTag.GetSize() bytes, as
            // SOLNELIOLeaseGSNetworkAddressListItem.GetSize counts. The address and four UInt16
            // fields (8 bytes) follow.
            for( int i=0; i<GSAddrListElement.Length; i++ )
            {
                pData[offset++] = GSAddrListElement[i].TargetSelector;
                pData[offset++] = GSAddrListElement[i].DeviceTag.Size;

                for (int j = 0; j < (GSAddrListElement[i].DeviceTag.GetSize()-1) ; j++)
                {
                    pData[offset++] = GSAddrListElement[i].DeviceTag.Text[j];
                }

                for (int j = 0; j < GSAddrListElement[i].GSNetworkAddress.GetSize(); j++)
                {
                   pData[offset++] = GSAddrListElement[i].GSNetworkAddress.Bytes[j];
                }
                byte[] byteRemotePort          = BitConverter.GetBytes(ByteSwap.swap(GSAddrListElement[i].RemotePort));
                System.Array.Copy(byteRemotePort, 0, pData, offset, byteRemotePort.Length);
                offset += byteRemotePort.Length;

                byte[] byteRemoteObjectID      = BitConverter.GetBytes(ByteSwap.swap(GSAddrListElement[i].RemoteObjectID));
                System.Array.Copy(byteRemoteObjectID, 0, pData, offset, byteRemoteObjectID.Length);
                offset += byteRemoteObjectID.Length;

                byte[] byteLocalPort           = BitConverter.GetBytes(ByteSwap.swap(GSAddrListElement[i].LocalPort));
                System.Array.Copy(byteLocalPort, 0, pData, offset, byteLocalPort.Length);
                offset += byteLocalPort.Length;

                byte[] byteLocalObjectID       = BitConverter.GetBytes(ByteSwap.swap(GSAddrListElement[i].LocalObjectID));
                System.Array.Copy(byteLocalObjectID, 0, pData, offset, byteLocalObjectID.Length);
                offset += byteLocalObjectID.Length;
            }
            // The fixed 8-byte part is TransferMode, UpdatePolicy, PeriodOrComittedBurst (2),
            // Phase, Stalelimit and ConnectionInfoSize (2), matching the 8 in
            // SOLNELIOLeaseParameters.GetSize.
            pData[offset++] = GSLeaseParam.TransferMode;
            pData[offset++] = GSLeaseParam.UpdatePolicy;

            // The cast to UInt16 keeps the bit pattern, so -1 goes out as 0xFFFF.
            byte[] bytePeriodOrComittedBurst = BitConverter.GetBytes(ByteSwap.swap((UInt16)GSLeaseParam.PeriodOrComittedBurst));
            System.Array.Copy(bytePeriodOrComittedBurst, 0, pData, offset, bytePeriodOrComittedBurst.Length);
            offset += bytePeriodOrComittedBurst.Length;

            pData[offset++] = GSLeaseParam.Phase;
            pData[offset++] = GSLeaseParam.Stalelimit;

            byte[] byteConnectionInfoSize  = BitConverter.GetBytes(ByteSwap.swap(GSLeaseParam.ConnectionInfoSize ));
            System.Array.Copy(byteConnectionInfoSize, 0, pData, offset, byteConnectionInfoSize.Length);
            offset += byteConnectionInfoSize.Length;

            // Writes ConnectionInfoSize bytes. ConnectionInfo must hold at least that many, or
            // indexing throws IndexOutOfRangeException.
            for ( int i=0; i<GSLeaseParam.ConnectionInfoSize;i++)
            {
                pData[offset++] = GSLeaseParam.ConnectionInfo[i];
            }


            //CRCを求める
            uint crc = SOLNELIOCommon.getCRC32(pData, offset);//DataCRC以外が計算対象

            //NGパターンテスト時に、使用されるパラメータ
            if( CRCError == true )
            {
                crc = 0xFFFFFFFF;
            }

            // The same CRCError flag forces 0xFFFFFFFF into this data CRC and is passed on to the
            // header, so a faulty frame carries bad values in both places.
            SOLNELIOCommon.setCRC(pData, crc);


            // DataSize again excludes the 18 header bytes; in the 68-byte example above, the frame
            // is 86 bytes.
            Header.DataSize = (uint)(GetDataDize());
            byte[] pHeader = Header.GetBytes( CRCError );

            byte[] buffer = new byte[pHeader.Length+pData.Length];//

            //ヘッダ
            System.Array.Copy(pHeader, 0, buffer, 0, pHeader.Length);
            //データ部
            System.Array.Copy(pData, 0, buffer, pHeader.Length, pData.Length);

            return buffer;
        }
    }

    /// <summary>
    /// Lease confirm data, a fixed 13 bytes once the header is removed.
    /// </summary>
    [Serializable]
    public class SOLNELIOLeaseConfirm
    {
        public SOLNELIOLeaseConfirm()
        {
            Header = new SOLNELIOCommonHeader();
        }

        public SOLNELIOCommonHeader  Header{get;set;}
        public byte  Status{get;set;}
        public UInt32  LeaseID{get;set;}
        public UInt32  LeasePeriod{get;set;}
        public UInt32 DataCRC{get;set;}

        /// <summary>
        /// 13 = Status (1) + LeaseID, LeasePeriod and DataCRC (4 each).
        /// </summary>
        public int GetDataSize()
        {
            return 13;
        }

        /// <summary>
        /// 固定領域のバイト配列を変数にセットする 
        /// </summary>
        /// <param name="srcBytes"> セットするバイト配列 </param>
        /// <returns>なし</returns>
        public void SetBytes( byte[] srcBytes )
        {
            // srcBytes starts at Status and needs at least 13 bytes; shorter input makes
            // Array.Copy throw ArgumentException.
            Status = srcBytes[0];

            int nOffset = 1;
            byte[] byteLeaseID = new byte[4];
            Array.Copy(srcBytes, nOffset, byteLeaseID, 0, 4);
            LeaseID = ByteSwap.swap(BitConverter.ToUInt32( byteLeaseID, 0) );
            nOffset += 4;

            byte[] byteLeasePeriod = new byte[4];
            Array.Copy( srcBytes, nOffset, byteLeasePeriod, 0, 4 );
            LeasePeriod = ByteSwap.swap(BitConverter.ToUInt32(byteLeasePeriod, 0));
            nOffset += 4;

            byte[] byteDataCRC = new byte[4];
            Array.Copy( srcBytes, nOffset, byteDataCRC, 0, 4);
            DataCRC = ByteSwap.swap( BitConverter.ToUInt32(byteDataCRC, 0) );
        }

    }

    /// <summary>
    /// One lease address entry. Its constructor leaves DeviceTag null, so the caller supplies it.
    /// </summary>
    [Serializable]
    public class SOLNELIOLeaseGSNetworkAddressListItem
    {
        public SOLNELIOLeaseGSNetworkAddressListItem()
        {
            GSNetworkAddress = new in6_Addr();
        }

        public byte TargetSelector{get;set;}
        public SOLNELIOVisibleString  DeviceTag{get;set;}
        public in6_Addr GSNetworkAddress{get;set;}
        public UInt16 RemotePort{get;set;}
        public UInt16 RemoteObjectID{get;set;}
        public UInt16 LocalPort{get;set;}
        public UInt16 LocalObjectID{get;set;}

        /// <summary>
        /// DeviceTag must be non-null here. For example, with DeviceTag.GetSize() 17 and a 16-byte
        /// address, the result is 1 + 17 + 16 + 8 = 42.
        /// </summary>
        public int GetSize()
        {
            return
                sizeof(byte)//TargetSelector
                +DeviceTag.GetSize()
                +GSNetworkAddress.GetSize()
                +sizeof(UInt16)
                +sizeof(UInt16)
                +sizeof(UInt16)
                +sizeof(UInt16);
        }
    }

    /// <summary>
    /// Lease parameters, whose serialized length depends on ConnectionInfoSize: for example, 3
    /// bytes of ConnectionInfo give 11.
    /// </summary>
    [Serializable]
    public class SOLNELIOLeaseParameters
    {
        public byte TransferMode{get;set;}
        public byte UpdatePolicy{get;set;}
        public Int16 PeriodOrComittedBurst{get;set;}
        public byte Phase{get;set;}
        public byte Stalelimit{get;set;}
        public UInt16 ConnectionInfoSize{get;set;}
        public byte[] ConnectionInfo{get;set;}

        public int GetSize()
        {
            //データ部facilityでConnectionInfoは変動するサイズ。固定部の8バイトにConnectionInfoSize分を加えて返す
            //→　sizeof関数は、構造体のサイズを計算するC言語的な関数なので、使わないこと
            return 8 + ConnectionInfoSize;
        }
    }

    /// <summary>
    /// Neighbor health request: TargetSelector, a length-prefixed DeviceTag, an address and
    /// DataCRC.
    /// </summary>
    [Serializable]
    public class SOLNELIONeighborHealthReportRequest
    {
        /// <summary>
        /// DeviceTag is not created here and must be set before GetDataDize or GetBytes, or they
        /// throw NullReferenceException.
        /// </summary>
        public SOLNELIONeighborHealthReportRequest()
        {
            Header = new SOLNELIOCommonHeader();
            NetworkAddress = new in6_Addr();
        }

        public SOLNELIOCommonHeader  Header{get;set;}
        public byte  TargetSelector{get;set;}
        public SOLNELIOVisibleString DeviceTag { get; set; }
        public in6_Addr NetworkAddress{get;set;}
        public uint DataCRC{get;set;}

        /// <summary>
        /// For example, with DeviceTag.GetSize() 17 and a 16-byte address, this gives 1 + 17 + 16 +
        /// 4 = 38.
        /// </summary>
        public int GetDataDize()
        {
            return sizeof(byte)//The TargetSelector is a 1 byte unsigned integer.
                 + DeviceTag.GetSize()//The DeviceTag is an ASCII string of 32 characters.
                 + NetworkAddress.GetSize()//The NetworkAddress is a 128 bit IPv6 address.
                 + 4;//DataCRC is a 4 byte CRC
        }

        public byte[] GetBytes()
        {
            DataCRC = 0;
            Header.HeaderCRC = 0;
            byte[] pData = new byte[GetDataDize()];//※注意　sizeof( SOLNELIONeighborHealthReportRequest )　は構造体サイズを計算しているので、ここで使ってはいけない

            int offset = 0;
            pData[offset] = TargetSelector;
            offset += 1;
            pData[offset] = DeviceTag.Size;
            offset += 1;

            // GetSize() - 1 Text bytes follow the Size byte, so the tag fills DeviceTag.GetSize()
            // bytes. After the address, offset stops exactly at the 4-byte CRC slot.
            for ( int i=0; i<(DeviceTag.GetSize()-1) ; i++ )
            {
                pData[offset++] = DeviceTag.Text[i];
            }
            for ( int i=0; i<NetworkAddress.GetSize() ; i++ )
            {
                pData[offset++] = NetworkAddress.Bytes[i];
            }

            //CRCを求める
            uint crc = SOLNELIOCommon.getCRC32(pData, offset);
            SOLNELIOCommon.setCRC(pData, crc);

            // DataSize excludes the header, so in the 38-byte example the returned frame is 56
            // bytes.
            Header.DataSize = (uint)(GetDataDize());
            byte[] pHeader = Header.GetBytes( CRCError: false  );

            byte[] buffer = new byte[pHeader.Length + pData.Length];//

            //ヘッダ
            Array.Copy(pHeader, 0, buffer, 0, pHeader.Length);
            //データ部
            Array.Copy(pData, 0, buffer, pHeader.Length, pData.Length );

            return buffer;
        }
    }
    /// <summary>
    /// Neighbor health confirm data: Status, a 2-byte count, 36 bytes per neighbor, then DataCRC.
    /// </summary>
    [Serializable]
    public class SOLNELIONeighborHealthReportConfirm
    {
        public SOLNELIONeighborHealthReportConfirm()
        {
            Header = new SOLNELIOCommonHeader();
        }

        public SOLNELIOCommonHeader  Header{get;set;}

        public byte  Status{get;set;}
        public UInt16 numberOfNeighbors{get;set;}

        public SOLNELIONeighborHealth[]  NeighborHealth{get;set;}

        public uint DataCRC{get;set;}


        // byte[]を変数にセットする
        public void SetBytes( byte[] srcBytes )
        {
            //先頭は SOLNELIOCommonHeader と SOLNELIOCommonHeaderは共通で、すでにセットされている

            int nOffset = 0;

            //data部
            Status = srcBytes[nOffset];
            nOffset += 1;

            // As in the other confirms, index 0 is Status. The count sizes NeighborHealth, and 0
            // leaves the array empty, with the CRC read at index 3.
            byte[] byteNumberOfNeighbors = new byte[2];
            Array.Copy(srcBytes, nOffset, byteNumberOfNeighbors, 0, 2);
            numberOfNeighbors = ByteSwap.swap(BitConverter.ToUInt16(byteNumberOfNeighbors, 0));
            nOffset += 2;

            //List分を求める
            NeighborHealth = new SOLNELIONeighborHealth[numberOfNeighbors];//要素数を決める

            for (UInt16 i = 0; i < numberOfNeighbors; i++)
            {
                NeighborHealth[i] = new SOLNELIONeighborHealth();

                // The address goes into the Bytes array of the in6_Addr that
                // SOLNELIONeighborHealth's constructor creates; 16 bytes are assumed.
                Array.Copy(srcBytes, nOffset, NeighborHealth[i].NetworkAddress.Bytes, 0, 16);
                nOffset += 16;

                NeighborHealth[i].LinkStatus = srcBytes[nOffset];
                nOffset += 1;

                byte[] byteDpdusTransmitted = new byte[4];
                Array.Copy(srcBytes, nOffset, byteDpdusTransmitted, 0, 4);
                NeighborHealth[i].DpdusTransmitted = ByteSwap.swap(BitConverter.ToUInt32(byteDpdusTransmitted, 0));
                nOffset += 4;

                byte[] byteDpdusReceived = new byte[4];
                Array.Copy(srcBytes, nOffset, byteDpdusReceived, 0, 4);
                NeighborHealth[i].DpdusReceived = ByteSwap.swap(BitConverter.ToUInt32(byteDpdusReceived, 0));
                nOffset += 4;

                byte[] byteDpdusFailedTransmission = new byte[4];
                Array.Copy(srcBytes, nOffset, byteDpdusFailedTransmission, 0, 4);
                NeighborHealth[i].DpdusFailedTransmission = ByteSwap.swap(BitConverter.ToUInt32(byteDpdusFailedTransmission, 0));
                nOffset += 4;

                byte[] byteDpdusFailedReception = new byte[4];
                Array.Copy(srcBytes, nOffset, byteDpdusFailedReception, 0, 4);
                NeighborHealth[i].DpdusFailedReception = ByteSwap.swap(BitConverter.ToUInt32(byteDpdusFailedReception, 0));
                nOffset += 4;

                byte[] byteSignalStrength = new byte[2];
                Array.Copy(srcBytes, nOffset, byteSignalStrength, 0, 2);
                // SignalStrength is read as unsigned and then cast to short, so 0xFFF6 becomes
                // -10.
                NeighborHealth[i].SignalStrength = (short)ByteSwap.swap(BitConverter.ToUInt16(byteSignalStrength, 0));
                nOffset += 2;

                NeighborHealth[i].SignalQuality = srcBytes[nOffset];
                nOffset += 1;

            }

            // nOffset is 3 + 36 * N here (75 for two neighbors). DataCRC is stored as read and not
            // verified.
            byte[] byteDataCRC = new byte[4];

            Array.Copy(srcBytes, nOffset, byteDataCRC, 0, 4);
            DataCRC = ByteSwap.swap(BitConverter.ToUInt32(byteDataCRC, 0));

		}
    }
    /// <summary>
    /// Per-neighbor entry: a 16-byte address, LinkStatus (1), four 4-byte counters, SignalStrength
    /// (2) and SignalQuality (1), 36 bytes on the wire.
    /// </summary>
    [Serializable]
    public class SOLNELIONeighborHealth
    {
		public SOLNELIONeighborHealth()
		{
			NetworkAddress = new in6_Addr();
		}

		public in6_Addr   NetworkAddress{get;set;}
		public byte LinkStatus{get;set;}
		public UInt32 DpdusTransmitted{get;set;}
		public UInt32 DpdusReceived{get;set;}
		public UInt32 DpdusFailedTransmission{get;set;}
		public UInt32 DpdusFailedReception{get;set;}
		public Int16  SignalStrength{get;set;}
		public byte SignalQuality{get;set;}

	}


    /// <summary>
    /// A request with no data part: the frame is the header alone.
    /// </summary>
    [Serializable]
    public class SOLNELIONetworkHealthReportRequest
    {
        public SOLNELIONetworkHealthReportRequest()
        {
            Header = new SOLNELIOCommonHeader();
        }

        public SOLNELIOCommonHeader  Header{get;set;}

        /// <summary>
        /// DataSize is 0, and the result is just the 18 header bytes with the header CRC; no
        /// DataCRC follows.
        /// </summary>
        public byte[] GetBytes()
        {
            Header.HeaderCRC = 0;
            Header.DataSize = 0;

            byte[] pHeader = Header.GetBytes(CRCError: false );

            return pHeader;
        }
    }
}
