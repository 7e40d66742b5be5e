// Stand-in for the NGStudio host: disc writer devices, the export module manager and media import declarations.
using System;
using System.Collections.Generic;

namespace Braveren.PinnacleServices
{
	public enum DriveMediaType
	{
		DVD_ROM,
		BD_R
	}

	public class DriveMediaInfo
	{
		public DriveMediaType DriveType { get; set; }

		public bool IsErasable { get; set; }

		public bool IsWritable { get; set; }

		public string TypeName { get; set; }

		public long Size { get; set; }

		public long Capacity { get; set; }

		public long FreeSpace { get; set; }
	}

	/// <summary>A disc writer: writes an image, a folder or files to the disc, raising Update and ExportEnded.</summary>
	public interface IExportDeviceWriter : IDisposable
	{
		long GetId();

		string GetName();

		string GetPath();

		bool Eject();

		bool Load();

		bool WriteImage(string imageFile, bool eject);

		bool WriteFolder(string location, string discName, bool eject);

		bool WriteData(IList<string> locations, string discName, bool eject);

		void EraseMedia(bool fastErase);

		bool IsMediaMounted();

		DriveMediaInfo GetMediaInfo();

		void OnStateChanged();

		event EventHandler<UpdateEventArgs> Update;

		event EventHandler<DisplayErrorEventArgs> DisplayError;

		event EventHandler<ExportEndedEventArgs> ExportEnded;

		event EventHandler StateChanged;
	}

	public interface IExportDeviceAccess
	{
		IEnumerable<IExportDeviceWriter> DeviceWriters { get; }

		event EventHandler StateChanged;
	}

	public enum NotifyReason
	{
		NOTIFY_ADD,
		NOTIFY_DELETE
	}

	/// <summary>Receives the drive and media changes the plug-in sees.</summary>
	public interface IDeviceManagerControl : IDisposable
	{
		void NotifyDeviceChanged(NotifyReason reason, string drive);

		void NotifyMediaChanged(NotifyReason reason, string drive);
	}

	public interface IExportModuleManager
	{
		IExportDeviceAccess GetDeviceAccess();

		IDeviceManagerControl GetManagerControl();

		event EventHandler<FeatureActivationEventArgs> FeatureActivation;
	}

	public class MediaImportJobSummary
	{
		public int TotalFileCount { get; set; }

		public long TotalByteCount { get; set; }
	}

	public class MediaImportFileMetaData
	{
		public long FileSize { get; set; }
	}

	public class MediaImportFilePostMetaData
	{
	}

	public class MediaImportException : Exception
	{
	}

	/// <summary>Imports files into the media library.</summary>
	public interface IMediaImportAccess
	{
		void BeginJob(MediaImportJobSummary summary);

		void PrepareFileImport(string path, MediaImportFileMetaData meta);

		void ReportProgress(long bytes);

		void ImportFile(MediaImportFilePostMetaData meta);

		void EndJob();
	}
}
