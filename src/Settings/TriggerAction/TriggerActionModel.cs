using System;
using System.Windows.Threading;
using System.IO;
using System.Windows;
using System.Diagnostics;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.Api;
using Braveren.PinnacleServices;
using Braveren.NGStudio.EditorComponents.Export.ExportControlPanel;
using Braveren.NGStudio.EditorComponents.Export.Tools;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TriggerAction
{
	/// <summary>
	/// Trigger action model
	/// </summary>
	public class TriggerActionModel : Model, ITriggerActionModel
	{
		private IExportModel _exportModel;

		// These fields containing default model state
		private IExportControlPanelModel _controlPanel;
		private ITransformerService _transformerService = null;
		private SoundPlayerAsync _soundPlayerAsync = null;

		// Work around of the design limitation: can't access UI Dispatcher thread from model.
		private Dispatcher _dispatcher = null;

		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public TriggerActionModel()
		{
			ITransformerService transformerService = PublicInterface.Get<ITransformerService>();
			if (transformerService == null)
				throw new InvalidOperationException("Can not find transformer service");

			_transformerService = transformerService;
			_soundPlayerAsync = new SoundPlayerAsync();

			// Captures the dispatcher of the thread that constructs the model; ShutdownPC relies
			// on it being the UI thread, because the dialog handler runs there.
			_dispatcher = Dispatcher.CurrentDispatcher;
		}

		#endregion

		#region Events

		/// <summary>
		/// Trigger action model can't access to UI so we must raise event to the view
		/// to show shutdown confirmation dialog.
		/// </summary>
		public event EventHandler<ShutDownEventArgs> ShowShutDownDialog;

		#endregion

		#region ITriggerActionModel interface

		/// <summary>
		/// Flag that controls the enable state of trigger acoustic notification after 
		/// transformation finish.
		/// </summary>
		public bool EnableAcousticNotification
		{
			get
			{
				// These flags read and write the control panel directly, so they can only be used
				// after Initialize has set _controlPanel.
				return _controlPanel.TriggerAcousticNotification;
			}
			set
			{
				_controlPanel.TriggerAcousticNotification = value;
			}
		}

		/// <summary>
		/// Trigger open result folder.
		/// </summary>
		public bool EnableOpenFolder
		{
			get
			{
                return _controlPanel.TriggerOpenResultFolder;
			}
			set
			{
                _controlPanel.TriggerOpenResultFolder = value;
			}
		}

		/// <summary>
		/// Enable shut down trigger function
		/// </summary>
		public bool EnableShutdownPC
		{
			get
			{
                return _controlPanel.TriggerPCShutdown;
			}
			set
			{
                _controlPanel.TriggerPCShutdown = value;
			}
		}

        /// <summary>
        /// Trigger add object into database to Media Composer Media Management
        /// </summary>
        public bool EnableAddObjectIntoDatabase
        {
            get
            {
                return _controlPanel.TriggerAddToDatabase;
            }
            set
            {
                _controlPanel.TriggerAddToDatabase = value;
            }
        }

        /// <summary>
        /// enabled/disabled UI state for Add Object To Database when dialog shown
        /// </summary>
        bool _enabledStateAddObjectIntoDatabase = true;
        public bool EnabledStateAddObjectIntoDatabase
        {
            get
            {
                return _enabledStateAddObjectIntoDatabase;
            }
            set
            {
                // Setting the same value raises no notification. This flag gates the database
                // import together with EnableAddObjectIntoDatabase.
                if (_enabledStateAddObjectIntoDatabase == value)
                    return;

                _enabledStateAddObjectIntoDatabase = value;
                OnPropertyChanged("EnabledStateAddObjectIntoDatabase");
            }
        }

		#endregion

		#region Private methods

		/// <summary>
		/// Notify user that rendering process is completed with sound source
		/// </summary>
		private void AcousticNotification()
		{
			// Loads the completion sound from a resource in the X_ExportComponents assembly and
			// passes its stream to the player.
			Uri uriFile = new Uri("pack://application:,,,/X_ExportComponents;component/Controls/completed.wav");
			System.Windows.Resources.StreamResourceInfo streamInfo = Application.GetResourceStream(uriFile);
			_soundPlayerAsync.PlaySound(streamInfo.Stream);
		}

		/// <summary>
		/// Open target file folder and select target file
		/// </summary>
		private void OpenResultFolder()
		{
            ExportUtils.ShowInExplorer(_controlPanel.TargetFilePath);
		}

		/// <summary>
		/// Shutdown computer
		/// </summary>
		private void ShutdownPC()
		{
            // Raise event LATER in the UI thread context. 
            // Work around of the design limmitation: model can't access UI thread.
             _dispatcher.Invoke(new Action(delegate()
             {
                    // Dispatcher.Invoke is synchronous, so the finishing thread waits until the
                    // dialog handler returns and any shutdown command has been started.
                    ShutDownEventArgs args = new ShutDownEventArgs();
                    // Without a subscriber no dialog is shown and the PC is never shut down.
                    if (ShowShutDownDialog != null)
                    {
                        ShowShutDownDialog(this, args);

                        // Run shutdown command PC if need
                        if (args.NeedShutDown)
                        {
                            // -s shuts the PC down and -t 0 removes the countdown before it
                            // starts.
                            Process.Start("shutdown", "-s -t 0");
                        }
                    }
             }), new object[0]);
		}

        /// <summary>
        /// Add object into database
        /// </summary>
        private void AddObjectIntoDatabase()
        {
            string targetFilePath = _controlPanel.TargetFilePath;

            // Get service from public interface
            IMediaImportAccess mediaImportService = PublicInterface.Get<IMediaImportAccess>();
            // The import runs only when the target path is set and exists on disk and the media
            // import service is registered; otherwise nothing happens.
            if (!string.IsNullOrEmpty(targetFilePath) && 
                mediaImportService != null &&
                File.Exists(targetFilePath))
            {
                bool isFileTarget = false;
                Guid? exportType = _exportModel.ExportTypeSelectorModel.GetExportType();
                // Only the file export type is added to the database; a null export type counts as
                // not a file target.
                if (exportType != null && exportType.Value == ExporterDefines.FileTargetGuid)
                {
                    isFileTarget = true;
                }

                if (isFileTarget)
                {
                    // Get file and file size
                    FileInfo fileInfo = new FileInfo(targetFilePath);
                    long fileSize = fileInfo.Length;

                    // The job covers exactly one file of fileSize bytes, and the same size is
                    // reported as progress before the import starts.
                    MediaImportJobSummary jobSummary = new MediaImportJobSummary();
                    jobSummary.TotalFileCount = 1;
                    jobSummary.TotalByteCount = fileSize;

                    // Create job summary
                    mediaImportService.BeginJob(jobSummary);

                    // Prepare file import
                    MediaImportFileMetaData metaData = new MediaImportFileMetaData();
                    metaData.FileSize = fileSize;
                    mediaImportService.PrepareFileImport(targetFilePath, metaData);

                    // Signal that we are done preparing
                    mediaImportService.ReportProgress(fileSize);

                    MediaImportFilePostMetaData postMetaData = new MediaImportFilePostMetaData();
                    // The calls run in the order BeginJob, PrepareFileImport, ReportProgress,
                    // ImportFile, EndJob; a MediaImportException from ImportFile is caught, so
                    // EndJob still closes the job.
                    try
                    {
                        // Start file import
                        mediaImportService.ImportFile(postMetaData);
                    }
                    catch (MediaImportException)
                    {
                                            
                    }

                    mediaImportService.EndJob();
                }
            }
        }

		#endregion

		#region Event Handler

		/// <summary>
		/// Occurs when asynchronous transformation operation is finished.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnProgressModelTransformationFinished(object sender, TransformationFinishedEventArgs e)
		{
			// Transformation complete operation processing is skipped if transformation operation failed
			if (e.IsSucceed)
			{
				// Process all operations after transformation process successfully finish
				// Trigger acoustic notification if switch on it
				if (EnableAcousticNotification == true)
				{
					AcousticNotification();
				}

				// Trigger open result folder
				if (EnableOpenFolder == true)
				{
				    OpenResultFolder();
				}

                // Trigger add object into database
                if (EnableAddObjectIntoDatabase == true && EnabledStateAddObjectIntoDatabase)
                {
                    // Needs both the user flag and the UI enabled state; disabling the option in
                    // the dialog suppresses the import even when the flag is set.
                    AddObjectIntoDatabase();
                }

				// Trigger shutdown PC after transformation operation is finished
				if (EnableShutdownPC == true)
				{
                    // Shutdown comes after the other triggers. On a failed transformation none of
                    // these actions run.
                    ShutdownPC();
				}
			}
		}

		/// <summary>
		/// Trigger action control panel property change
		/// handler
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		void OnControlPanelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "TriggerAcousticNotification":
					// Control panel property names are mapped to this model's names so that
					// bindings on the Enable properties refresh; other properties are ignored.
					OnPropertyChanged("EnableAcousticNotification");
					break;
				case "TriggerAddToDatabase":
					OnPropertyChanged("EnableAddObjectIntoDatabase");
					break;
				case "TriggerPCShutdown":
					OnPropertyChanged("EnableShutdownPC");
					break;
				case "TriggerOpenResultFolder":
					OnPropertyChanged("EnableOpenFolder");
					break;
			}
		}

		#endregion

		#region Model

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get
            {
                return "Trigger action model";
            }
        }


		/// <summary>
		/// Initialize
		/// </summary>
		/// <param name="info">mvc information</param>
		public override void Initialize(MVCInfo info)
		{
			// Can't access parent model because we don't have parent-child relationship here.
			// Finds the Root Model instead.
			_controlPanel = FindRootModel().FindModel(typeof(ExportControlPanelModel), false) as IExportControlPanelModel;
			// This check runs before the control panel subscription, so a missing control panel
			// leaves nothing attached.
			if (_controlPanel == null)
			{
				throw new System.InvalidOperationException("Can not get Control Panel");
			}

			// Subscribe property change event
			_controlPanel.PropertyChanged += OnControlPanelPropertyChanged;

			// Export model
			_exportModel = FindRootModel() as IExportModel;
			// The root model itself must be the export model; its ProgressModel supplies the
			// finish event.
			if (_exportModel == null)
				throw new System.InvalidOperationException("Can't get ExportModel");

			// Subscribe transformation finish event
			_exportModel.ProgressModel.TransformationFinished += OnProgressModelTransformationFinished;

			base.Initialize(info);
		}

		/// <summary>
		/// Shutdown
		/// </summary>
		/// <returns>whether shutdown is success</returns>
		public override bool Shutdown()
		{
			// Unscribe property change event
			_controlPanel.PropertyChanged -= OnControlPanelPropertyChanged;

			// Unscribe transformation finish event
			_exportModel.ProgressModel.TransformationFinished -= OnProgressModelTransformationFinished;

			// Free sound player handle
			_soundPlayerAsync.FreeHandle();

			// The handlers from Initialize and the sound player handle are released before the
			// base shutdown; this assumes Initialize completed, since both fields are
			// dereferenced.
			return base.Shutdown();
		}

		#endregion
	}
}
