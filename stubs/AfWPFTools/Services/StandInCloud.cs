// Stand-in for the NGStudio host: the cloud connector; a local stand-in user is signed in and uploads copy the files into %TEMP%\NGStudio-StandIn\Cloud\<provider>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Braveren.ULServices;

namespace Braveren.AppFramework.StandIn
{
	public class StandInCloudConnector : IULSCloudConnector, IULSFileTransferJobQueue
	{
		private static readonly string[] ProviderNames = { "Box", "Dropbox", "OneDrive" };

		public static string CloudFolder(string provider)
		{
			return Path.Combine(Path.Combine(Path.Combine(Path.GetTempPath(), "NGStudio-StandIn"), "Cloud"), provider);
		}

		public int MaxTransferItemCount
		{
			get { return 50; }
		}

		/// <summary>The stand-in cloud is a local folder: always reachable.</summary>
		public bool InternetOnline
		{
			get { return true; }
		}

		public IULSFileTransferJobQueue FileTransferJobQueue
		{
			get { return this; }
		}

		public IULSProviderList CreateProviderList(ProviderListTypes type)
		{
			return new StandInProviderList(ProviderNames);
		}

		public IULSFileTransferJob CreateFileTransferJob(IULSProvider provider, FileTransferDirection direction)
		{
			return provider != null ? new StandInTransferJob(provider.Name) : null;
		}

		/// <summary>Starts the job's transfer.</summary>
		public bool AddJob(IULSFileTransferJob job)
		{
			StandInTransferJob standInJob = job as StandInTransferJob;
			return standInJob != null && standInJob.Start();
		}
	}

	internal class StandInProvider : IULSProvider
	{
		public StandInProvider(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	internal class StandInProviderList : IULSProviderList
	{
		private readonly List<IULSProvider> _providers = new List<IULSProvider>();

		public StandInProviderList(IEnumerable<string> names)
		{
			foreach (string name in names)
				_providers.Add(new StandInProvider(name));
		}

		public IULSProvider GetProvider(string name)
		{
			return _providers.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public IEnumerator GetEnumerator()
		{
			return _providers.GetEnumerator();
		}
	}

	public class StandInTransferItem : IULSFileTransferItem
	{
		public StandInTransferItem(string fileName)
		{
			FileName = fileName;
			Metadata = new Dictionary<string, string>();
		}

		public string FileName { get; private set; }

		public IDictionary<string, string> Metadata { get; private set; }

		public void SetMetadataParameter(string key, string value)
		{
			Metadata[key] = value;
		}

		public void AppendMetadataParameter(string key, string value, string separator)
		{
			string old;
			Metadata[key] = Metadata.TryGetValue(key, out old) ? old + separator + value : value;
		}
	}

	internal class StandInTransferItemList : IULSFileTransferItemList
	{
		internal readonly List<StandInTransferItem> Items = new List<StandInTransferItem>();

		public uint Count
		{
			get { return (uint)Items.Count; }
		}

		public ulong TotalFileSize
		{
			get
			{
				ulong total = 0;
				foreach (StandInTransferItem item in Items)
					total += (ulong)new FileInfo(item.FileName).Length;
				return total;
			}
		}

		/// <summary>The item's index, or -1 when the file does not exist.</summary>
		public int AddFileTransferItem(string path)
		{
			if (!File.Exists(path))
				return -1;
			Items.Add(new StandInTransferItem(path));
			return Items.Count - 1;
		}

		public IULSFileTransferItem GetFileTransferItem(uint index)
		{
			return index < Count ? Items[(int)index] : null;
		}
	}

	/// <summary>
	/// Copies its files into the provider's folder on a background thread. Status: TransferPending until the copy starts,
	/// Unknown while copying, then Finished or Error. UpdateTransferStatus takes the current values.
	/// </summary>
	public class StandInTransferJob : IULSFileTransferJob, IULSParameterSet
	{
		private readonly StandInTransferItemList _items = new StandInTransferItemList();
		private readonly string _folder;
		private readonly object _lock = new object();
		private uint _index, _count;
		private ulong _done, _total;
		private FileTransferStatus _status = FileTransferStatus.TransferPending;
		private volatile bool _cancel;
		private Thread _worker;

		public StandInTransferJob(string provider)
		{
			_folder = StandInCloudConnector.CloudFolder(provider);
			WebAppUrl = string.Empty;
		}

		public IULSFileTransferItemList FileTransferItemList
		{
			get { return _items; }
		}

		public string WebAppUrl { get; private set; }

		public IULSParameterSet TransferParameters
		{
			get { return this; }
		}

		public uint CurrentTransferFileIndex { get; private set; }

		public ulong TotalTransferSize { get; private set; }

		public ulong CurrentTransferSize { get; private set; }

		public uint CurrentTransferCount { get; private set; }

		public FileTransferStatus Status { get; private set; }

		/// <summary>"SpaceAvailable": free KB of the drive holding the stand-in cloud.</summary>
		public string GetParameter(string name)
		{
			if (name != "SpaceAvailable")
				return null;
			long free = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(_folder))).AvailableFreeSpace;
			return (free / 1024).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>Signs the local stand-in user in: the provider's folder is the web app.</summary>
		public bool ProcessWebSessionResult()
		{
			Directory.CreateDirectory(_folder);
			WebAppUrl = new Uri(_folder).AbsoluteUri;
			return true;
		}

		public void UpdateTransferStatus()
		{
			lock (_lock)
			{
				CurrentTransferFileIndex = _index;
				CurrentTransferCount = _count;
				CurrentTransferSize = _done;
				TotalTransferSize = _total;
				Status = _status;
			}
		}

		/// <summary>Stops a running transfer; the file being copied is removed.</summary>
		public bool Deactivate()
		{
			_cancel = true;
			return true;
		}

		internal bool Start()
		{
			if (_worker != null || _items.Count == 0)
				return false;
			_total = _items.TotalFileSize;
			_worker = new Thread(Transfer) { IsBackground = true, Name = "Stand-in cloud transfer" };
			_worker.Start();
			return true;
		}

		private void Transfer()
		{
			FileTransferStatus result = FileTransferStatus.Finished;
			lock (_lock)
				_status = FileTransferStatus.Unknown;
			try
			{
				Directory.CreateDirectory(_folder);
				byte[] buffer = new byte[256 * 1024];
				for (int i = 0; i < _items.Items.Count && !_cancel; i++)
				{
					lock (_lock)
						_index = (uint)i;
					string file = _items.Items[i].FileName, target = Path.Combine(_folder, Path.GetFileName(file));
					using (FileStream input = File.OpenRead(file))
					using (FileStream output = File.Create(target))
					{
						int read;
						while (!_cancel && (read = input.Read(buffer, 0, buffer.Length)) > 0)
						{
							output.Write(buffer, 0, read);
							lock (_lock)
								_done += (ulong)read;
						}
					}
					if (_cancel)
						File.Delete(target); // the partial copy
					else
					{
						lock (_lock)
							_count = (uint)(i + 1);
					}
				}
				if (_cancel)
					result = FileTransferStatus.Error;
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				result = FileTransferStatus.Error;
			}
			lock (_lock)
				_status = result;
		}
	}
}
