// Stand-in for the NGStudio host: cloud storage folder picker; the stand-in cloud is a local folder under %TEMP%\NGStudio-StandIn\Cloud.
using System;
using System.IO;
using System.Windows.Forms;
using CloudStorageService;
using Microsoft.Win32;

namespace CloudStoragePicker
{
	/// <summary>Callbacks of the picker to its user.</summary>
	public interface IPickerCallback
	{
		bool OnHelp();

		bool IsAbortByUser();

		void OnProgressValue(int value);

		void OnProgressText(string text);

		bool IsRestrictedProvider(int providerId);

		void RunLogText(int opcode, int error, string name);

		void ClearCallback();

		void RestoreCallback();
	}

	[Flags]
	public enum PickerDisplayLocations
	{
		Desktop = 1,
		FromBrowser = 2,
		DirectUpload = 4
	}

	public interface IPickerEntry
	{
		ICloudEntry Entry { get; }

		IPickerEntry Parent { get; }

		string ParseName { get; }
	}

	public interface IPickerFolder : IPickerEntry
	{
	}

	/// <summary>A local path standing for a cloud entry; its id is its path.</summary>
	internal class LocalCloudEntry : IPickerEntry, ICloudEntry
	{
		private readonly string _path;
		private readonly LocalCloudFolder _parent;

		public LocalCloudEntry(string path, LocalCloudFolder parent)
		{
			_path = path;
			_parent = parent;
		}

		public ICloudEntry Entry { get { return this; } }

		public IPickerEntry Parent { get { return _parent; } }

		public string ParseName { get { return _path; } }

		public string Id { get { return _path; } }

		object ICloudEntry.Parent { get { return _parent; } }
	}

	/// <summary>A local folder standing for a cloud folder; its id is its path.</summary>
	internal class LocalCloudFolder : LocalCloudEntry, IPickerFolder
	{
		public LocalCloudFolder(string path, LocalCloudFolder parent) : base(path, parent)
		{
			Directory.CreateDirectory(path);
		}
	}

	public class Picker
	{
		private readonly LocalCloudFolder _root;

		internal Picker(string name)
		{
			_root = new LocalCloudFolder(Path.GetFullPath(Braveren.AppFramework.StandIn.StandInCloudConnector.CloudFolder(name)), null);
		}

		/// <summary>The local stand-in user is always signed in.</summary>
		public bool Login(IntPtr owner)
		{
			return true;
		}

		/// <summary>
		/// Lets the user choose (or make) a folder under the stand-in cloud folder in a folder dialog; returns the entry
		/// <paramref name="defaultFileName"/> inside the chosen folder, or null when the user cancels.
		/// </summary>
		public IPickerEntry Save(IntPtr owner, string title, string caption, bool a, string defaultFileName, string fileDescription, string filter,
			out int filterIndex, int b, object c, out string provider, string formName, PickerDisplayLocations locations, int d)
		{
			filterIndex = 0;
			provider = Path.GetFileName(_root.Id);
			using (FolderBrowserDialog dialog = new FolderBrowserDialog { Description = caption + ": choose or make a folder in " + _root.Id, SelectedPath = _root.Id })
			{
				while (dialog.ShowDialog() == DialogResult.OK)
				{
					string path = Path.GetFullPath(dialog.SelectedPath).TrimEnd(Path.DirectorySeparatorChar);
					if ((path + Path.DirectorySeparatorChar).StartsWith(_root.Id + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
						return new LocalCloudEntry(Path.Combine(path, defaultFileName), Folder(path));
					dialog.SelectedPath = _root.Id; // a folder outside the stand-in cloud: choose again
				}
			}
			return null;
		}

		/// <summary>The folder <paramref name="path"/> under the root, with its parents.</summary>
		private LocalCloudFolder Folder(string path)
		{
			return string.Equals(path, _root.Id, StringComparison.OrdinalIgnoreCase) ? _root : new LocalCloudFolder(path, Folder(Path.GetDirectoryName(path)));
		}
	}
}

namespace CloudStoragePicker.Box
{
	public static class PickerFactory
	{
		public static Picker Create(RegistryKey key, RegistryKey root, IPickerCallback callback, int a, string name, int b, bool c, int d)
		{
			return new Picker(name);
		}
	}
}
