// Stand-in for the NGStudio host: cloud connector (upload service) declarations.
using System.Collections;

namespace Braveren.ULServices
{
	public enum ProviderListTypes
	{
		EnabledProvidersList,
		ApplicationProviders
	}

	public enum FileTransferDirection
	{
		Putting
	}

	public enum FileTransferStatus
	{
		Unknown,
		TransferPending,
		Finished,
		Error
	}

	public interface IULSProvider
	{
		string Name { get; }
	}

	/// <summary>Providers (enumerates IULSProvider).</summary>
	public interface IULSProviderList : IEnumerable
	{
		IULSProvider GetProvider(string name);
	}

	public interface IULSParameterSet
	{
		string GetParameter(string name);
	}

	public interface IULSFileTransferItem
	{
		string FileName { get; }

		void SetMetadataParameter(string key, string value);

		void AppendMetadataParameter(string key, string value, string separator);
	}

	public interface IULSFileTransferItemList
	{
		uint Count { get; }

		ulong TotalFileSize { get; }

		int AddFileTransferItem(string path);

		IULSFileTransferItem GetFileTransferItem(uint index);
	}

	public interface IULSFileTransferJob
	{
		IULSFileTransferItemList FileTransferItemList { get; }

		string WebAppUrl { get; }

		IULSParameterSet TransferParameters { get; }

		uint CurrentTransferFileIndex { get; }

		ulong TotalTransferSize { get; }

		ulong CurrentTransferSize { get; }

		uint CurrentTransferCount { get; }

		FileTransferStatus Status { get; }

		bool ProcessWebSessionResult();

		void UpdateTransferStatus();

		bool Deactivate();
	}

	public interface IULSFileTransferJobQueue
	{
		bool AddJob(IULSFileTransferJob job);
	}

	public interface IULSCloudConnector
	{
		int MaxTransferItemCount { get; }

		bool InternetOnline { get; }

		IULSFileTransferJobQueue FileTransferJobQueue { get; }

		IULSProviderList CreateProviderList(ProviderListTypes type);

		IULSFileTransferJob CreateFileTransferJob(IULSProvider provider, FileTransferDirection direction);
	}
}
