// Stand-in for the NGStudio host: editor, desktop, media library, export tool and preview player declarations.
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.Api.Export;
using Braveren.PinnacleServices;
using Braveren.PinnacleServices.AssetDb;

namespace Braveren.NGStudio.Api
{
	public interface IEditorModel : IModel
	{
		object CurrentObject { get; }

		bool Dirty { get; }

		bool IsActive { get; set; }

		void Deactivate();

		event ModelShuttingDownEventHandler ShuttingDown;
	}

	public interface IMovieEditorModel : IEditorModel
	{
		ISequence Sequence { get; }
	}

	/// <summary>The host's desktop; implementations also implement INotifyPropertyChanged ("CurrentEditor").</summary>
	public interface IDesktop
	{
		IEditorModel CurrentEditor { get; }
	}

	public class AssetTypeSet : HashSet<uint>
	{
		public AssetTypeSet()
		{
		}

		public AssetTypeSet(IEnumerable<uint> items)
			: base(items)
		{
		}
	}

	public interface IAssetTypeRegistry
	{
		uint GetTypeIdByName(string name);
	}

	public delegate void ItemActionCallback(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel);

	public delegate List<ItemAction> CreateItemActionsCallback(IDbObject dbObject, ItemAction action);

	public class ItemAction
	{
		public string Label { get; set; }

		public object Tag { get; set; }

		public ItemActionCallback ActionCallback { get; set; }
	}

	[Flags]
	public enum ItemActionOptions
	{
		None = 0,
		MultipleObjects = 1
	}

	public interface IMediaLibraryModel
	{
		AssetTypeSet FileAssetTypes { get; }

		IList<IDbObject> SelectedDbObjects { get; }

		void RegisterSeparatorAction(AssetTypeSet types, int order, ItemActionOptions options);

		void RegisterItemAction(AssetTypeSet types, string id, string label, ItemActionCallback callback, int order, ItemActionOptions options);

		void RegisterItemAction(AssetTypeSet types, string id, string label, CreateItemActionsCallback callback, int order, ItemActionOptions options);

		void UnregisterSeparatorAction(int order);

		void UnregisterItemAction(ItemActionCallback callback);

		void UnregisterItemAction(CreateItemActionsCallback callback);
	}

	public interface IRichLibraryModel
	{
		IMediaLibraryModel LibraryModel { get; }
	}

	public static class StringTranslator
	{
		public static string GetString(string key)
		{
			return LocalizationHelper.GetString(key);
		}
	}

	/// <summary>An export target type shown in the type selector.</summary>
	public class ExportType
	{
		public ExportType(string name, Guid targetGuid)
		{
			Name = name;
			TargetGuid = targetGuid;
		}

		public string Name { get; private set; }

		public Guid TargetGuid { get; private set; }
	}

	/// <summary>Export functions for other components (implemented by the Export plug-in).</summary>
	public interface IExportTool : IPublicInterface
	{
		void Open(IDocument document);

		void BurnDVD(IList<string> paths, BurnImageType type);

		void BurnDVD(IList<string> paths);

		void UploadFiles(IList<IDbObject> objects, string providerName);

		event Action Shutdown;
	}

	public interface ITransport
	{
		MTime Duration { get; }
	}

	/// <summary>The host's preview player; Load/Unload a document, mark in/out of the shown range.</summary>
	public interface IPreviewMediaPlayerModel : IModel
	{
		bool EnableMarkInOut { get; set; }

		ITransport M_Transport { get; }

		MTime MarkIn { get; }

		MTime MarkOut { get; }

		void Load(IDocument document);

		void Unload();
	}
}
