// The example host: the NGStudio host's part of starting the Export plug-in, and no more.
// It runs on Windows (WPF); the host's services are the stand-ins of stubs/AfWPFTools.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Braveren.AppFramework;
using Braveren.AppFramework.StandIn;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.Api;
using Braveren.NGStudio.EditorComponents.Export;
using Braveren.NGStudio.EditorComponents.Export.ExportDVD;
using Braveren.PinnacleServices;
using Braveren.PinnacleServices.AssetDb;

namespace ExportHost
{
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Application application = new Application();
			StandInHost.PublishServices();

			ExportExtenderRegistration registration = new ExportExtenderRegistration();
			registration.Init();

			Window mainWindow = new Window { Title = "NGStudio - Export example", Width = 640, Height = 400 };
			application.MainWindow = mainWindow;
			registration.PostInit();

			// The current editor holds a stand-in movie of one minute.
			string movieFile = Path.Combine(Path.GetTempPath(), "Example Movie.axp");
			StandInHost.Desktop.CurrentEditor = new StandInMovieEditorModel(
				StandInHost.DocumentManager.CreateMovieDocument(movieFile, (MTime)60));

			// The files given on the command line are the library's selection.
			List<IDbObject> selection = new List<IDbObject>();
			foreach (string file in args)
				selection.Add(new StandInDbObject(new DbFileRecord { Guid = Guid.NewGuid(), FullPath = Path.GetFullPath(file),
					DisplayName = Path.GetFileName(file), AssetType = AssetType(file) }));
			StandInHost.Library.SelectedDbObjects = selection;

			// The Upload command's item gets its provider submenu from the plug-in when the Export menu opens.
			Menu menu = new Menu();
			MenuItem exportMenu = new MenuItem { Header = "_Export" };
			ViewCommandMenuItem uploadItem = new ViewCommandMenuItem();
			foreach (ViewCommand command in CommandRegistry.GetCommands())
			{
				MenuItem item = command.Name == "Upload" ? uploadItem : new MenuItem { Command = command.Command };
				item.Header = command.Header;
				exportMenu.Items.Add(item);
			}
			exportMenu.SubmenuOpened += delegate { ExportPlugin.UploadMainMenuOpened(uploadItem, EventArgs.Empty); };
			menu.Items.Add(exportMenu);

			// The library's item actions; a create-callback's actions ("<menu>|<item>") go into a submenu.
			MenuItem libraryMenu = new MenuItem { Header = "_Library" };
			foreach (StandInItemAction registered in StandInHost.Library.ItemActions)
			{
				ItemActionCallback callback = registered.Callback as ItemActionCallback;
				CreateItemActionsCallback create = registered.Callback as CreateItemActionsCallback;
				if (callback != null)
					libraryMenu.Items.Add(LibraryItem(registered.Label, callback, null));
				else if (create != null)
				{
					MenuItem submenu = new MenuItem { Header = registered.Label };
					foreach (ItemAction action in create(selection.Count > 0 ? selection[0] : null, new ItemAction { Label = registered.Label }))
						submenu.Items.Add(LibraryItem(action.Label.Substring(action.Label.LastIndexOf('|') + 1), action.ActionCallback, action.Tag));
					libraryMenu.Items.Add(submenu);
				}
				else
					libraryMenu.Items.Add(new Separator());
			}
			menu.Items.Add(libraryMenu);
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(menu, Dock.Top);
			panel.Children.Add(menu);
			mainWindow.Content = panel;

			mainWindow.SourceInitialized += delegate
			{
				PublicInterface.Get<IExportDeviceManagerCtrl>().Initialize(
					(HwndSource)PresentationSource.FromVisual(mainWindow));
			};
			mainWindow.Closed += delegate
			{
				registration.ShutDown();
				StandInHost.RevokeServices();
			};
			application.Run(mainWindow);
		}

		/// <summary>The library's asset type of a file, by its extension.</summary>
		private static uint AssetType(string file)
		{
			string extension = Path.GetExtension(file).ToLowerInvariant();
			string type = Array.IndexOf(new[] { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif" }, extension) >= 0 ? "Picture"
				: Array.IndexOf(new[] { ".mp3", ".wav", ".wma", ".m4a" }, extension) >= 0 ? "Audio" : "Video";
			return PublicInterface.Get<IAssetTypeRegistry>().GetTypeIdByName(type);
		}

		/// <summary>A library menu item calling the item action with the selection (its first object as the clicked one).</summary>
		private static MenuItem LibraryItem(string header, ItemActionCallback callback, object tag)
		{
			MenuItem item = new MenuItem { Header = header };
			item.Click += delegate
			{
				IList<IDbObject> selection = StandInHost.Library.SelectedDbObjects;
				callback(selection.Count > 0 ? selection[0] : null, tag, StandInHost.Library);
			};
			return item;
		}
	}
}
