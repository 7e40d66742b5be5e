// Stand-in for the NGStudio host: shell file operations.
using System;
using System.IO;

namespace Braveren.AppFramework.WPF.Shell
{
	public static class ShellAPI
	{
		/// <summary>Deletes a file or a folder with its content; true on success.</summary>
		public static bool DeleteFileOperation(string path)
		{
			try
			{
				if (File.Exists(path))
					File.Delete(path);
				else if (Directory.Exists(path))
					Directory.Delete(path, true);
				else
					return false;
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}
	}
}
