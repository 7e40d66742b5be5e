/*
 * Uploads asset files to a cloud provider through a connector service. Setting Assets builds one
 * detail entry per asset. Initialize turns the pending entries into a transfer job for the named
 * provider, and InitUpload processes the web session, checks quota and queues the job. A timer
 * then polls the job and pushes messages, progress and final state to the creating thread's
 * dispatcher. The calls must come in this order, because each step reads fields the previous one
 * filled, and one lock serializes job access among polling, Shutdown and EndUpload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using Braveren.ULServices;
using Braveren.PinnacleServices.AssetDb;
using Braveren.LocalizationTools;

namespace Braveren.NGStudio.EditorComponents.Export.FileUpload
{
	#region Enums
	/// <summary>
	/// In the shown code, Initialize moves the model from UnInitliazed to Initialized, InitUpload
	/// moves it to Uploading or UploadError, and polling moves it from Uploading to UploadError or
	/// UploadSuccess.
	/// </summary>
	public enum FileUploadModelState
	{
		UnInitliazed,
		Initialized,
		InWebUI,
		WebUICancelled,
		WebUIConfirmed,
		Uploading,
		UploadError,
		UploadSuccess,
		UploadCancelled
	}
	/// <summary>
	/// Only pending entries are added to the transfer job; an entry becomes skipped when the asset
	/// is not a file or the job returns no item for it.
	/// </summary>
	enum AssetUploadState
	{
		pending,
		skipped,
		uploaded,
		failed,
		dulplicate
	}
	#endregion

	#region FileUploadModel
	internal class FileUploadModel : AppFramework.WPF.Model, IFileUploadModel
	{
		public string Description
		{
			get
			{
				return "Transfer Files to Cloud model";
			}
		}

		#region Data Members
		private IList<IDbObject> assets = new List<IDbObject>();
		/// <summary>
		/// One entry per asset with a non-null record, rebuilt on every Assets assignment;
		/// Initialize reads this list, not the raw assets.
		/// </summary>
		private List<AssetUploadDetail> assetdetails = new List<AssetUploadDetail>();
		private string uploadProviderName = "";
		private FileUploadModelState state = FileUploadModelState.UnInitliazed;
		/// <summary>
		/// Returned by GetStateMessage; each failing step overwrites it before returning, so it
		/// describes the last failure.
		/// </summary>
		private string stateMessage = LocalizationHelper.GetString("Not initialized");

		private double uploadProgress;
		private int filesTotal;
		private int filesDone;

		/// <summary>
		/// Fetched once when the model is constructed; when it is null, Initialize returns early
		/// and InitUpload fails.
		/// </summary>
		IULSCloudConnector connector = AppFramework.PublicInterface.Get<IULSCloudConnector>();
		private IULSProvider provider = null;
		private IULSFileTransferJob job = null;
		private IULSFileTransferJobQueue transferQueue;
		/// <summary>
		/// Callbacks of System.Threading.Timer run on thread-pool threads, which is why
		/// UpdateUploadState locks and uses the dispatcher.
		/// </summary>
		private Timer updateStateTimer;
		private Dispatcher myDispatcher;
		/// <summary>
		/// Guards job across the polling callback, Shutdown and EndUpload.
		/// </summary>
		private object thislock = new object();
		#endregion

		#region Constructors, Destructor,...
		public FileUploadModel()
			: base()
		{
			// Captures the constructing thread's dispatcher, so the property changes made during
			// polling are raised on the thread that created the model.
			myDispatcher = Dispatcher.CurrentDispatcher;
		}
		#endregion

		#region Public Functions
		public virtual IList<IDbObject> Assets
		{
			get
			{
				return assets;
			}

			set
			{
				// Assigning the same list reference again does nothing, so details are rebuilt
				// only when a different list is assigned.
				if (assets != value)
				{
					assets = value;
					assetdetails.Clear();
					foreach(IDbObject asset in assets)
					{
						AssetUploadDetail detail = new AssetUploadDetail();
						DbRecord record = asset.Record;
						// Assets without a record get no detail entry, so the detail count can be
						// smaller than the asset count.
						if(record != null)
						{
							detail.DisplayName = record.DisplayName;

							// A sub-record is replaced by its super-record, so the file check and
							// path come from the containing record while the display name stays
							// the sub-record's.
							if(record is DbSubRecord)
								record = (record as DbSubRecord).SuperRecord;

							DbFileRecord file = record as DbFileRecord;

							if(file == null)
							{
								detail.State = AssetUploadState.skipped;
								detail.FailureMessage = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.FileUpload.Model.NotAFile");
							}
							else
							{
								// Normalizing makes C:\a\..\b.mp4 and C:\b.mp4 compare equal in
								// the ordinal duplicate check against earlier entries.
								string filename = Path.GetFullPath(file.FullPath);
								// check duplicate
								detail.State = assetdetails.Exists(a => filename == a.FileName ) ? AssetUploadState.dulplicate : AssetUploadState.pending;
								detail.FileName = filename;
								detail.FileDescription = file.Comment;
								detail.FileTags = file.TagList;
							}

							assetdetails.Add(detail);
						}
					}
				}
			}
		}

		public virtual string UploadProviderName
		{
			get
			{
				return uploadProviderName;
			}

			set
			{
				if (uploadProviderName != value)
				{
					uploadProviderName = value;
				}
			}
		}

		public virtual FileUploadModelState State
		{
			get
			{
				return state;
			}
			set
			{
				if (state != value)
				{
					state = value;
					OnPropertyChanged("State");
				}
			}
		}

		public virtual string GetStateMessage()
		{
			return stateMessage;
		}

		public override void Initialize(AppFramework.WPF.MVCInfo info)
		{
			base.Initialize(info);

			if (connector == null)
				return;

			// Each early return leaves State unchanged and sets a message; a null connector
			// returns without changing the message.
			if (assetdetails == null || assetdetails.Count == 0)
			{
				stateMessage = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.FileUpload.Model.NoFiles");
				return;
			}

			// Every detail counts against the limit, including skipped and dulplicate ones; with a
			// limit of 50, 51 details fail even if one is a duplicate.
			if (assetdetails.Count > connector.MaxTransferItemCount)
			{
				string message = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.FileUpload.Model.TooManyFiles");
				stateMessage = string.Format(message, connector.MaxTransferItemCount);
				return;
			}

			if (!connector.InternetOnline)
			{
				stateMessage = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.FileUpload.Model.NoInternet");
				return;
			}

			// Create File Transfer Job                    
			IULSProviderList list = connector.CreateProviderList(ProviderListTypes.ApplicationProviders);

			// An unknown provider name yields no provider, so no job is created here and the
			// no-provider message is set below.
			provider = list.GetProvider(uploadProviderName);
			if (provider != null)
			{
				job = connector.CreateFileTransferJob(provider, FileTransferDirection.Putting);
			}

			if (job == null)
			{
				SetInitFailedStateMessage();
				return;
			}

			// Add Items to Job
			IULSFileTransferItemList transferItems = job.FileTransferItemList;
			// Only pending entries become transfer items; the returned index is used at once to
			// fetch the item and set its metadata.
			foreach (AssetUploadDetail assetdetail in assetdetails)
			{
				if(assetdetail.State == AssetUploadState.pending)
				{
					int jobindex = transferItems.AddFileTransferItem(assetdetail.FileName);
					IULSFileTransferItem item = transferItems.GetFileTransferItem((uint)jobindex);
					if (item == null)
					{
						assetdetail.State = AssetUploadState.skipped;
						continue;
					}

					if(assetdetail.FileDescription != null)
						item.SetMetadataParameter("Description", assetdetail.FileDescription);
					if (assetdetail.FileTags != null)
					{
						// The first tag sets the Tags parameter and each later tag is appended
						// with a comma separator, so the value is rebuilt from scratch for each
						// item.
						for (int i=0; i<assetdetail.FileTags.Count; i++)
						{
							if (i == 0)
								item.SetMetadataParameter("Tags", assetdetail.FileTags[i]);
							else
								item.AppendMetadataParameter("Tags", assetdetail.FileTags[i], ",");
						}
					}
				}
			}

			// Assigned to the field rather than the State property, so no State change
			// notification is raised here.
			state = FileUploadModelState.Initialized;
			stateMessage = "initialized";
			return;
		}

		private void SetInitFailedStateMessage()
		{
			string message = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.FileUpload.Model.NoProvider");
			stateMessage = string.Format(message, uploadProviderName);
		}

		/// <summary>
		/// Clears job under the lock, so a polling tick waiting on the lock finds job null and
		/// returns without touching it.
		/// </summary>
		public override bool Shutdown()
		{
			lock (thislock)
			{
				job = null;
				provider = null;
				return base.Shutdown();
			}
		}

		/// <summary>
		/// Empty until Initialize has created a job, and again after Shutdown clears it.
		/// </summary>
		public string UploadProviderUrl
		{
			get
			{
				if (job == null)
					return String.Empty;

				return job.WebAppUrl;
			}
		}

		/// <summary>
		/// Needs the job from Initialize; every failure sets State to UploadError, which also keeps
		/// the polling callback idle.
		/// </summary>
		public bool InitUpload()
		{
			if (connector == null || job == null)
			{
				SetInitFailedStateMessage();
				State = FileUploadModelState.UploadError;
				return false;
			}

			transferQueue = connector.FileTransferJobQueue;
			if (transferQueue == null)
			{
				SetInitFailedStateMessage();
				State = FileUploadModelState.UploadError;
				return false;
			}

			// Pripare Web session
			if (!job.ProcessWebSessionResult())
			{
				SetInitFailedStateMessage();
				State = FileUploadModelState.UploadError;
				return false;
			}

			// Counts the items held by the job; FilesDone is later compared against this total.
			filesTotal = (int) job.FileTransferItemList.Count;
			filesDone = 0;

			// check uploadable space
			IULSParameterSet jobParams = job.TransferParameters;
			if (jobParams != null)
			{
				string spaceAvailableStr = jobParams.GetParameter("SpaceAvailable");
				UInt64 spaceAvailable = 0;
				if (spaceAvailableStr != null && UInt64.TryParse(spaceAvailableStr, out spaceAvailable) == true)
				{
					// The SpaceAvailable text is multiplied by 1024 before the comparison, so
					// "2048" allows a TotalFileSize up to 2,097,152; a missing or non-numeric
					// value skips the check.
					spaceAvailable *= 1024;
					if ( job.FileTransferItemList.TotalFileSize > spaceAvailable )
					{
						string message = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.FileUpload.Model.NotEnoughSpace");
						string spacesize = JohanssonTools.DescriptionHelper.GetSizeDescription(spaceAvailable, true);
						stateMessage = string.Format(message, spacesize, uploadProviderName);
						State = FileUploadModelState.UploadError;
						return false;
					}
				}
			}

			// Add Job to transfer queue
			if (!transferQueue.AddJob(job))
			{
				SetInitFailedStateMessage();
				State = FileUploadModelState.UploadError;
				return false;
			}

			stateMessage = "";
			// Setting the property raises the change notification and opens the Uploading gate
			// checked at the top of UpdateUploadState.
			State = FileUploadModelState.Uploading;
			return true;
		}

		/// <summary>
		/// Refreshes the job status once more and deactivates the job under the lock; it returns
		/// false without doing anything when connector, job or queue is missing, as after Shutdown.
		/// </summary>
		public bool EndUpload()
		{
			if(connector == null || job == null || transferQueue == null)
				return false;

			bool res = false;

			lock (thislock)
			{
                job.UpdateTransferStatus();
                if (job.FileTransferItemList != null)
                {
                    for (uint i = 0; i < job.FileTransferItemList.Count; i++)
                    {
                        IULSFileTransferItem transferItem = job.FileTransferItemList.GetFileTransferItem(i);
                        // no file should be deleted
                    }
                }
                // Deactivate job
				res = job.Deactivate();
			}

			return res;
		}
		#endregion

		#region Upload Polling
		public void StartUploadStatePolling()
		{
			// The first tick comes after 100 ms and then one every 2000 ms until
			// StopUploadStatePolling disposes the timer.
			updateStateTimer = new Timer(UpdateUploadState, null, 100, 2000);
		}

		public void StopUploadStatePolling()
		{
			// A second call returns here, because the first one cleared the field.
			if (updateStateTimer == null)
				return;

			updateStateTimer.Dispose();
			updateStateTimer = null;
		}

		/// <summary>
		/// Does nothing unless State is Uploading. It reads job data under the lock, then applies
		/// UI-facing updates through Dispatcher.Invoke, which blocks this thread until they have
		/// run.
		/// </summary>
		void UpdateUploadState(object t)
		{
			if(state != FileUploadModelState.Uploading)
				return;

			string currentFileName = "";
			int progress = 0;
			FileTransferStatus jobstatus = FileTransferStatus.Unknown;
			lock (thislock)
			{
				if (job == null)
					return;
				job.UpdateTransferStatus();

				currentFileName = job.FileTransferItemList.GetFileTransferItem(
								job.CurrentTransferFileIndex).FileName;

				if (job.TotalTransferSize != 0)
				{
					// The percentage is truncated toward zero: 3 of 8 bytes gives 37, and a zero
					// total leaves progress at 0.
					progress = (int)(((double)job.CurrentTransferSize / (double)job.TotalTransferSize) * 100);
				}

				jobstatus = job.Status;

				// Updated without a change notification, so readers of FilesDone must poll it.
				filesDone = (int)job.CurrentTransferCount;
			}

			switch (jobstatus)
			{
			// Error and Finished move State out of Uploading, so later ticks return at once while
			// the timer keeps firing until polling is stopped.
			case FileTransferStatus.Error:
				myDispatcher.Invoke((Action) (() => 
					{
						UploadMessage = "";
						State = FileUploadModelState.UploadError;
					}));
				break;
			case FileTransferStatus.Finished:
				myDispatcher.Invoke((Action) (() =>
					{
						UploadMessage = "";
						State = FileUploadModelState.UploadSuccess;
					}));
				break;
			// A pending job only changes the message; UploadProgress keeps its last value.
			case FileTransferStatus.TransferPending:
				myDispatcher.Invoke((Action) (() =>
				{
					UploadMessage = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.FileUpload.Model.JobPending");
				}));
				break;
			default:
				myDispatcher.Invoke((Action) (() =>
					{
						string message = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.FileUpload.Model.Uploading");
						UploadMessage = string.Format(message, currentFileName);
						UploadProgress = progress;
					}));
				break;
			}
		}
		#endregion

		#region Public properties
		/// <summary>
		/// The getter loads the localized header on first use and puts it before the last message;
		/// a null or empty message yields the header alone.
		/// </summary>
		public string UploadMessage
		{
			get
			{
				if (String.IsNullOrEmpty(_stateHeader))
					_stateHeader = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.FileUpload.FileUploadProgressControl.StateHeader");
				
				return String.Format("{0}{1}", _stateHeader, _uploadMessage);
			}
			set
			{
				_uploadMessage = value;
				OnPropertyChanged("UploadMessage");
			}
		}
		string _uploadMessage;
		string _stateHeader;

		/// <summary>
		/// Holds the 0 to 100 value set during polling; the setter notifies even when the value is
		/// unchanged.
		/// </summary>
		public double UploadProgress
		{
			get
			{
				return uploadProgress;
			}
			set
			{
				uploadProgress = value;
				OnPropertyChanged("UploadProgress");
			}
		}

		public int FilesTotal
		{
			get
			{
				return filesTotal;
			}
		}

		public int FilesDone
		{
			get
			{
				return filesDone;
			}
		}
		#endregion
	}
	#endregion
}
