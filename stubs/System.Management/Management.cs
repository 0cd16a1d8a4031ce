/*
 * WMI stand-in. WMI is a Windows service that does not exist here, and Mono's System.Management
 * only throws, so the tool is built against this small replacement on this machine. It holds the
 * members that the tool calls: ManagementClass("Win32_PnPEntity").GetInstances() lists one
 * entity per serial port present here, and ManagementObject.GetPropertyValue gives its "Name"
 * and "Caption", both ending in "(COM<n>)". The serial ports present here are the COM<n> entries
 * (links to a terminal device, as made by socat) in the working folder, which is where Mono's
 * SerialPort opens a port named COM<n>.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
	/// <summary>
	/// A WMI class; only Win32_PnPEntity has instances.
	/// </summary>
	public class ManagementClass
	{
		private readonly string _path;

		public ManagementClass(string path)
		{
			_path = path;
		}

		/// <summary>
		/// One object per COM&lt;n&gt; entry of the working folder, in port number order.
		/// </summary>
		public ManagementObject[] GetInstances()
		{
			List<ManagementObject> instances = new List<ManagementObject>();
			if (_path != "Win32_PnPEntity")
			{
				return instances.ToArray();
			}

			List<string> ports = new List<string>();
			foreach (string file in Directory.GetFileSystemEntries(Directory.GetCurrentDirectory(), "COM*"))
			{
				string name = Path.GetFileName(file);
				if (Regex.IsMatch(name, @"^COM[1-9][0-9]?[0-9]?$"))
				{
					ports.Add(name);
				}
			}
			ports.Sort((a, b) => int.Parse(a.Substring(3)).CompareTo(int.Parse(b.Substring(3))));

			foreach (string port in ports)
			{
				string caption = "Serial Port (" + port + ")";
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["Name"] = caption;
				properties["Caption"] = caption;
				instances.Add(new ManagementObject(properties));
			}
			return instances.ToArray();
		}
	}

	/// <summary>
	/// One WMI instance and its properties.
	/// </summary>
	public class ManagementObject
	{
		private readonly Dictionary<string, object> _properties;

		internal ManagementObject(Dictionary<string, object> properties)
		{
			_properties = properties;
		}

		/// <summary>
		/// The property's value, or null when the instance has no such property.
		/// </summary>
		public object GetPropertyValue(string propertyName)
		{
			object value;
			_properties.TryGetValue(propertyName, out value);
			return value;
		}
	}
}
