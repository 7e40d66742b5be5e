// Stand-in for the NGStudio host: the export module manager, device access and a disc writer whose disc is a local folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Braveren.PinnacleServices;

namespace Braveren.AppFramework.StandIn
{
	public class StandInExportModuleManager : IExportModuleManager
	{
		private readonly List<StandInDeviceAccess> _accesses = new List<StandInDeviceAccess>();
		private readonly StandInDeviceManagerControl _control;

		public StandInExportModuleManager()
		{
			_control = new StandInDeviceManagerControl(this);
		}

		/// <summary>A new device access (with one stand-in writer) per call; the caller disposes it.</summary>
		public IExportDeviceAccess GetDeviceAccess()
		{
			StandInDeviceAccess access = new StandInDeviceAccess(this);
			lock (_accesses)
				_accesses.Add(access);
			return access;
		}

		public IDeviceManagerControl GetManagerControl()
		{
			return _control;
		}

#pragma warning disable 67 // the stand-in writer uses no licensed feature
		public event EventHandler<FeatureActivationEventArgs> FeatureActivation;
#pragma warning restore 67

		internal void Remove(StandInDeviceAccess access)
		{
			lock (_accesses)
				_accesses.Remove(access);
		}

		/// <summary>A drive or media change: every open device access reports a state change.</summary>
		internal void OnDevicesChanged()
		{
			StandInDeviceAccess[] accesses;
			lock (_accesses)
				accesses = _accesses.ToArray();
			foreach (StandInDeviceAccess access in accesses)
				access.OnStateChanged();
		}
	}

	/// <summary>Keeps the drive and media changes it is notified of.</summary>
	public class StandInDeviceManagerControl : IDeviceManagerControl
	{
		private readonly StandInExportModuleManager _manager;
		private readonly List<string> _notifications = new List<string>();

		public StandInDeviceManagerControl(StandInExportModuleManager manager)
		{
			_manager = manager;
		}

		/// <summary>"Device|Media NOTIFY_ADD|NOTIFY_DELETE drive" entries, oldest first.</summary>
		public IList<string> Notifications
		{
			get
			{
				lock (_notifications)
					return _notifications.ToArray();
			}
		}

		public void NotifyDeviceChanged(NotifyReason reason, string drive)
		{
			Record("Device", reason, drive);
		}

		public void NotifyMediaChanged(NotifyReason reason, string drive)
		{
			Record("Media", reason, drive);
		}

		/// <summary>Holds nothing to release.</summary>
		public void Dispose()
		{
		}

		private void Record(string kind, NotifyReason reason, string drive)
		{
			lock (_notifications)
				_notifications.Add(kind + " " + reason + " " + drive);
			_manager.OnDevicesChanged();
		}
	}

	public class StandInDeviceAccess : IExportDeviceAccess, IDisposable
	{
		private readonly StandInExportModuleManager _manager;
		private readonly StandInDiscWriter[] _writers = { new StandInDiscWriter() };

		public StandInDeviceAccess(StandInExportModuleManager manager)
		{
			_manager = manager;
		}

		public IEnumerable<IExportDeviceWriter> DeviceWriters
		{
			get { return _writers; }
		}

		public event EventHandler StateChanged;

		internal void OnStateChanged()
		{
			EventHandler handler = StateChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
			foreach (StandInDiscWriter writer in _writers)
				writer.OnStateChanged();
		}

		public void Dispose()
		{
			_manager.Remove(this);
			foreach (StandInDiscWriter writer in _writers)
				writer.Dispose();
		}
	}

	/// <summary>
	/// A DVD writer with a blank writable disc: writing copies the sources into %TEMP%\NGStudio-StandIn\Disc\&lt;disc name&gt;
	/// on a background thread, raising Update from the bytes copied and then ExportEnded.
	/// </summary>
	public class StandInDiscWriter : IExportDeviceWriter
	{
		public const long DiscCapacity = 4700000000;
		private Thread _worker;
		private volatile bool _cancel;

		public static string DiscRoot
		{
			get { return Path.Combine(Path.Combine(Path.GetTempPath(), "NGStudio-StandIn"), "Disc"); }
		}

		public long GetId()
		{
			return 1;
		}

		public string GetName()
		{
			return "NGStudio Stand-in DVD Writer";
		}

		public string GetPath()
		{
			return DiscRoot;
		}

		/// <summary>The folder disc needs no tray: eject and load always succeed.</summary>
		public bool Eject()
		{
			return true;
		}

		public bool Load()
		{
			return true;
		}

		public bool IsMediaMounted()
		{
			return true;
		}

