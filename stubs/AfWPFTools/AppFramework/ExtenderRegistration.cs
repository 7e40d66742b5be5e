// Stand-in for the NGStudio host: plug-in registration base and small framework declarations.
namespace Braveren.AppFramework
{
	public enum Error
	{
		NoError
	}

	/// <summary>Base of a plug-in's registration class; the host calls Init, PostInit and ShutDown.</summary>
	public abstract class ExtenderRegistration
	{
		public abstract Error GetDependencies(out string[] depending, out string[] publishing);

		public abstract Error Init();

		public abstract Error PostInit();

		public abstract Error ShutDown();
	}

	public static class CommandLine
	{
		/// <summary>True when the host runs in its set-up mode; the stand-in never does.</summary>
		public static bool InitMode
		{
			get { return false; }
		}
	}

	public interface IDeveloperTools
	{
		bool Developermode { get; }
	}

	public delegate void EventHandlerT<T>(T arg);
}
