using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.Api;
using Braveren.NGStudio.Api.Export;
using Braveren.NGStudio.EditorComponents.Export.BurnImage;
using Braveren.NGStudio.EditorComponents.Export.FileUpload;
using Braveren.PinnacleServices;
using Braveren.PinnacleServices.AssetDb;

namespace Braveren.NGStudio.EditorComponents.Export.ExternalInterface
{
    /// <summary>
    /// Published IExportTool: opens the export dialog for a document
    /// (and the burn disc and upload dialogs) as modal windows
    /// </summary>
    public class ExportTool : IExportTool, IDisposable
    {
        #region Private Members

        /// <summary>
        /// Modal windows opened by this tool and not closed yet
        /// (no WPF type in the fields: the tool is created where WPF may be missing, e.g. under Mono)
        /// </summary>
        private readonly List<object> _openWindows = new List<object>();

        /// <summary>
        /// Set by Open; cleared by OnExportWindowClosed once the window has closed.
        /// </summary>
        private IExportModel _exportModel;
        private View _exportView;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the export dialog has closed and its view and model are shut down
        /// </summary>
        public event Action Shutdown;

        #endregion

        #region IExportTool Members

        /// <summary>
        /// Opens the export dialog for the document and returns when it is closed
        /// </summary>
        /// <param name="document">document to export</param>
        public void Open(IDocument document)
        {
            // Blocks until the dialog closes. The model and view are shut down in
            // OnExportWindowClosed, not here.
            MVCInfo info = new MVCInfo();

            _exportModel = ClassTypeImplementingInterface.CreateInstance<IExportModel>();
            if (_exportModel == null)
            {
                throw new InvalidOperationException("Can not create export model");
            }
            // Initialize gets the services that InitializeDocument uses
            ((Model)_exportModel).Initialize(info);
            // the document must be set before the views read it (IsDVDProject)
            _exportModel.InitializeDocument(document);
            ((VideoPreview.VideoPreviewModel)_exportModel.VideoPreviewModel).Load(document);

            _exportView = (View)ModelViewManager.GetView(_exportModel, new MvViewHint(MvExpertLevel.Expert, "ExportView"));
            _exportView.Initialize(info);

            ExportWindow exportWindow = new ExportWindow();
            exportWindow.WindowStyle = WindowStyle.None;
            exportWindow.MainPresenter.Content = _exportView.UIElement;
            // Closing can cancel the close while an export runs. Closed does the teardown.
            exportWindow.Closing += OnExportWindowClosing;
            exportWindow.Closed += OnExportWindowClosed;

            ShowModal(exportWindow);
        }

        #region Burn disc and upload

        /// <summary>
        /// Opens the burn disc dialog with the files as data disc and returns when it is closed
        /// </summary>
        /// <param name="paths">files to burn</param>
        public void BurnDVD(IList<string> paths)
        {
            // Same as BurnDVD(paths, BurnImageType.DataDisk).
            BurnDVD(paths, BurnImageType.DataDisk);
        }

        /// <summary>
        /// Opens the burn disc dialog with the paths loaded and returns when it is closed
        /// </summary>
        /// <param name="paths">files, VIDEO_TS/BDMV folder or image to burn</param>
        /// <param name="type">what the paths are burnt as</param>
        public void BurnDVD(IList<string> paths, BurnImageType type)
        {
            MVCInfo info = new MVCInfo();

            IBurnImageModel burnImageModel = ClassTypeImplementingInterface.CreateInstance<IBurnImageModel>();
            if (burnImageModel == null)
            {
                throw new InvalidOperationException("Can not create burn image model");
            }
            ((Model)burnImageModel).Initialize(info);
            burnImageModel.BurnImageType = type;

            // Load the paths through the model's own source request (validation, sizes)
            EventHandler<PathRequestEventArgs> pathRequest = (sender, e) => e.PathsReturn = new List<string>(paths);
            // Hooked only around OpenSource, so later PathRequest events from the view get no
            // answer with these paths. Each request gets its own copy of the list.
            burnImageModel.PathRequest += pathRequest;
            burnImageModel.OpenSource();
            burnImageModel.PathRequest -= pathRequest;

            BurnImageView burnImageView = (BurnImageView)ModelViewManager.GetView(burnImageModel, new MvViewHint(MvExpertLevel.Expert, BurnImageView.ViewId));
            burnImageView.Initialize(info);

            Window window = new Window();
            window.Title = LocalizationHelper.GetString("burnDiscString");
            window.Width = 480;
            window.Height = 520;
            window.Content = burnImageView.UIElement;
            burnImageView.ModalWindowContainer = window;
            // The teardown runs even if ShowModal throws. The container and content are cleared
            // first, then the view is shut down before the model.
            try
            {
                ShowModal(window);
            }
            finally
            {
                burnImageView.ModalWindowContainer = null;
                window.Content = null;
                burnImageView.Shutdown();
                ((Model)burnImageModel).Shutdown();
            }
        }

