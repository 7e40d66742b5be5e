// Stand-in for the NGStudio host: publishes the stand-in host services (used by the example and the tests).
using Braveren.NGStudio.Api;
using Braveren.PinnacleServices;
using Braveren.ULServices;

namespace Braveren.AppFramework.StandIn
{
	/// <summary>Publishes and revokes every stand-in host service the Export plug-in asks PublicInterface for.</summary>
	public static class StandInHost
	{
		private static StandInAssetTypeRegistry _assetTypes;
		private static StandInCommandRegistry _commands;
		private static StandInCommandSequenceManager _sequences;
		private static StandInDeveloperTools _developerTools;
		private static StandInExportModuleManager _moduleManager;
		private static StandInMediaImportAccess _mediaImport;
		private static StandInTransformerService _transformer;
		private static StandInCloudConnector _cloud;

		/// <summary>Creates movie documents (e.g. the current editor's object).</summary>
		public static StandInDocumentManager DocumentManager { get; private set; }

		/// <summary>Its CurrentEditor is set by the host or a test.</summary>
		public static StandInDesktop Desktop { get; private set; }

		/// <summary>Every feature disabled; tests may enable one.</summary>
		public static StandInPixieHandler PixieHandler { get; private set; }

		/// <summary>Tests answer messages through its Answer hook.</summary>
		public static StandInErrorHandler ErrorHandler { get; private set; }

		/// <summary>The media library; its SelectedDbObjects are set by the host or a test.</summary>
		public static StandInLibraryModel Library { get; private set; }

		public static void PublishServices()
		{
			_assetTypes = new StandInAssetTypeRegistry();
			Library = new StandInLibraryModel(_assetTypes);
			DocumentManager = new StandInDocumentManager(Library);
			Desktop = new StandInDesktop();
			PixieHandler = new StandInPixieHandler();
			ErrorHandler = new StandInErrorHandler();
			_commands = new StandInCommandRegistry();
			_sequences = new StandInCommandSequenceManager();
			_developerTools = new StandInDeveloperTools();
			_moduleManager = new StandInExportModuleManager();
			_mediaImport = new StandInMediaImportAccess();
			_transformer = new StandInTransformerService(DocumentManager);
			_cloud = new StandInCloudConnector();

			PublicInterface.Publish<IAssetTypeRegistry>(_assetTypes);
			PublicInterface.Publish<IRichLibraryModel>(Library);
			PublicInterface.Publish<IDocumentManager>(DocumentManager);
			PublicInterface.Publish<IDesktop>(Desktop);
			PublicInterface.Publish<IPixieHandler>(PixieHandler);
			PublicInterface.Publish<IPixieHelper>(PixieHandler);
			PublicInterface.Publish<IErrorHandler>(ErrorHandler);
			PublicInterface.Publish<ICommandRegistry>(_commands);
			PublicInterface.Publish<ICommandSequenceManager>(_sequences);
			PublicInterface.Publish<IDeveloperTools>(_developerTools);
			PublicInterface.Publish<IExportModuleManager>(_moduleManager);
			PublicInterface.Publish<IMediaImportAccess>(_mediaImport);
			PublicInterface.Publish<ITransformerService>(_transformer);
			PublicInterface.Publish<IULSCloudConnector>(_cloud);
			ClassTypeImplementingInterface.Publish<IPreviewMediaPlayerModel>(typeof(StandInPreviewMediaPlayerModel));
		}

		/// <summary>Revokes the published services (the preview player type stays published: it holds no state).</summary>
		public static void RevokeServices()
		{
			PublicInterface.Revoke<IAssetTypeRegistry>(_assetTypes);
			PublicInterface.Revoke<IRichLibraryModel>(Library);
			PublicInterface.Revoke<IDocumentManager>(DocumentManager);
			PublicInterface.Revoke<IDesktop>(Desktop);
			PublicInterface.Revoke<IPixieHandler>(PixieHandler);
			PublicInterface.Revoke<IPixieHelper>(PixieHandler);
			PublicInterface.Revoke<IErrorHandler>(ErrorHandler);
			PublicInterface.Revoke<ICommandRegistry>(_commands);
			PublicInterface.Revoke<ICommandSequenceManager>(_sequences);
			PublicInterface.Revoke<IDeveloperTools>(_developerTools);
			PublicInterface.Revoke<IExportModuleManager>(_moduleManager);
			PublicInterface.Revoke<IMediaImportAccess>(_mediaImport);
			PublicInterface.Revoke<ITransformerService>(_transformer);
			PublicInterface.Revoke<IULSCloudConnector>(_cloud);
		}
	}
}
