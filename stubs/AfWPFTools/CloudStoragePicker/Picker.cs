// Stand-in for the NGStudio host: cloud storage folder picker; the stand-in cloud is a local folder under %TEMP%\NGStudio-StandIn\Cloud.
using System;
using System.IO;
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

	/// <summary>A local folder standing for a cloud folder; its id is its path.</summary>
	internal class LocalCloudFolder : IPickerFolder, ICloudEntry
	{
		private readonly string _path;
		private readonly LocalCloudFolder _parent;

		public LocalCloudFolder(string path, LocalCloudFolder parent)
		{
			_path = path;
			_parent = parent;
			Directory.CreateDirectory(path);
		}

		public ICloudEntry Entry { get { return this; } }

		public IPickerEntry Parent { get { return _parent; } }

		public string ParseName { get { return _path; } }

		public string Id { get { return _path; } }

		object ICloudEntry.Parent { get { return _parent; } }
	}

	public class Picker
	{
		private readonly LocalCloudFolder _root;

		internal Picker(string name)
		{
			_root = new LocalCloudFolder(Braveren.AppFramework.StandIn.StandInCloudConnector.CloudFolder(name), null);
		}

		/// <summary>The local stand-in user is always signed in.</summary>
		public bool Login(IntPtr owner)
		{
			return true;
		}

		/// <summary>Picks the upload folder of the stand-in cloud.</summary>
		public IPickerEntry Save(IntPtr owner, string title, string caption, bool a, string defaultFileName, string fileDescription, string filter,
			out int filterIndex, int b, object c, out string provider, string formName, PickerDisplayLocations locations, int d)
		{
			filterIndex = 0;
			provider = Path.GetFileName(_root.Id);
			return new LocalCloudFolder(Path.Combine(_root.Id, "Uploads"), _root);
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
