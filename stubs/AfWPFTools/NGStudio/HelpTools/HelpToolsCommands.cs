// Stand-in for the NGStudio host: help tools state.
namespace Braveren.NGStudio.HelpTools
{
	public static class HelpToolsCommands
	{
		/// <summary>The stand-in host has no Blu-ray mode.</summary>
		public static bool isBluRayMode
		{
			get { return false; }
		}
	}
}