		public DriveMediaInfo GetMediaInfo()
		{
			return new DriveMediaInfo
			{
				DriveType = DriveMediaType.DVD_ROM,
				IsErasable = false,
				IsWritable = true,
				TypeName = "DVD-R",
				Size = DiscCapacity,
				Capacity = DiscCapacity,
				FreeSpace = DiscCapacity
			};
		}

		/// <summary>Removes everything written to the stand-in discs.</summary>
		public void EraseMedia(bool fastErase)
		{
			if (Directory.Exists(DiscRoot))
				Directory.Delete(DiscRoot, true);
		}

		public void OnStateChanged()
		{
			EventHandler handler = StateChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>The image file is put on a disc named after it.</summary>
		public bool WriteImage(string imageFile, bool eject)
		{
			return Start(new[] { imageFile }, Path.GetFileNameWithoutExtension(imageFile), false);
		}

		/// <summary>The folder's contents become the disc's root.</summary>
		public bool WriteFolder(string location, string discName, bool eject)
		{
			return Start(new[] { location }, discName, true);
		}

		/// <summary>Each file and folder is put on the disc's root.</summary>
		public bool WriteData(IList<string> locations, string discName, bool eject)
		{
			return Start(locations, discName, false);
		}

		public event EventHandler<UpdateEventArgs> Update;

		public event EventHandler<DisplayErrorEventArgs> DisplayError;

		public event EventHandler<ExportEndedEventArgs> ExportEnded;

		public event EventHandler StateChanged;

		/// <summary>The name, as shown in the writer lists.</summary>
		public override string ToString()
		{
			return GetName();
		}

		/// <summary>Stops a running write.</summary>
		public void Dispose()
		{
			_cancel = true;
		}

		private bool Start(IList<string> sources, string discName, bool folderContents)
		{
			if (_worker != null && _worker.IsAlive)
				return false;
			string disc = Path.Combine(DiscRoot, discName);
			List<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
			foreach (string source in sources)
			{
				string trimmed = source.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				if (File.Exists(trimmed))
				{
					files.Add(new KeyValuePair<string, string>(trimmed, Path.Combine(disc, Path.GetFileName(trimmed))));
				}
				else if (Directory.Exists(trimmed))
				{
					string target = folderContents ? disc : Path.Combine(disc, Path.GetFileName(trimmed));
					foreach (string file in Directory.GetFiles(trimmed, "*", SearchOption.AllDirectories))
						files.Add(new KeyValuePair<string, string>(file, Path.Combine(target, file.Substring(trimmed.Length + 1))));
				}
				else
				{
					return false;
				}
			}
			_cancel = false;
			_worker = new Thread(() => Burn(files, disc)) { IsBackground = true, Name = "Stand-in disc writer" };
			_worker.Start();
			return true;
		}

		private void Burn(List<KeyValuePair<string, string>> files, string disc)
		{
			bool succeeded = true;
			try
			{
				if (Directory.Exists(disc))
					Directory.Delete(disc, true);
				Directory.CreateDirectory(disc);
				long total = 0, done = 0;
				foreach (KeyValuePair<string, string> file in files)
					total += new FileInfo(file.Key).Length;
				byte[] buffer = new byte[256 * 1024];
				foreach (KeyValuePair<string, string> file in files)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(file.Value));
					using (FileStream input = File.OpenRead(file.Key))
					using (FileStream output = File.Create(file.Value))
					{
						int read;
						while (succeeded && (read = input.Read(buffer, 0, buffer.Length)) > 0)
						{
							output.Write(buffer, 0, read);
							done += read;
							UpdateEventArgs update = new UpdateEventArgs(UpdateEventArgs.UpdateEventArgsStage.UpdateEventStageBurningStarted,
								Path.GetFileName(file.Key), (uint)(done * 1000 / total), (uint)done, (uint)total, (uint)(total - done), null);
							EventHandler<UpdateEventArgs> handler = Update;
							if (handler != null)
								handler(this, update);
							succeeded = !update.CancelTransform && !_cancel;
						}
					}
					if (!succeeded)
						break;
				}
				if (!succeeded)
					Directory.Delete(disc, true);
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				succeeded = false;
				EventHandler<DisplayErrorEventArgs> handler = DisplayError;
				if (handler != null)
					handler(this, new DisplayErrorEventArgs(ex.Message, ErrorHandlerConstants.MB_ICONERROR));
			}
			EventHandler<ExportEndedEventArgs> ended = ExportEnded;
			if (ended != null)
				ended(this, new ExportEndedEventArgs(succeeded));
		}
	}
}
