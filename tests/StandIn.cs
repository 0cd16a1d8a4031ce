// Starts and stops the stand-ins of stubs/ for a test: the gateway stand-in on port 4902 (the
// port the tool connects to), and the infrared device stand-in behind a socat pseudo-terminal
// pair whose tool end is COM3 in the current (working) folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
	public sealed class StandIn : IDisposable
	{
		private readonly List<Process> _processes = new List<Process>();
		private readonly StringBuilder _output = new StringBuilder();

		public static string Root
		{
			get
			{
				string dir = AppDomain.CurrentDomain.BaseDirectory;
				while (!File.Exists(Path.Combine(dir, "FieldWirelessDeviceRestartTool.sln")))
				{
					dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
				}
				return dir;
			}
		}

		/// <summary>The sample device data file, its gateway line replaced when one is given.</summary>
		public static string Data(string gatewayLine = null, string extraLine = null)
		{
			string[] lines = File.ReadAllLines(Path.Combine(Root, "stubs", "devices.txt"));
			if (gatewayLine != null)
			{
				lines = lines.Select(l => l.StartsWith("gateway") ? gatewayLine : l).ToArray();
			}
			if (extraLine != null)
			{
				lines = lines.Concat(new[] { extraLine }).ToArray();
			}
			string path = Path.GetFullPath("devices-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllLines(path, lines);
			return path;
		}

		public static StandIn Gateway(string dataFile)
		{
			StandIn standIn = new StandIn();
			standIn.Start("mono", Quote(Path.Combine(Root, "stubs", "GatewayStandIn", "bin", "Debug", "net48", "GatewayStandIn.exe")) + " " + Quote(dataFile) + " 4902");
			standIn.WaitFor("listening");
			return standIn;
		}

		/// <summary>A pseudo-terminal pair with COM3 in the working folder; a device answers on
		/// it when a tag is given, and nothing does otherwise.</summary>
		public static StandIn Infrared(string dataFile, string tag)
		{
			StandIn standIn = new StandIn();
			standIn.Start("socat", "pty,raw,echo=0,link=COM3 pty,raw,echo=0,link=.COM3-device");
			Tool.Poll(() => File.Exists("COM3") && File.Exists(".COM3-device"), 10000);
			if (tag != null)
			{
				standIn.Start("mono", Quote(Path.Combine(Root, "stubs", "InfraredStandIn", "bin", "Debug", "net48", "InfraredStandIn.exe")) + " " + Quote(dataFile) + " " + tag + " .COM3-device");
				standIn.WaitFor("infrared stand-in");
			}
			return standIn;
		}

		private static string Quote(string s)
		{
			return "\"" + s + "\"";
		}

		private void Start(string file, string arguments)
		{
			Process process = new Process()
			{
				StartInfo = new ProcessStartInfo(file, arguments)
				{
					UseShellExecute = false,
					RedirectStandardOutput = true,
					WorkingDirectory = Directory.GetCurrentDirectory()
				}
			};
			process.StartInfo.EnvironmentVariables.Remove("LD_PRELOAD");
			process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_output) _output.AppendLine(e.Data); };
			process.Start();
			process.BeginOutputReadLine();
			_processes.Add(process);
		}

		public string Output
		{
			get { lock (_output) return _output.ToString(); }
		}

		public void WaitFor(string text, int timeout = 20000)
		{
			Tool.Poll(() => Output.Contains(text), timeout);
		}

		/// <summary>Ends the stand-in at once, as a gateway that goes down.</summary>
		public void Dispose()
		{
			foreach (Process process in Enumerable.Reverse(_processes))
			{
				try
				{
					if (!process.HasExited)
					{
						process.Kill();
						process.WaitForExit(5000);
					}
				}
				catch (InvalidOperationException) { }
			}
			_processes.Clear();
		}
	}
}
