/*
 * Saves and loads the gateway IP address and type as XML in ConnectionSetting.xml, serializing
 * CommunicationSettingData with XmlSerializer. Both methods catch every exception, write it to
 * debug output and return false, so callers must check the result.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;

namespace Com.JP.Welbetor.Wireless.Common.Tool.FieldWirelessDeviceRestartTool
{
	/// <summary>
	/// 接続設定情報のデータ格納クラス
	/// </summary>
	public class CommunicationSettingData
	{
		public String IPAddress
		{ get; set; }

		public String GatewayType
		{ get; set; }		
	}
	
	/// <summary>
	/// 接続設定情報のXMLの入力クラス
	/// </summary>
	public class SettingXMLReaderWriter
	{
		/// <summary>
		/// Replaces any existing file. The relative path resolves against the current working
		/// directory, not the executable's folder.
		/// </summary>
		public bool Save(CommunicationSettingData saveData)
		{
			try
			{
				//ファイルに出力するときの設定クラス
			   XmlWriterSettings settings = new XmlWriterSettings();

			   //自動的にインデントしてくれるように設定
			   settings.Indent = true;

			   //ファイル名を指定して、XmlWriterクラスのインスタンス（実体）を作成
			   using (XmlWriter w = XmlWriter.Create("./ConnectionSetting.xml", settings))
			   {
			      //XmlSerializerオブジェクトを作成
			      XmlSerializer serializer = new XmlSerializer(typeof(CommunicationSettingData));
			      //シリアル化し、XMLファイルに保存する
			      serializer.Serialize(w, saveData);
			   }
			   return true;
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
				return false;
			}
		}

		/// <summary>
		/// The result is assigned only after Deserialize returns, so a missing or malformed file
		/// leaves the caller's object unchanged and returns false.
		/// </summary>
		public bool Load(ref CommunicationSettingData loadData)
		{
			try
			{
				//XMLファイルと入出力する方法を取得する
			   using (XmlReader r = XmlReader.Create("./ConnectionSetting.xml"))
			   {
			      //XmlSerializerオブジェクトを作成
			      XmlSerializer serializer = new XmlSerializer(typeof(CommunicationSettingData));
			      //XMLファイルから読み込み、デシリアル化する
			      loadData = (CommunicationSettingData)serializer.Deserialize(r);
			   }
			   return true;
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.Message.ToString() + ex.StackTrace.ToString());
				return false;
			}
		}
	}
}
