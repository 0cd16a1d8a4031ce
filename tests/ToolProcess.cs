// Runs a test body in a process of its own, as a fresh start of the tool: the tool keeps its
// timers in static fields and disposes them when its window closes, so each start needs its own
// statics, as each start of the program has. The process is this test assembly run by Mono as a
// program, from its build folder (not the runner's shadow copy); it starts in the test's current
// (working) folder and inherits its environment (the display and the preload library).
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public static class ToolProcess
	{
		private const BindingFlags AnyMethod = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// The body must not capture variables: it is run anew in the other process.
		/// </summary>
		public static void Run(Action body)
		{
			MethodInfo method = body.Method;
			if (body.Target != null && method.DeclaringType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length > 0)
			{
				throw new ArgumentException("the body captures variables");
			}
			StringBuilder output = new StringBuilder();
			Process process = new Process()
			{
				StartInfo = new ProcessStartInfo("mono", "--debug \"" + new Uri(typeof(ToolProcess).Assembly.CodeBase).LocalPath + "\" \"" + method.DeclaringType.AssemblyQualifiedName + "\" " + method.Name)
				{
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					WorkingDirectory = Directory.GetCurrentDirectory()
				}
			};
			DataReceivedEventHandler collect = (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
			process.OutputDataReceived += collect;
			process.ErrorDataReceived += collect;
			using (process)
			{
				process.Start();
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
				if (!process.WaitForExit(180000))
				{
					process.Kill();
					Assert.Fail("the test process did not end\n" + output);
				}
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, output.ToString());
			}
		}

		/// <summary>The other process: runs the body that Run names, and exits 0 when it passes.</summary>
		public static int Main(string[] args)
		{
			MethodInfo method = Type.GetType(args[0]).GetMethod(args[1], AnyMethod);
			object target = method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType, true);
			try
			{
				method.Invoke(target, null);
				return 0;
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
				return 1;
			}
		}
	}
}
