// Stand-in for the NGStudio host: debug tracing helpers (write to System.Diagnostics.Debug only).
using System;
using System.Diagnostics;

namespace Braveren.AppFramework
{
	public static class DebugUser
	{
		public static class Perf
		{
			public static class Misc
			{
				public const uint OpenEditor = 1;
			}
		}
	}

	/// <summary>Traces the time spent in a using block.</summary>
	public class GBMess : IDisposable
	{
		private readonly string _message;
		private readonly Stopwatch _watch = Stopwatch.StartNew();

		public GBMess(uint user, string message)
		{
			_message = message;
		}

		public void Dispose()
		{
			Debug.WriteLine(string.Format("{0}: {1} ms", _message, _watch.ElapsedMilliseconds));
		}
	}

	public static class MemDebug
	{
		public static void ShouldCollect(object o, string component, string kind)
		{
			Debug.WriteLine(string.Format("MemDebug: {0} {1} {2} may be collected", component, kind, o));
		}
	}

	public static class ResDebug
	{
		public static void wPrintf(uint user, uint level, string message)
		{
			Debug.WriteLine(message);
		}
	}
}