        /// <summary>
        /// Opens the upload dialog for the library objects and returns when it is closed
        /// </summary>
        /// <param name="objects">library objects to upload</param>
        /// <param name="providerName">cloud provider to upload to</param>
        public void UploadFiles(IList<IDbObject> objects, string providerName)
        {
            MVCInfo info = new MVCInfo();

            IFileUploadModel fileUploadModel = ClassTypeImplementingInterface.CreateInstance<IFileUploadModel>();
            if (fileUploadModel == null)
            {
                throw new InvalidOperationException("Can not create file upload model");
            }
            // Initialize prepares the upload of these assets
            fileUploadModel.Assets = objects;
            // Also set before Initialize, together with the assets.
            fileUploadModel.UploadProviderName = providerName;
            ((Model)fileUploadModel).Initialize(info);

            FileUploadView fileUploadView = (FileUploadView)ModelViewManager.GetView(fileUploadModel, new MvViewHint(MvExpertLevel.Expert, FileUploadView.ViewId));
            fileUploadView.Initialize(info);

            Window window = new Window();
            window.Title = LocalizationHelper.GetString("uploadCloudString");
            window.Width = 640;
            window.SizeToContent = SizeToContent.Height;
            window.Content = fileUploadView.UIElement;
            fileUploadView.ModalWindowContainer = window;
            try
            {
                ShowModal(window);
            }
            finally
            {
                // Same teardown order as BurnDVD: container, content, view, then model.
                fileUploadView.ModalWindowContainer = null;
                window.Content = null;
                fileUploadView.Shutdown();
                ((Model)fileUploadModel).Shutdown();
            }
        }

        #endregion

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Closes the windows this tool has opened
        /// </summary>
        public void Dispose()
        {
            // Cleared first, so closing the export window here raises no Shutdown to listeners.
            Shutdown = null;
            // Iterates a copy, because ShowModal removes each window from the list when its dialog
            // ends. For the export window, Closing may cancel the close and stop the export
            // instead.
            foreach (Window window in _openWindows.ToArray())
            {
                window.Close();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the window modally over the active window; Dispose closes it while it is open
        /// </summary>
        /// <param name="window">window to show</param>
        /// <returns>the dialog result</returns>
        private bool? ShowModal(Window window)
        {
            window.Owner = GetOwnerWindow();
            window.ShowInTaskbar = false;
            window.WindowStartupLocation = window.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;

            // Added before ShowDialog so that Dispose can reach the window while it is open. The
            // finally removes it even when ShowDialog throws.
            _openWindows.Add(window);
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                _openWindows.Remove(window);
            }
        }

        /// <summary>
        /// Gets the active window of the application, else its main window if shown
        /// </summary>
        private static Window GetOwnerWindow()
        {
            Application application = Application.Current;
            if (application == null)
            {
                return null;
            }

            foreach (Window window in application.Windows)
            {
                if (window.IsActive)
                {
                    return window;
                }
            }

            Window mainWindow = application.MainWindow;
            // With no active or visible window the owner is null, and ShowModal centers the window
            // on the screen.
            return (mainWindow != null && mainWindow.IsVisible) ? mainWindow : null;
        }

        /// <summary>
        /// The export dialog does not close while exporting: the export is stopped instead
        /// </summary>
        private void OnExportWindowClosing(object sender, CancelEventArgs e)
        {
            ExportStateManager stateManager = _exportModel.ExportStateManager;
            if (stateManager.State != ExportState.Stopped)
            {
                // While not stopped, this close request is cancelled and the export is asked to
                // stop.
                e.Cancel = true;
                stateManager.Stop();
            }
        }

        /// <summary>
        /// Shuts the view and then the model down and tells the listeners
        /// </summary>
        private void OnExportWindowClosed(object sender, EventArgs e)
        {
            ExportWindow exportWindow = (ExportWindow)sender;
            exportWindow.Closing -= OnExportWindowClosing;
            exportWindow.Closed -= OnExportWindowClosed;
            // Content is cleared before the view is shut down, so the view's element is no longer
            // in the window.
            exportWindow.MainPresenter.Content = null;

            _exportView.Shutdown();
            _exportView = null;

            ((Model)_exportModel).Shutdown();
            _exportModel = null;

            // Raised last, after the view and the model are shut down. It is read into a local
            // first.
            Action handler = Shutdown;
            if (handler != null)
            {
                handler();
            }
        }

        #endregion
    }
}
