// Stand-in for the NGStudio host: Win32 imports, answered from System.IO.DriveInfo.
using System;
using System.IO;

namespace Braveren.AppFramework.InterOp
{
	public static class Win32Import
	{
		/// <summary>The Win32 GetDriveType value (DRIVE_UNKNOWN 0 ... DRIVE_RAMDISK 6) of a root path.</summary>
		public static uint GetDriveType(string root)
		{
			try
			{
				switch (new DriveInfo(root).DriveType)
				{
					case System.IO.DriveType.NoRootDirectory: return 1;
					case System.IO.DriveType.Removable: return 2;
					case System.IO.DriveType.Fixed: return 3;
					case System.IO.DriveType.Network: return 4;
					case System.IO.DriveType.CDRom: return 5;
					case System.IO.DriveType.Ram: return 6;
					default: return 0;
				}
			}
			catch (ArgumentException)
			{
				return 1;
			}
		}
	}
}
