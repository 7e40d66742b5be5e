/*
 * Tests of the library item actions that constructing ExportPlugin registers. The export tool is
 * replaced by ExportToolCalls, which records each call with its arguments and opens no window. The
 * test builds the plug-in once without the cloud connector feature and once with it. It then
 * expands the upload action into one action per provider and runs the Dropbox one. It checks that
 * the library's selection and the provider name reach UploadFiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.StandIn;
using Braveren.NGStudio.Api;
using Braveren.NGStudio.Api.Export;
using Braveren.PinnacleServices;
using Braveren.PinnacleServices.AssetDb;
using Xunit;

namespace Braveren.NGStudio.EditorComponents.Export.Tests
{
	/// <summary>The library's upload action that ExportPlugin registers, behind the cloud connector feature.</summary>
	public class ExportPluginTest : StandInHostTest
	{
		/// <summary>Records the calls (the export tool's dialogs are WPF windows, not on Mono).</summary>
		private class ExportToolCalls : List<object[]>, IExportTool
		{
			public void Open(IDocument document)
			{
				Add(new object[] { "Open", document });
			}

			public void BurnDVD(IList<string> paths, BurnImageType type)
			{
				Add(new object[] { "BurnDVD", paths, type });
			}

			public void BurnDVD(IList<string> paths)
			{
				Add(new object[] { "BurnDVD", paths });
			}

			public void UploadFiles(IList<IDbObject> objects, string providerName)
			{
				Add(new object[] { "UploadFiles", objects, providerName });
			}

			public event Action Shutdown { add { } remove { } }
		}

		[Fact]
		public void TheLibraryOffersTheUploadProvidersOnlyWithTheFeatureAndUploadsTheSelection()
		{
			ExportToolCalls calls = new ExportToolCalls();
			PublicInterface.Publish<IExportTool>(calls);
			IList<IDbObject> selection = StandInHost.Library.SelectedDbObjects = new IDbObject[] {
				new StandInDbObject(new DbFileRecord { DisplayName = "a.mp4" }), new StandInDbObject(new DbFileRecord { DisplayName = "b.jpg" }) };
			try
			{
				// The constructor is not public, so the true argument lets Activator call it.
				// Without the feature, the upload action is absent.
				Activator.CreateInstance(typeof(ExportPlugin), true);
				Assert.Equal(new[] { null, "export", "burnDisc" }, StandInHost.Library.ItemActions.Select(a => a.Id));

				StandInHost.PixieHandler.EnableFeature(PixieFeatureenum.CloudConnectorBraverenEditors);
				// Only the plug-in built after the feature is enabled registers upload, so Single
				// finds exactly one such action.
				Activator.CreateInstance(typeof(ExportPlugin), true);
				StandInItemAction upload = StandInHost.Library.ItemActions.Single(a => a.Id == "upload");
				// The upload action's callback builds the provider actions for an item. Each label
				// puts the provider name after "Upload to Cloud|".
				List<ItemAction> providers = ((CreateItemActionsCallback)upload.Callback)(selection[0], null);
				Assert.Equal(new[] { "Upload to Cloud|Box", "Upload to Cloud|Dropbox", "Upload to Cloud|OneDrive" }, providers.Select(a => a.Label));

				providers[1].ActionCallback(selection[0], providers[1].Tag, StandInHost.Library);
				object[] call = calls.Single();
				Assert.Equal("UploadFiles", call[0]);
				// The provider action uploads the library's whole selection, the same list object,
				// not just the item it was called on.
				Assert.Same(selection, call[1]);
				Assert.Equal("Dropbox", call[2]);
			}
			finally
			{
				// Revoking ExportToolCalls removes it as the published export tool.
				PublicInterface.Revoke<IExportTool>(calls);
			}
		}
	}
}
