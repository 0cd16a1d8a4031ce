// Runs a test body in an application domain of its own, as a fresh start of the tool: the tool
// keeps its timers in static fields and disposes them when its window closes, so each start
// needs its own statics, as each start of the program has.
using System;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public static class ToolDomain
	{
		/// <summary>
		/// The body must not capture variables: it is run anew in the other domain.
		/// </summary>
		public static void Run(Action body)
		{
			MethodInfo method = body.Method;
			if (body.Target != null && method.DeclaringType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length > 0)
			{
				throw new ArgumentException("the body captures variables");
			}
			AppDomain domain = AppDomain.CreateDomain("tool", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				Runner runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
				string failure = runner.Run(method.DeclaringType.AssemblyQualifiedName, method.Name);
				Assert.True(failure == null, failure);
			}
			finally
			{
				try { AppDomain.Unload(domain); } catch (CannotUnloadAppDomainException) { }
			}
		}

		public class Runner : MarshalByRefObject
		{
			public string Run(string typeName, string methodName)
			{
				Type type = Type.GetType(typeName);
				MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				object target = method.IsStatic ? null : Activator.CreateInstance(type, true);
				try
				{
					method.Invoke(target, null);
					return null;
				}
				catch (TargetInvocationException e)
				{
					return e.InnerException.ToString();
				}
			}
		}
	}
}
