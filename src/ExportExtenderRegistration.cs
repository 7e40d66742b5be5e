/*
 * Registers the export component with the application framework through its lifecycle hooks.
 * GetDependencies reports the names it depends on and publishes, Init maps each export model
 * interface to its implementation and registers the matching view factories, then creates and
 * publishes three shared services. PostInit creates the export plug-in and registers its view
 * commands from a XAML resource dictionary. ShutDown tears down the plug-in and revokes and
 * releases the three services, so it relies on Init having set those fields.
 */
using System;
using System.Windows;

using Braveren.NGStudio.Api;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.PinnacleServices;
using Braveren.NGStudio.JohanssonTools;
using Braveren.NGStudio.EditorComponents.Export.ExportSettingsStorage;
using Braveren.NGStudio.EditorComponents.Export.ExternalInterface;
using Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector;
using Braveren.NGStudio.EditorComponents.Export.SourceSelector;
using Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat;
using Braveren.NGStudio.EditorComponents.Export.VideoPreview;
using Braveren.NGStudio.EditorComponents.Export.Settings.TriggerAction;
using Braveren.NGStudio.EditorComponents.Export.Settings.Metadata;
using Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive;
using Braveren.NGStudio.EditorComponents.Export.ExportProgress;
using Braveren.NGStudio.EditorComponents.Export.BurnImage;
using Braveren.NGStudio.EditorComponents.Export.FileUpload;
using Braveren.NGStudio.EditorComponents.Export.Settings.PresetFormat;
using Braveren.NGStudio.EditorComponents.Export.ExportDVD;
using Braveren.NGStudio.EditorComponents.Export.Settings.ExportMode;
using Braveren.NGStudio.EditorComponents.Export.ExportControlPanel;

namespace Braveren.NGStudio.EditorComponents.Export
{
	public class ExportExtenderRegistration : ExtenderRegistration
	{
		/// <summary>
		/// Hands out the static dependencies and publish arrays themselves rather than copies.
		/// </summary>
		public override Error GetDependencies(out string [] depending, out string [] publishing)
		{
			depending = dependencies;
			publishing = publish;
			return Error.NoError;
		}

		public override Error Init()
		{
            // Each section pairs Publish, which maps a model interface to the concrete type to
            // build for it, with RegisterView, which adds the factory for views of that model.
            ClassTypeImplementingInterface.Publish<IExportControlPanelModel>(
                typeof(ExportControlPanelModel));

            ClassTypeImplementingInterface.Publish<Settings.ExportMode.IExportModeModel>(
                typeof(Settings.ExportMode.ExportModeModel));

            ModelViewManager.RegisterView(new Settings.ExportMode.ExportModeViewFactory());

			ClassTypeImplementingInterface.Publish<IExportModel>(
				typeof(ExportModel));

			ModelViewManager.RegisterView(new ExportViewFactory());

			//
			// Export type selector
			//
			ClassTypeImplementingInterface.Publish<IExportTypeSelectorModel>(
				typeof(ExportTypeSelectorModel));

			ModelViewManager.RegisterView(new ExportTypeSelectorViewFactory());

			//
			// source selector
			//
			ClassTypeImplementingInterface.Publish<ISourceSelectorModel>(
				typeof(SourceSelectorModel));

			ModelViewManager.RegisterView(new SourceSelectorViewFactory());

			//
			// export format
			//
			ClassTypeImplementingInterface.Publish<IExportFormatModel>(
				typeof(ExportFormatModel));

			ModelViewManager.RegisterView(new ExportFormatViewFactory());

			//
			// metadata
			//
			ClassTypeImplementingInterface.Publish<IMetadataModel>(
				typeof(MetadataModel));

			ModelViewManager.RegisterView(new MetadataViewFactory());

			//
			// target drive
			//

			ClassTypeImplementingInterface.Publish<ITargetDriveModel>(
				typeof(TargetDriveModel));

			ModelViewManager.RegisterView(new TargetDriveViewFactory());


			//
			// preview
			//
			ClassTypeImplementingInterface.Publish<IVideoPreviewModel>(
				typeof(VideoPreviewModel));

			ModelViewManager.RegisterView(new VideoPreviewViewFactory());

			//
			// preset format
			//
            ClassTypeImplementingInterface.Publish<IPresetFormatModel>(
                typeof(PresetFormatModel));

            ModelViewManager.RegisterView(new PresetFormatViewFactory());

			//
			// Trigger action
			//
			ClassTypeImplementingInterface.Publish<ITriggerActionModel>(
				typeof(TriggerActionModel));

			ModelViewManager.RegisterView(new TriggerActionViewFactory());

			//
			// Export progress
			//
			ClassTypeImplementingInterface.Publish<IExportProgressModel>(
				typeof(ExportProgressModel));

			ModelViewManager.RegisterView(new ExportProgressViewFactory());

			//
			// Burn image
			//
			ClassTypeImplementingInterface.Publish<IBurnImageModel>(
				typeof(BurnImageModel));

			ModelViewManager.RegisterView(new BurnImageViewFactory());

			//
			// Upload file
			//
			ClassTypeImplementingInterface.Publish<IFileUploadModel>(
				typeof(FileUploadModel));

			ModelViewManager.RegisterView(new FileUploadViewFactory());
            
            //
            // DVD export
            //
            ClassTypeImplementingInterface.Publish<IExportDVDModel>(
                typeof(ExportDVDModel));

            ModelViewManager.RegisterView(new ExportDVDViewFactory());


			//
			// Export settings manager
			//

			_exportSettingsManager = new ExportSettingsStorage.ExportSettingsManager();
			// The instance is kept in a field so ShutDown can revoke and dispose the same object
			// that was published here.
			PublicInterface.Publish<IExportSettingsManager>(_exportSettingsManager);

			// Publish ExportTool so external products can export
			_exportTool = new Braveren.NGStudio.EditorComponents.Export.ExternalInterface.ExportTool();
			// Published under the API interface IExportTool, one of the names listed in publish.
			Braveren.AppFramework.PublicInterface.Publish<Braveren.NGStudio.Api.IExportTool>(_exportTool);

            //
            // Export device manager
            //
            _exportDeviceManagerCtrl = new Braveren.NGStudio.EditorComponents.Export.ExportDVD.ExportDeviceManagerCtrl();
            // Kept for ShutDown, which calls Shutdown on it rather than Dispose.
            PublicInterface.Publish<IExportDeviceManagerCtrl>(_exportDeviceManagerCtrl);

			return Error.NoError;
		}

