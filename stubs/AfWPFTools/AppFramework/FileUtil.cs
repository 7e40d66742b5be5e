// Stand-in for the NGStudio host: file system helpers.
using System;
using System.IO;

namespace Braveren.AppFramework
{
	public static class FileUtil
	{
		/// <summary>True for a rooted path whose root (drive) exists.</summary>
		public static bool IsDrivePathValid(string path)
		{
			try
			{
				return !string.IsNullOrEmpty(path) && Path.IsPathRooted(path) && Directory.Exists(Path.GetPathRoot(path));
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		/// <summary>Length of a file, or the total length of the files under a folder.</summary>
		public static long GetPathSize(string path)
		{
			if (File.Exists(path))
				return new FileInfo(path).Length;
			long size = 0;
			if (Directory.Exists(path))
			{
				foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
					size += new FileInfo(file).Length;
			}
			return size;
		}
	}
}
