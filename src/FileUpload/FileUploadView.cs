/*
 * Drives the upload dialog from the model's state. Once the control loads with an initialized
 * model, the view shows the provider's web page. Continue then moves the state to WebUIConfirmed,
 * prepares the upload and starts state polling. Model change notices are relayed to the bound
 * control. A success or error state queues EndUpload, which reports the result and closes the host
 * window. Closing that window or calling Cancel runs StopUpload, which marks the web page or the
 * running upload as cancelled.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;

namespace Braveren.NGStudio.EditorComponents.Export.FileUpload
{
    /// <summary>
    /// Upload dialog: shows the provider's web page, then runs the upload and shows its progress
    /// </summary>
    public class FileUploadView : View
    {
        public const string ViewId = "FileUploadView";

        private FileUploadProgressControl _userControl;
        private Window _modalWindowContainer;
        /// <summary>
        /// Set when StopUpload ends a running upload or when EndUpload first runs; after that,
        /// EndUpload returns at once, so the upload is not ended or reported again.
        /// </summary>
        private bool _isUploadEnded;

        /// <summary>
        /// Constructor
        /// </summary>
        public FileUploadView()
        {
            _userControl = new FileUploadProgressControl();
            ContinueCommand = new ModelCommand(ExecuteContinueCommand, null);
        }

        #region Properties

        public IFileUploadModel FileUploadModel
        {
            get { return Model as IFileUploadModel; }
        }

        /// <summary>
        /// UploadMessage and UploadProgress are read through this concrete cast, and the other
        /// values through the FileUploadModel interface; both are casts of the same Model.
        /// </summary>
        private FileUploadModel UploadModel
        {
            get { return Model as FileUploadModel; }
        }

        public override string ViewName
        {
            get { return ViewId; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public string UploadMessage
        {
            get { return UploadModel.UploadMessage; }
        }

        public double UploadProgress
        {
            get { return UploadModel.UploadProgress; }
        }

        public int FilesDone
        {
            get { return FileUploadModel.FilesDone; }
        }

        public int FilesTotal
        {
            get { return FileUploadModel.FilesTotal; }
        }

        public FileUploadModelState State
        {
            get { return FileUploadModel.State; }
        }

        public bool IsInWebUI
        {
            get { return State == FileUploadModelState.InWebUI; }
        }

        /// <summary>
        /// Why the upload cannot start or has failed
        /// </summary>
        public string StateMessage
        {
            get
            {
                // Only the UnInitliazed and UploadError states show the model's message; every
                // other state yields an empty string, so the bound text is blank.
                return State == FileUploadModelState.UnInitliazed || State == FileUploadModelState.UploadError ?
                    FileUploadModel.GetStateMessage() : String.Empty;
            }
        }

        /// <summary>
        /// Confirms the provider's web page and starts the upload
        /// </summary>
        public ICommand ContinueCommand { get; private set; }

        public Window ModalWindowContainer
        {
            get
            {
                return _modalWindowContainer;
            }

            set
            {
                // Moves the Closing handler from the old window to the new one. Closing the
                // current host in any way then stops the upload, and an earlier host no longer
                // does.
                if (_modalWindowContainer != value)
                {
                    if (_modalWindowContainer != null)
                    {
                        _modalWindowContainer.Closing -= new CancelEventHandler(ModalWindowContainer_Closing);
                    }

                    _modalWindowContainer = value;

                    if (_modalWindowContainer != null)
                    {
                        _modalWindowContainer.Closing += new CancelEventHandler(ModalWindowContainer_Closing);
                    }
                }
            }
        }

        #endregion

        #region IView Members

        public override void Initialize(MVCInfo info)
        {
            // The control binds to this view, so the view's properties and the notices relayed
            // from the model feed the UI.
            _userControl.DataContext = this;
            // The Loaded handler starts the whole flow, so Initialize must run before the control
            // is loaded.
            _userControl.Loaded += new RoutedEventHandler(OnUserControlLoaded);
            FileUploadModel.PropertyChanged += new PropertyChangedEventHandler(FileUploadModel_PropertyChanged);
            base.Initialize(info);
        }

        public override void Shutdown()
        {
            // Shutdown undoes each subscription that Initialize and the upload made, starting with
            // the polling.
            FileUploadModel.StopUploadStatePolling();
            FileUploadModel.PropertyChanged -= new PropertyChangedEventHandler(FileUploadModel_PropertyChanged);
            _userControl.Loaded -= new RoutedEventHandler(OnUserControlLoaded);
            base.Shutdown();
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }

        #endregion

        /// <summary>
        /// Stops the upload and closes the dialog
        /// </summary>
        public void Cancel()
        {
            // StopUpload runs before Close. Close then raises Closing, which calls StopUpload
            // again; if the model keeps the state it was given, the state is no longer InWebUI or
            // Uploading and the second call does nothing.
            StopUpload();
            if (ModalWindowContainer != null)
                ModalWindowContainer.Close();
        }

        #region Technology

        private void OnUserControlLoaded(object sender, RoutedEventArgs e)
        {
            // Unhooked at once, so the web page is shown only on the first load even if the
            // control loads again.
            _userControl.Loaded -= new RoutedEventHandler(OnUserControlLoaded);

            // Only closing is left when the model could not prepare the upload
            if (FileUploadModel.State == FileUploadModelState.Initialized)
            {
                // Background priority lets pending loading and rendering work finish before
                // ShowWebUI runs.
                _userControl.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(ShowWebUI));
            }
        }

        private void ShowWebUI()
        {
            // Set first because ExecuteContinueCommand does nothing in any state other than
            // InWebUI.
            FileUploadModel.State = FileUploadModelState.InWebUI;

            string url = FileUploadModel.UploadProviderUrl;
            if (String.IsNullOrEmpty(url))
            {
                // With no provider URL there is no page to confirm, so the upload proceeds at once
                // as if Continue had been pressed.
                ExecuteContinueCommand(null);
            }
            else
            {
                // The state stays InWebUI while the page is shown, until Continue or a close
                // changes it.
                _userControl.WebBrowser.Navigate(new Uri(url));
            }
        }

        private void ExecuteContinueCommand(object parameter)
        {
            // Repeated Continue presses have no effect: after the first press the state is
            // WebUIConfirmed and later calls return here.
            if (FileUploadModel.State != FileUploadModelState.InWebUI)
            {
                return;
            }

            FileUploadModel.State = FileUploadModelState.WebUIConfirmed;
            // If InitUpload returns false, no polling starts and nothing more happens here.
            if (FileUploadModel.InitUpload())
            {
                FileUploadModel.StartUploadStatePolling();
            }
        }

        private void StopUpload()
        {
            // In the web page state only the state changes. A running upload is also flagged as
            // ended, stops polling and ends in the model. Any other state is left as it is.
            if (FileUploadModel.State == FileUploadModelState.InWebUI)
            {
                FileUploadModel.State = FileUploadModelState.WebUICancelled;
            }
            else if (FileUploadModel.State == FileUploadModelState.Uploading)
            {
                _isUploadEnded = true;
                FileUploadModel.State = FileUploadModelState.UploadCancelled;
                FileUploadModel.StopUploadStatePolling();
                FileUploadModel.EndUpload();
            }
        }

        /// <summary>
        /// Finishes a succeeded or failed upload, reports the result and closes the dialog
        /// </summary>
        private void EndUpload()
        {
            if (_isUploadEnded)
            {
                return;
            }
            // Set before the work below, so a second queued EndUpload call returns at once.
            _isUploadEnded = true;

            FileUploadModel.StopUploadStatePolling();
            FileUploadModel.EndUpload();

            bool succeeded = FileUploadModel.State == FileUploadModelState.UploadSuccess;
            // On success the text is the localized finished message; on failure it is the model's
            // state message, replaced by the generic failure text when that message is null or
            // empty.
            string text = succeeded ?
                LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.FileUpload.FileUploadView.UploadFinished") :
                FileUploadModel.GetStateMessage();
            if (String.IsNullOrEmpty(text))
            {
                text = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.FileUpload.FileUploadView.UploadFailed");
            }

            IErrorHandler errorHandler = PublicInterface.Get<IErrorHandler>();
            // The result is shown only when an error handler service is registered and a host
            // window exists; the window is closed either way.
            if (errorHandler != null && ModalWindowContainer != null)
            {
                errorHandler.ReportModalError(ModalWindowContainer,
                                              "Export",
                                              text,
                                              LocalizationHelper.GetString(succeeded ?
                                                  "Braveren.NGStudio.EditorComponents.Export/Information" :
                                                  "Braveren.NGStudio.EditorComponents.Export/Error"));
            }

            if (ModalWindowContainer != null)
                ModalWindowContainer.Close();
        }

        void FileUploadModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "UploadMessage":
                    OnPropertyChanged(e.PropertyName);
                    break;

                case "UploadProgress":
                    OnPropertyChanged(e.PropertyName);
                    // File counts are refreshed with each progress notice rather than on their own
                    // notices.
                    OnPropertyChanged("FilesDone");
                    OnPropertyChanged("FilesTotal");
                    break;

                case "State":
                    OnPropertyChanged(e.PropertyName);
                    // IsInWebUI and StateMessage are derived from State, so they are raised with
                    // it.
                    OnPropertyChanged("IsInWebUI");
                    OnPropertyChanged("StateMessage");
                    if (State == FileUploadModelState.UploadSuccess || State == FileUploadModelState.UploadError)
                    {
                        // EndUpload is queued on the control's dispatcher instead of called
                        // directly, so it runs on the UI thread after this notice has returned.
                        _userControl.Dispatcher.BeginInvoke(new Action(EndUpload));
                    }
                    break;

                default:
                    break;
            }
        }

        void ModalWindowContainer_Closing(object sender, CancelEventArgs e)
        {
            // Every close of the host passes through here, whether it comes from the user, Cancel
            // or EndUpload.
            StopUpload();
        }

        #endregion
    }
}