		public override Error PostInit()
		{
            // In init mode the plug-in is not created, so _exportPlugin stays null and ShutDown
            // skips it; the command registration below still runs either way.
            if (CommandLine.InitMode == false)
			    _exportPlugin = new ExportPlugin();

			// Create export view commands
			Uri commands = new Uri("pack://application:,,,/X_ExportComponents;Component/ExportCommands.xaml");
			ResourceDictionary commandsRes = new ResourceDictionary();
			commandsRes.Source = commands;

			// Register the export commands as belonging to the export plug-in
			ViewCommandList exportCommands =
				commandsRes["ExportViewCommands"] as ViewCommandList;
			CommandRegistry.AddCommands(exportCommands, typeof(ExportPlugin));

			return Error.NoError;
		}

		public override Error ShutDown()
		{
			if (_exportPlugin != null)
			{
				_exportPlugin.Shutdown();
				_exportPlugin = null;
			}

			// Each service is revoked before it is disposed or shut down, and each field is nulled
			// afterwards; calling ShutDown without a completed Init would throw on these fields.
			PublicInterface.Revoke<IExportSettingsManager>(_exportSettingsManager);
			((IDisposable)_exportSettingsManager).Dispose();
			_exportSettingsManager = null;

			PublicInterface.Revoke<Braveren.NGStudio.Api.IExportTool>(_exportTool);
			_exportTool.Dispose();
			_exportTool = null;

            PublicInterface.Revoke<IExportDeviceManagerCtrl>(_exportDeviceManagerCtrl);
            _exportDeviceManagerCtrl.Shutdown();
            _exportDeviceManagerCtrl = null;
            
			return Error.NoError;
		}

        /// <summary>
        /// Set in Init and cleared in ShutDown, like the settings manager and export tool fields
        /// below.
        /// </summary>
        private IExportDeviceManagerCtrl _exportDeviceManagerCtrl;

		private IExportSettingsManager _exportSettingsManager;

		// Tool for interfacing with export from external products.
		private Braveren.NGStudio.EditorComponents.Export.ExternalInterface.ExportTool _exportTool;

		private ExportPlugin _exportPlugin;

		/// <summary>
		/// Names handed to the framework as this component's dependencies through GetDependencies.
		/// </summary>
		static string [] dependencies = new string [] {
			"IDesktop"
		,	"MediaBrowserComponents"
		,	 "ITransformer"
		,	 "IPixieHandler"
		,	 "IOperatorProperty"
		,	 "IULSCloudConnector"
		};

		/// <summary>
		/// Names reported as published through GetDependencies.
		/// </summary>
		static string [] publish = new string [] {
		  "IExportTool"
		, "IExportModel"
		};
    }
}
