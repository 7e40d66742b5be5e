/*
 * Keeps the export's target folder, the size and used space of that folder's drive, and the
 * estimated export size, and chooses the target and output paths when an export starts. Initialize
 * finds the control panel, the root export model and its state manager and subscribes to their
 * events, and Shutdown unsubscribes them and stops the timer. Folder changes, document changes and
 * state changes all lead into UpdateDriveSpace. A System.Threading.Timer also calls
 * UpdateDriveSpace every two seconds on a thread-pool thread while the export runs, so the size
 * fields and the timer are guarded by one lock. Choices that need the user (a folder, an overwrite
 * answer, a save dialog) go out through the three events, and the handlers write the answers back
 * into the event argument objects.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.EditorComponents.Export.ExportControlPanel;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive
{
    /// <summary>
    /// Target folder and drive of the export: chooses the target and temporary files
    /// when the export starts and watches the free space of the drive
    /// </summary>
    public class TargetDriveModel : Model, ITargetDriveModel
    {
        #region Delegates

        /// <summary>
        /// Handlers answer synchronously: each one fills the args object it receives, and the model
        /// reads that object right after the invoke returns.
        /// </summary>
        public delegate void FolderRequestEventHandler(object sender, FolderRequestEventArgs e);
        public delegate void SaveDialogEventHandler(object sender, SaveDialogEventArgs e);
        public delegate void FileAlreadyExistEventHandler(object sender, FileAlreadyExistEventArgs e);

        #endregion

        #region Private Members

        /// <summary>
        /// Period of the free space check while exporting
        /// </summary>
        private const int SpaceCheckPeriod = 2000;

        /// <summary>
        /// Guards the size fields, _lowDiscSpace and _spaceTimer, because UpdateDriveSpace runs
        /// both on the caller's thread and in the timer callback.
        /// </summary>
        private readonly object _sizeLock = new object();
        private ITransformerService _transformerService;
        /// <summary>
        /// _exportModel, _controlPanel and _exportStateManager are set only in Initialize;
        /// CurrentDirectory, EnableAutonaming and every handler dereference them, so none of those
        /// may be used before Initialize.
        /// </summary>
        private IExportModel _exportModel;
        private IExportControlPanelModel _controlPanel;
        private ExportStateManager _exportStateManager;
        /// <summary>
        /// Non-null only from the Running state until Stopped or Shutdown; created and cleared
        /// under _sizeLock.
        /// </summary>
        private Timer _spaceTimer;

        /// <summary>
        /// Last result of UpdateDriveSpace; it is compared before being overwritten so that
        /// LowDiscSpace and NoSpace are raised only on a real change.
        /// </summary>
        private bool _lowDiscSpace;
        private bool _allowAutonaming;
        /// <summary>
        /// Starts true, so the estimate is shown until something turns it off.
        /// </summary>
        private bool _showEstimatedSize = true;
        private bool _isCloudExport;
        private string _destinationCaption = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive.DestinationCaption");
        /// <summary>
        /// _totalSize and _usedSize are written only by UpdateDriveSpace and _exportedSize only by
        /// UpdateExportedSize; all stay 0 until a drive or an estimate has been read.
        /// </summary>
        private long _totalSize;
        private long _usedSize;
        private long _exportedSize;

        #endregion

        #region Constructor

        /// <summary>
        /// Fails at construction if the transformer service is not registered, because
        /// GetFileExtension needs it when an export starts.
        /// </summary>
        public TargetDriveModel()
        {
            ITransformerService transformerService = PublicInterface.Get<ITransformerService>();
            if (transformerService == null)
            {
                throw new InvalidOperationException("Can not find transformer service");
            }
            _transformerService = transformerService;
        }

        #endregion

        #region Events

        public event FolderRequestEventHandler QueryFolder;
        public event SaveDialogEventHandler QuerySaveDialog;
        public event FileAlreadyExistEventHandler FileAlreadyExist;

        #endregion

        #region Properties

        public string Description
        {
            get { return "Target drive model"; }
        }

        /// <summary>
        /// The drive of the current directory has less free space than the export needs;
        /// "NoSpace" is raised on every change
        /// </summary>
        public bool LowDiscSpace
        {
            get { return _lowDiscSpace; }
        }

        /// <summary>
        /// Autonaming applies only when this and EnableAutonaming are both true (see
        /// GetTargetFilePath).
        /// </summary>
        public bool AllowAutonaming
        {
            get { return _allowAutonaming; }
            set
            {
                if (_allowAutonaming != value)
                {
                    _allowAutonaming = value;
                    OnPropertyChanged("AllowAutonaming");
                }
            }
        }

        public bool EnableAutonaming
        {
            // Stored in the control panel, not here; the change notification returns through
            // OnControlPanelPropertyChanged as "EnableAutonaming".
            get { return _controlPanel.EnableAutonaming; }
            set { _controlPanel.EnableAutonaming = value; }
        }

        /// <summary>
        /// Affects only what is displayed: the view reports ExportedSize as 0 while this is false;
        /// the space check still uses the real estimate.
        /// </summary>
        public bool ShowEstimatedSize
        {
            get { return _showEstimatedSize; }
            set
            {
                if (_showEstimatedSize != value)
                {
                    _showEstimatedSize = value;
                    OnPropertyChanged("ShowEstimatedSize");
                }
            }
        }

        /// <summary>
        /// Target folder of the current export file stream
        /// </summary>
        public string CurrentDirectory
        {
            // No backing field: the value is computed on every read from the export model's
            // current file stream and the control panel, so it follows changes to either.
            get { return ExportUtils.GetTargetDirectory(_exportModel.ExportFileStream, _controlPanel); }
            set { ExportUtils.SetTargetDirectory(_exportModel.ExportFileStream, _controlPanel, value); }
        }

        /// <summary>
        /// TotalSize minus the available free space; for example, 500 GB total and 120 GB free
        /// gives 380 GB. It is 0 when the drive could not be read.
        /// </summary>
        public long UsedSize
        {
            get { return _usedSize; }
        }

        /// <summary>
        /// Estimated export size in bytes, read from the EstimatedSize parameter; it is 0 when
        /// there is no export collection.
        /// </summary>
        public long ExportedSize
        {
            get { return _exportedSize; }
        }

        public long TotalSize
        {
            get { return _totalSize; }
        }

        public string DestinationCaption
        {
            get { return _destinationCaption; }
            set
            {
                if (_destinationCaption != value)
                {
                    _destinationCaption = value;
                    OnPropertyChanged("DestinationCaption");
                }
            }
        }

        public bool IsCloudExport
        {
            get { return _isCloudExport; }
            // A cloud export never reports low disc space, so changing this flag recomputes the
            // drive state immediately.
            set
            {
                if (_isCloudExport != value)
                {
                    _isCloudExport = value;
                    OnPropertyChanged("IsCloudExport");
                    UpdateDriveSpace();
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Asks for a new target folder
        /// </summary>
        public void BrowseFolder()
        {
            // Seeds the dialog with the current folder; if no handler is attached, Success stays
            // false and nothing changes.
            FolderRequestEventArgs args = new FolderRequestEventArgs();
            args.DefaultFolder = CurrentDirectory;

            FolderRequestEventHandler handler = QueryFolder;
            if (handler != null)
            {
                handler(this, args);
            }

            // A cancelled dialog or an empty selection leaves the folder unchanged.
            if (args.Success && !string.IsNullOrEmpty(args.SelectedFolder))
            {
                CurrentDirectory = args.SelectedFolder;
            }
        }

        #endregion

        #region Model

        public override void Initialize(MVCInfo info)
        {
            // The control panel is found by its concrete type and used through its interface; if
            // it is missing, initialization aborts.
            _controlPanel = FindRootModel().FindModel(typeof(ExportControlPanelModel), false) as IExportControlPanelModel;
            if (_controlPanel == null)
            {
                throw new InvalidOperationException("Can not get Control Panel");
            }

            // The root model itself must be the export model; it also supplies the state manager
            // checked below.
            _exportModel = FindRootModel() as IExportModel;
            if (_exportModel == null)
            {
                throw new InvalidOperationException("Can not get export model");
            }

            _exportStateManager = _exportModel.ExportStateManager;
            if (_exportStateManager == null)
            {
                throw new InvalidOperationException("Can not get export state manager");
            }

            // These four subscriptions are exactly the ones removed in Shutdown.
            _controlPanel.PropertyChanged += OnControlPanelPropertyChanged;
            _exportModel.ExportDocumentChanged += OnExportDocumentChanged;
            _exportStateManager.ExportStarted += OnExportStarted;
            _exportStateManager.PropertyChanged += OnExportStateManagerPropertyChanged;

            // Reads the first estimate, which also reads the drive, so bindings see real values
            // before any event fires.
            UpdateExportedSize();

            base.Initialize(info);
        }

        public override bool Shutdown()
        {
            _controlPanel.PropertyChanged -= OnControlPanelPropertyChanged;
            _exportModel.ExportDocumentChanged -= OnExportDocumentChanged;
            _exportStateManager.ExportStarted -= OnExportStarted;
            _exportStateManager.PropertyChanged -= OnExportStateManagerPropertyChanged;
            // Disposes the periodic check so that no timer callback runs after the models are
            // detached.
            StopSpaceTimer();

            return base.Shutdown();
        }

        #endregion

        #region Event Handlers

        private void OnControlPanelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raises control panel changes under this model's property names; a change to any
            // target folder path may move CurrentDirectory to another drive, so the space is read
            // again.
            switch (e.PropertyName)
            {
                case "EnableAutonaming":
                    OnPropertyChanged("EnableAutonaming");
                    break;
                case "TargetVideoFolderPath":
                case "TargetAudioFolderPath":
                case "TargetMyDVDFolderPath":
                    OnPropertyChanged("CurrentDirectory");
                    UpdateDriveSpace();
                    break;
            }
        }

        private void OnExportDocumentChanged(object sender, EventArgs e)
        {
            // the file stream (and so the folder) and the estimated size may have changed
            OnPropertyChanged("CurrentDirectory");
            // Also refreshes drive space, since the folder may have changed along with the
            // document.
            UpdateExportedSize();
        }

        private void OnExportStateManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The timer starts when the state becomes Running and stops at Stopped; any other
            // state leaves the timer as it is.
            if (e.PropertyName == "State")
            {
                if (_exportStateManager.State == ExportState.Running)
                {
                    lock (_sizeLock)
                    {
                        // The null check under the lock keeps a repeated Running notification from
                        // creating a second timer.
                        if (_spaceTimer == null)
                        {
                            // Due time and period are both SpaceCheckPeriod, so the first check
                            // runs 2 s after Running and then every 2 s on a thread-pool thread.
                            _spaceTimer = new Timer(state => UpdateDriveSpace(), null, SpaceCheckPeriod, SpaceCheckPeriod);
                        }
                    }
                }
                else if (_exportStateManager.State == ExportState.Stopped)
                {
                    // The timer is stopped first; the final check then compares the full estimate
                    // with free space, because in the Stopped state the output file is no longer
                    // subtracted.
                    StopSpaceTimer();
                    UpdateDriveSpace();
                }
            }
        }

        /// <summary>
        /// Sets the target file, the file the transformer writes and the kind of result
        /// </summary>
        private void OnExportStarted(object sender, EventArgs e)
        {
            // Branches on the selected export type: web, disc, or anything else, which is treated
            // as a normal file export.
            Guid targetType = _exportModel.ExportTypeSelectorModel.TargetType;
            string directory = CurrentDirectory;
            ExportResult result = ExportResult.File;
            string targetPath;
            string outputPath;

            // Web output gets a random name in the temp folder: "N" formats the Guid as 32 hex
            // digits with no dashes, followed by the transformer's extension. The target and
            // output paths are the same file.
            if (targetType == ExporterDefines.WebTargetGuid)
            {
                // rendered for the upload only, deleted when finished
                targetPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + GetFileExtension());
                outputPath = targetPath;
            }
            else if (targetType == ExporterDefines.DvdTargetGuid)
            {
                // the disc exporter writes directly into the target: an image or the disc folder
                IExportCollection collection = _exportModel.ExportCollection;
                // Without an export collection the burn flag counts as 0, which produces an image
                // file.
                int burnFlag = collection != null ? ExportUtils.GetParameterValue<int>(collection.ParameterSet, ExportParameterIds.BurnFlag) : 0;
                targetPath = Path.Combine(directory, _exportModel.ExportDirectory);
                // Flag 0 gives "<folder>\<ExportDirectory>.iso"; any other value writes into a
                // folder of that name and marks the result as Folder.
                if (burnFlag == 0)
                {
                    targetPath += ".iso";
                }
                else
                {
                    result = ExportResult.Folder;
                }
                outputPath = targetPath;
            }
            else
            {
                // May ask the user; null means the user cancelled, so the export is stopped and no
                // paths are stored. For a target such as D:\Videos\Trip.mp4 the output becomes
                // D:\Videos\Trip_<32 hex digits>.tmp in the same folder.
                targetPath = GetTargetFilePath(directory);
                if (targetPath == null)
                {
                    _exportStateManager.Stop();
                    return;
                }
                // rendered next to the target and moved there when finished
                outputPath = Path.Combine(Path.GetDirectoryName(targetPath),
                                          Path.GetFileNameWithoutExtension(targetPath) + "_" + Guid.NewGuid().ToString("N") + ".tmp");
            }

            // TempFilePath set here is the file whose length UpdateDriveSpace subtracts while the
            // export runs; the state manager gets the same path as its output.
            _controlPanel.LastExportResult = result;
            _controlPanel.TargetFilePath = targetPath;
            _controlPanel.TempFilePath = outputPath;
            _exportStateManager.OutputFilePath = outputPath;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the file to export into: the project name in the directory, made unique with
        /// autonaming, else the user decides to overwrite it or to save under another name
        /// </summary>
        /// <param name="directory">target directory</param>
        /// <returns>the target file, null if the user cancelled</returns>
        private string GetTargetFilePath(string directory)
        {
            // The extension is empty when no transformer matches, which gives a file name with no
            // extension.
            string extension = GetFileExtension();
            string targetPath = Path.Combine(directory, _exportModel.ProjectName + extension);
            // A name not yet in use is returned at once without asking the user.
            if (!File.Exists(targetPath))
            {
                return targetPath;
            }

            if (AllowAutonaming && EnableAutonaming)
            {
                // If Trip.mp4 exists, this tries "Trip (1).mp4", then "Trip (2).mp4", and so on,
                // and returns the first name not in use; numbering restarts at 1 on each call.
                for (int i = 1; File.Exists(targetPath); i++)
                {
                    targetPath = Path.Combine(directory, string.Format("{0} ({1}){2}", _exportModel.ProjectName, i, extension));
                }
                return targetPath;
            }

            // The view answers with a Yes/No question; Yes returns the existing path so the file
            // is overwritten, and otherwise the save dialog is offered.
            FileAlreadyExistEventArgs existArgs = new FileAlreadyExistEventArgs(targetPath);
            FileAlreadyExistEventHandler existHandler = FileAlreadyExist;
            if (existHandler != null)
            {
                existHandler(this, existArgs);
            }
            if (existArgs.Overwrite)
            {
                return targetPath;
            }

            SaveDialogEventArgs saveArgs = new SaveDialogEventArgs();
            saveArgs.DefaultFolder = directory;
            saveArgs.FileName = Path.GetFileName(targetPath);
            // Limits the dialog to the export's extension, for example "*.mp4|*.mp4", or to all
            // files when the extension is empty.
            saveArgs.Filter = string.IsNullOrEmpty(extension) ? "*.*|*.*" : "*" + extension + "|*" + extension;
            SaveDialogEventHandler saveHandler = QuerySaveDialog;
            if (saveHandler != null)
            {
                saveHandler(this, saveArgs);
            }

            // The chosen name is returned as the dialog gave it, so it may lie outside the folder
            // above; a cancelled dialog returns null, which stops the export.
            return saveArgs.Success ? saveArgs.FileName : null;
        }

        /// <summary>
        /// Extension of the files the current transformer writes
        /// </summary>
        private string GetFileExtension()
        {
            // Looks up the current transformer by ID in the service's list; a missing match or a
            // null extension gives an empty string, never null.
            OperatorId current = _transformerService.CurrentTransformer;
            foreach (IOperatorTypeDescription transformer in _transformerService.Transformers)
            {
                if (transformer != null && transformer.ID == current)
                {
                    return transformer.FileExtension ?? string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the estimated size of the export from the export document
        /// </summary>
        private void UpdateExportedSize()
        {
            IExportCollection collection = _exportModel.ExportCollection;
            // No export collection means an estimate of 0.
            long exportedSize = collection != null ? ExportUtils.GetParameterValue<long>(collection.ParameterSet, ExportParameterIds.EstimatedSize) : 0;
            if (_exportedSize != exportedSize)
            {
                _exportedSize = exportedSize;
                OnPropertyChanged("ExportedSize");
            }
            // Drive space is refreshed even when the estimate is unchanged, because callers reach
            // this after the folder may also have changed.
            UpdateDriveSpace();
        }

        /// <summary>
        /// Reads the size and free space of the target drive and raises "NoSpace" when
        /// the free space no longer holds the rest of the export; any thread
        /// </summary>
        private void UpdateDriveSpace()
        {
            // Change flags are computed inside the lock, but notifications are raised after it, so
            // no listener runs while the lock is held.
            bool totalChanged, usedChanged, lowChanged;
            lock (_sizeLock)
            {
                long total = 0;
                long free = 0;
                string directory = CurrentDirectory;
                // An empty folder, a drive that is not ready, or an exception leaves total and
                // free at 0; errors are only logged.
                try
                {
                    if (!string.IsNullOrEmpty(directory))
                    {
                        // GetFullPath resolves a relative folder before GetPathRoot takes its
                        // root; for example, D:\Videos\Out gives D:\.
                        DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(directory)));
                        if (drive.IsReady)
                        {
                            total = drive.TotalSize;
                            free = drive.AvailableFreeSpace;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExportDebug.Write(ExportDebugLevel.Warning, "TargetDriveModel", ex.Message);
                }

                // while exporting, the part already written is no longer needed
                long needed = _exportedSize;
                string outputPath = _controlPanel.TempFilePath;
                if (_exportStateManager.State != ExportState.Stopped && File.Exists(outputPath))
                {
                    // For example, with a 4 GB estimate and 1.5 GB already written to the temp
                    // file, 2.5 GB is still needed.
                    needed -= new FileInfo(outputPath).Length;
                }
                // Never low for a cloud export. Otherwise, 2 GB free against 2.5 GB needed counts
                // as low; after a failed read, free is 0, so any positive estimate counts as low.
                bool lowDiscSpace = !_isCloudExport && free < needed;

                // The comparisons run before the fields are overwritten, so each flag tells
                // whether that value really changed.
                totalChanged = _totalSize != total;
                usedChanged = _usedSize != total - free;
                lowChanged = _lowDiscSpace != lowDiscSpace;
                _totalSize = total;
                _usedSize = total - free;
                _lowDiscSpace = lowDiscSpace;
            }

            if (totalChanged)
            {
                OnPropertyChanged("TotalSize");
            }
            if (usedChanged)
            {
                OnPropertyChanged("UsedSize");
            }
            if (lowChanged)
            {
                OnPropertyChanged("LowDiscSpace");
                // NoSpace is raised together with LowDiscSpace for listeners bound to that name.
                OnPropertyChanged("NoSpace");
            }
        }

        private void StopSpaceTimer()
        {
            // Takes the same lock as the Running handler, so creating and disposing the timer
            // cannot interleave; does nothing when no timer exists.
            lock (_sizeLock)
            {
                if (_spaceTimer != null)
                {
                    _spaceTimer.Dispose();
                    _spaceTimer = null;
                }
            }
        }

        #endregion
    }
}
