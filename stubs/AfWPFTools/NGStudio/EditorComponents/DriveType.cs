// Stand-in for the NGStudio host: Win32 drive types (values of Win32Import.GetDriveType).
namespace Braveren.NGStudio.EditorComponents
{
	public enum DriveType : uint
	{
		DRIVE_UNKNOWN = 0,
		DRIVE_NO_ROOT_DIR = 1,
		DRIVE_REMOVABLE = 2,
		DRIVE_FIXED = 3,
		DRIVE_REMOTE = 4,
		DRIVE_CDROM = 5,
		DRIVE_RAMDISK = 6
	}
}
