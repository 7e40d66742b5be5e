// The example host: the NGStudio host's part of starting the Export plug-in, and no more.
// It runs on Windows (WPF); the host's services are the stand-ins of stubs/AfWPFTools.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Braveren.AppFramework;
using Braveren.AppFramework.StandIn;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.EditorComponents.Export;
using Braveren.NGStudio.EditorComponents.Export.ExportDVD;
using Braveren.PinnacleServices;

namespace ExportHost
{
	public static class Program
	{
		[STAThread]
		public static void Main()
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

			Menu menu = new Menu();
			MenuItem exportMenu = new MenuItem { Header = "_Export" };
			foreach (ViewCommand command in CommandRegistry.GetCommands())
				exportMenu.Items.Add(new MenuItem { Header = command.Header, Command = command.Command });
			menu.Items.Add(exportMenu);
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
	}
}
