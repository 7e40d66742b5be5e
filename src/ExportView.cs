/*
 * Runs the export window. It hosts nested views for format, preview, progress and destination,
 * turns button clicks into start, stop or cancel requests on the shared export state manager, and
 * keeps buttons, captions and sibling views in step with that manager's State and the selected
 * target type. Disc burning and image creation first set a burn flag parameter and then follow the
 * same export path, which checks free space, clip duration and DVD capacity before starting. For
 * web targets, a login query from the progress model blocks its own thread on an AutoResetEvent
 * while the UI signs in to a cloud service and shows a details form. Start Publishing or a cancel
 * releases that thread through StopWebApp, and a second query starts the upload, whose callbacks
 * report progress. Initialize must run before any command, because it resolves the error handler,
 * state manager, type selector and drive model that every handler relies on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.EditorComponents.Export.ExportDVD;
using Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat;
using Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.PinnacleServices;
using GLSS;
using Braveren.NGStudio.ElromexTools;

namespace Braveren.NGStudio.EditorComponents.Export
{
    /// <summary>
    /// Also implements IViewEnableState, so the state-change handler can enable or disable this
    /// view together with its sibling views.
    /// </summary>
    public class ExportView : View, IViewEnableState
    {
        #region Private Members

        /// <summary>
        /// Preset id passed to SetPreset when the user picks automatic adjustment in the
        /// not-enough-space dialog.
        /// </summary>
        private const int AUTO_VIDEO_PRESET_ID = 501;
        /// <summary>
        /// Compared against the preview transport duration after a cast to MTime, so any clip
        /// shorter than one second fails validation.
        /// </summary>
        private const int MinimalExportDuration = 1; // In seconds
        /// <summary>
        /// Parameter id that receives the default title when the target is the web.
        /// </summary>
        private const int TitleNameID = 500;

        private ExportControl _userControl;
        private IExportStateManager _exportStateManager;
        private Export.ExportTypeSelector.IExportTypeSelectorModel _exportTypeSelectorModel;
        private Settings.TargetDrive.ITargetDriveModel _exportTargetDriveModel;
        private Braveren.AppFramework.IErrorHandler _errorHandler;
        /// <summary>
        /// Chosen by the command that started the export. UpdateTaskButtonsState uses it to decide
        /// which button stays enabled as the cancel button, and resets it to Unknown once the state
        /// is Stopped.
        /// </summary>
        private ExportProcessType _exportProcessType;
        /// <summary>
        /// Found in Initialize after the nested views are added. A null value makes
        /// IsImageTransformer return false.
        /// </summary>
        private ExportFormatView _exportFormatView;
        private string _exportHeaderCaption;
        private string _detailsHeaderCaption;
        /// <summary>
        /// True only while a non-web export is running, or after Start Publishing has been pressed
        /// for an upload. When it is true, stop requests first ask the user for confirmation.
        /// </summary>
        private bool _isExporting = false;
        /// <summary>
        /// Backing field for IsViewEnabled. It starts true and is set from the export state so the
        /// view is disabled while an export is not Stopped.
        /// </summary>
        private bool _isViewEnabled = true;

        #region Views Members

        private IView _videoPlayerPreviewView;
        private IView _exportingPreviewView;
        private IView _exportProgressView;

        #endregion

        #region Commands

        private ICommand _exportTaskCommand;
        private ICommand _createImageCommand;
        private ICommand _burnDiscCommand;
        private ICommand _burnImageCommand;
        private ICommand _burnDiscDataCommand;
        private ICommand _startPublishingCommand;

        #endregion

        #region WebAPP Control Members
        /// <summary>
        /// Handshake between the UI thread and the thread blocked in ProgressModelQueryLogin. It is
        /// Reset before sign-in, and StopWebApp sets it to release the waiting thread.
        /// </summary>
        private AutoResetEvent _webAppInteractionFinished;
        /// <summary>
        /// Read by the waiting upload thread and returned to the progress model as UserCancelled.
        /// StopWebApp sets it to true on cancel and false on Start Publishing.
        /// </summary>
        bool _userCanceled;
        bool _showWebBrowser;
        bool _showLoadingPage;
        bool _showDetailsPage;
        /// <summary>
        /// Mirrors the Start Publishing button's enabled state. It is set only through
        /// SetStartPublishingButtonEnabled, which also refreshes the buttons.
        /// </summary>
        bool _isStartPublishingEnabled;
        string _providerWebName;
        string _providerWebPicture;

        /// <summary>
        /// Cloud service session. It is created for each sign-in in ProgressModelQueryLogin, used
        /// by StartUpload and the callback, and closed and set to null by shutdownCloudService or
        /// after a failed sign-in.
        /// </summary>
        private SocialServiceWrapper service;
        /// <summary>
        /// Login progress sink taken from the second login query. uploadCallBack and
        /// shutdownCloudService report upload state to it.
        /// </summary>
        private IUploadLogin progressInfo;
        #endregion

        #region Editable Members
        private string _textBoxTitleAssignment;
        private string _textBoxDescriptionAssignment = "Created with Cyrofen Pinnacle Studio";
        /// <summary>
        /// Privacy choice, sent to uploadVideo as its decimal string, so 0 becomes "0".
        /// </summary>
        private int _textBoxPrivacyAssignment = 0;
        /// <summary>
        /// Index into the four upload resolutions in ProgressModelQueryLogin. It must be 0 to 3, or
        /// the array lookup throws.
        /// </summary>
        private int _textBoxFormatAssignment = 0;
        /// <summary>
        /// Index into the two 3D format codes in ProgressModelQueryLogin. It must be 0 or 1.
        /// </summary>
        private int _textBox3DFormatAssignment = 0;
        private string _textBoxFileNameAssignment;
        private string _textBoxTagAssignment = "Cyrofen Pinnacle Studio";
        private string _textBoxFileLocationAssignment = "Box";
        /// <summary>
        /// Folder id passed as the last argument to uploadVideo. It stays "0" unless saveParentID
        /// replaces it.
        /// </summary>
        private string parentID = "0";
        #endregion

        #endregion
        //----------------------------------------------------------------------
        public ExportView()
        {
            // The commands are built here, before Initialize runs, so the control's bindings can
            // reach them as soon as DataContext is set. A null second argument means the framework
            // command has no can-execute callback.
            _userControl = new ExportControl();
            _exportTaskCommand = new ModelCommand(ExecuteExportCommand, null);
            _createImageCommand = new ModelCommand(ExecuteCreateImageCommand, null);
            _burnDiscCommand = new ModelCommand(ExecuteBurnDiscCommand, null);
            _burnImageCommand = new ModelCommand(ExecuteBurnImageCommand, null);
            _burnDiscDataCommand = new ModelCommand(ExecuteBurnDiscDataCommand, null);
            _startPublishingCommand = new ModelCommand(ExecuteStartPublishingCommand, null);
        }
        //----------------------------------------------------------------------
        public IExportModel ExportModel { get { return Model as IExportModel; } }
        public override string ViewName { get { return "ExportView"; } }
        public override FrameworkElement UIElement { get { return _userControl; } }
        public string HeaderToolTip { get { return string.Empty; } }
        public string ExportHeaderCaption { get { return _exportHeaderCaption; } }
        public string DetailsHeaderCaption { get { return _detailsHeaderCaption; } }
        public IView ExportingPreviewView { get { return _exportingPreviewView; } }
        public IView VideoPlayerPreviewView { get { return _videoPlayerPreviewView; } }
        public bool IsExporting { get { return _isExporting; } }
        public IView ExportProgressView { get { return _exportProgressView; } }

        #region WebAPP Control Properties
        public bool ShowWebBrowser { get { return _showWebBrowser; } }
        public bool ShowDetailsPage { get { return _showDetailsPage; } }
        public bool ShowLoadingPage { get { return _showLoadingPage; } }

        #endregion

        #region Commands
        public ICommand BurnDiscCommand { get { return _burnDiscCommand; } }
        public ICommand CreateImageCommand { get { return _createImageCommand; } }
        public ICommand ExportTaskCommand { get { return _exportTaskCommand; } }
        public ICommand BurnImageCommand { get { return _burnImageCommand; } }
        public ICommand BurnDiscDataCommand { get { return _burnDiscDataCommand; } }
        public ICommand StartPublishingCommand { get { return _startPublishingCommand; } }
        #endregion

        #region Details Properties 

        /// <summary>
        /// These form-field properties raise PropertyChanged only when the value actually changes,
        /// so setting an equal value does not refresh the bindings.
        /// </summary>
        public string ProviderWebName
        {
            get
            {
                return _providerWebName;
            }
            set
            {
                if (_providerWebName != value)
                {
                    _providerWebName = value;
                    OnPropertyChanged("ProviderWebName");
                }
            }
        }
        public string ProviderWebPicture
        {
            get
            {
                return _providerWebPicture;
            }
            set
            {
                if (_providerWebPicture != value)
                {
                    _providerWebPicture = value;
                    OnPropertyChanged("ProviderWebPicture");
                }
            }
        }
        public string TextBoxTitleAssignment
        {
            get
            {
                return _textBoxTitleAssignment;
            }
            set
            {
                if (_textBoxTitleAssignment != value)
                {
                    _textBoxTitleAssignment = value;
                    OnPropertyChanged("TextBoxTitleAssignment");
                }
            }
        }

        public string TextBoxDescriptionAssignment
        {
            get
            {
                return _textBoxDescriptionAssignment;
            }
            set
            {
                if (_textBoxDescriptionAssignment != value)
                {
                    _textBoxDescriptionAssignment = value;
                    OnPropertyChanged("TextBoxDescriptionAssignment");
                }
            }
        }

        public int TextBoxPrivacyAssignment
        {
            get
            {
                return _textBoxPrivacyAssignment;
            }
            set
            {
                if (_textBoxPrivacyAssignment != value)
                {
                    _textBoxPrivacyAssignment = value;
                    OnPropertyChanged("TextBoxPrivacyAssignment");
                }
            }
        }

        public int TextBoxFormatAssignment
        {
            get
            {
                return _textBoxFormatAssignment;
            }
            set
            {
                if (_textBoxFormatAssignment != value)
                {
                    _textBoxFormatAssignment = value;
                    OnPropertyChanged("TextBoxFormatAssignment");
                }
            }
        }

        public int TextBox3DFormatAssignment
        {
            get
            {
                return _textBox3DFormatAssignment;
            }
            set
            {
                if (_textBox3DFormatAssignment != value)
                {
                    _textBox3DFormatAssignment = value;
                    OnPropertyChanged("TextBox3DFormatAssignment");
                }
            }
        }

        public string TextBoxFileNameAssignment
        {
            get
            {
                return _textBoxFileNameAssignment;
            }
            set
            {
                if (_textBoxFileNameAssignment != value)
                {
                    _textBoxFileNameAssignment = value;
                    OnPropertyChanged("TextBoxFileNameAssignment");
                }
            }
        }

        public string TextBoxTagAssignment
        {
            get
            {
                return _textBoxTagAssignment;
            }
            set
            {
                if (_textBoxTagAssignment != value)
                {
                    _textBoxTagAssignment = value;
                    OnPropertyChanged("TextBoxTagAssignment");
                }
            }
        }

        public string TextBoxFileLocationAssignment
        {
            get
            {
                return _textBoxFileLocationAssignment;
            }
            set
            {
                if (_textBoxFileLocationAssignment != value)
                {
                    _textBoxFileLocationAssignment = value;
                    OnPropertyChanged("TextBoxFileLocationAssignment");
                }
            }
        }
        #endregion

        #region Command Private Methods
        /// <summary>
        /// Refuses to start when there is no writer or the writer list is empty, and shows a modal
        /// warning instead.
        /// </summary>
        private void ExecuteBurnDiscCommand(object parameter)
        {
            if ((ExportModel.ExportDVDModel.ExportDeviceWriters == null) || (ExportModel.ExportDVDModel.ExportDeviceWriters.Count == 0))
            {
                _errorHandler.ReportModalError(Window.GetWindow(_userControl), "Export", LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/NoDeviceConnected"), LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Warning"));
                return;
            }

            // The burn flag is written only while Stopped. When an export is already running, this
            // same click goes through ExecuteExportCommand as a cancel request, and the flag is
            // left alone.
            if (_exportStateManager.State == ExportState.Stopped)
            {
                var exportActions = new OperatorInterpolationAction[] 
                {ExportUtils.GetInterpolationAction(ExportParameterIds.BurnFlag, 1)};
                bool modifiedByValidation = false;
                ExportModel.ExecuteInterpolationCommand(exportActions, false, ref modifiedByValidation);
            }
            // Passing the enum value makes ExecuteExportCommand record BurnDisc, so
            // UpdateTaskButtonsState keeps the Burn Disc button enabled and labels it as a cancel
            // button during the run.
            ExecuteExportCommand(ExportProcessType.BurnDisc);
        }

        /// <summary>
        /// Same path as burning, but with the burn flag set to 0, so the export produces only an
        /// image.
        /// </summary>
        private void ExecuteCreateImageCommand(object parameter)
        {
            if (_exportStateManager.State == ExportState.Stopped)
            {
                var exportActions = new OperatorInterpolationAction[] 
                {ExportUtils.GetInterpolationAction(ExportParameterIds.BurnFlag, 0)};
                bool modifiedByValidation = false;
                ExportModel.ExecuteInterpolationCommand(exportActions, false, ref modifiedByValidation);
            }
            ExecuteExportCommand(ExportProcessType.CreateImage);
        }

        /// <summary>
        /// Serves start, stop and cancel. The action depends on the state manager's current State.
        /// The parameter is an ExportProcessType when called from the burn or image commands, and a
        /// command parameter of any other type counts as a plain file export.
        /// </summary>
        private void ExecuteExportCommand(object parameter)
        {
            // Mark in and mark out are fixed on the preview before any check, so the duration
            // validation below sees the final range.
            ExportModel.VideoPreviewModel.ForceSetMarkInOut();

            // Waits at most five seconds for a pending document update and then continues whatever
            // that update's status is.
            if ((ExportModel.DocumentUpdateOperation != null) && (ExportModel.DocumentUpdateOperation.Status != DispatcherOperationStatus.Completed))
                ExportModel.DocumentUpdateOperation.Wait(TimeSpan.FromSeconds(5));

            // When validation fails, nothing happens in any state, including Running, so a failing
            // check also blocks the stop and cancel branches.
            if (StartValidation())
            {
                if (_exportStateManager.State == ExportState.Stopped)
                {
                    // The player is unloaded for the run. OnExportStateManagerPropertyChanged
                    // reloads it when the state returns to Stopped.
                    if (ExportModel.VideoPreviewModel != null)
                    {
                        ExportModel.VideoPreviewModel.UnloadPlayer();
                    }

                    // creating default title
                    if (ExportModel.ExportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid)
                    {
                        // The title defaults to the project name, or to the source name without
                        // its extension when one is present; for example "Holiday.mp4" gives
                        // "Holiday".
                        string defTitle = ExportModel.DefaultProjectName;
                        if (!String.IsNullOrEmpty(ExportModel.SourceName))
                        {
                            defTitle = RemoveExtension(ExportModel.SourceName);
                        }
                        var exportActions = new OperatorInterpolationAction[] { ExportUtils.GetInterpolationAction(TitleNameID, defTitle) };
                        bool modifiedByValidation = false;
                        ExportModel.ExecuteInterpolationCommand(exportActions, false, ref modifiedByValidation);                 
                    }
                    else
                    {
                        // The process type is recorded only for non-web targets. For a web export
                        // it keeps its value, which is Unknown after the previous stop, so the
                        // default branch labels the task button.
                        _exportProcessType = parameter is ExportProcessType ? (ExportProcessType)parameter : ExportProcessType.FileExport;
                    }

                    // For DVD targets, the disc name is written under parameter id 301 on the
                    // preset format model before the start.
                    if (ExportModel.ExportTypeSelectorModel.TargetType == ExporterDefines.DvdTargetGuid)
                    {
                        var exportActions = new OperatorInterpolationAction[] { ExportUtils.GetInterpolationAction(301, ExportModel.ExportDVDModel.DiscName) };
                        ExportModel.ExportDVDModel.PresetFormatModel.Interpolation(exportActions, false);
                    }
                    _exportStateManager.Start();

                }
                else if (_exportStateManager.State == ExportState.Running)
                {
                    // The confirmation text depends on the target: upload wording for web, export
                    // wording for everything else.
                    var message = _exportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid ? LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Upload/CancelUploadMessage") : LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/CancelExportMessage");
                    // The response defaults to No, so when nothing is exporting yet, such as an
                    // upload still waiting on the details form, the stop goes ahead without a
                    // prompt.
                    var response = ErrorModalResponse.No;
                    if (_isExporting)
                    {
                        response = _errorHandler.ReportModalError(Window.GetWindow(_userControl), "Export", message, LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Warning"), ErrorModalOptions.OkCancel, ErrorModalResponse.Cancel);
                    }

                    // The order matters. The cloud session is closed and its progress marked
                    // cancelled, the state manager is stopped, and then StopWebApp(true) releases
                    // any thread waiting in ProgressModelQueryLogin with UserCancelled set.
                    if (response != ErrorModalResponse.Cancel)
                    {
                        shutdownCloudService();
                        _exportStateManager.Stop();
                        SetStartPublishingButtonEnabled(false);
                        StopWebApp(true);
                    }
                }
                else if (_exportStateManager.State == ExportState.Cancelling)
                {
                    // A click while the state is Cancelling is forwarded to the state manager's
                    // Cancel.
                    _exportStateManager.Cancel();
                }
            }
        }
        #region WebAPP Control Private Methods
        private void ExecuteBurnImageCommand(object parameter)
        {
            // Both bottom buttons call the same model method. Only their visibility rules in
            // UpdateBottomButtons differ.
            ExportModel.BurnImage();
        }

        private void ExecuteBurnDiscDataCommand(object parameter)
        {
            ExportModel.BurnImage();
        }

        /// <summary>
        /// Confirms the details form. StopWebApp(false) marks the upload as exporting and not
        /// cancelled, then signals the waiting thread to read the form values.
        /// </summary>
        private void ExecuteStartPublishingCommand(object parameter)
        {
            SetStartPublishingButtonEnabled(false);
            StopWebApp(false);
        }
        /// <summary>
        /// Cuts at the last dot, so "a.b.mp4" becomes "a.b", "clip" is returned unchanged and
        /// ".mp4" becomes an empty string. Null and empty input are returned as given.
        /// </summary>
        private static string RemoveExtension(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            var lastDotIdx = name.LastIndexOf('.');
            var result = name;
            if (lastDotIdx >= 0)
            {
                result = name.Remove(lastDotIdx);
            }
            return result;
        }

        #endregion

        #endregion
        //----------------------------------------------------------------------

        #region Private Methods

        private bool IsImageTransformer()
        {
            // The image transformer is recognised only by the exact name "Image". For it, the
            // minimum duration check is skipped.
            return _exportFormatView != null && _exportFormatView.SelectedTransformer != null && _exportFormatView.SelectedTransformer.Name == "Image";
        }

        /// <summary>
        /// Runs every check and shows a modal message for each one that fails, so the user can see
        /// several messages. It returns false when any check fails.
        /// </summary>
        private bool StartValidation()
        {

            bool result = true;
            // Uses the target drive model's low space flag. Having too little space is reported as
            // information and blocks the start.
            if (_exportTargetDriveModel.LowDiscSpace)
            {
                _errorHandler.ReportModalError(Window.GetWindow(_userControl), "Export", LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/NotEnoughSpaceMessage"), LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Information"));
                result = false;
            }

            if (ExportModel.VideoPreviewModel != null&& !IsImageTransformer())
            {
                if (ExportModel.VideoPreviewModel.PreviewMediaPlayerModel.M_Transport.Duration <  (MTime)MinimalExportDuration)
                {
                    // The message is built by joining the localized prefix, the number 1 and the
                    // localized seconds suffix.
                    _errorHandler.ReportModalError(Window.GetWindow(_userControl), "Export", LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/MinimalDurationMessage") + MinimalExportDuration.ToString() + LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Sec"), LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Information"));
                    result = false;
                }
            }

            // Capacity is checked only for DVD targets. Every dialog outcome, including applying
            // the automatic preset, still returns false, so the user must start the export again
            // after acting.
            if (_exportTypeSelectorModel.TargetType == ExporterDefines.DvdTargetGuid)
            {
                if (!ExportModel.ExportDVDModel.IsEnoughSpace)
                {
                    var dlg = new Braveren.NGStudio.EditorComponents.Export.Controls.NoEnoughSpaceMessage();
                    dlg.Owner = Window.GetWindow(UIElement);
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dlg.ShowInTaskbar = false;
                    var dlgResult = dlg.ShowDialog();
                    // Null or false from ShowDialog means the dialog was dismissed. In that case
                    // nothing is applied, but the export is still blocked.
                    if (dlgResult.HasValue && dlgResult.Value)
                    {
                        if (dlg.TrimVideo)
                        {
                            string text = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.NoEnoughSpace.TrimVideo/Movie");
                            // Picks the hint text. A DVD project takes priority, and otherwise a
                            // project still called by the default name is treated as a library
                            // clip.
                            if (ExportModel.IsDVDProject)
                            {
                                text = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.NoEnoughSpace.TrimVideo/Disc");
                            }
                            else if (ExportModel.ProjectName == ExportModel.DefaultProjectName)
                            {
                                text = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.NoEnoughSpace.TrimVideo/LibraryClip");
                            }
                            _errorHandler.ReportModalError(Window.GetWindow(_userControl), "Export", text, LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.NoEnoughSpace.TrimVideo/Header"));
                        }
                        else if (dlg.ChangeTargetDisc)
                        {
                            // Tells the user how much space the project needs, using the DVD
                            // model's UsedSpace formatted as a size description.
                            _errorHandler.ReportModalError(Window.GetWindow(_userControl),
                                                           "Export",
                                                           String.Format(
                                                               LocalizationHelper.GetString(
                                                                   "Braveren.NGStudio.EditorComponents.Export.NoEnoughSpace.ChangeTargetDisc/Message"),
                                                               DescriptionHelper.GetSizeDescription(ExportModel.ExportDVDModel.UsedSpace, false)),
                                                           LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.NoEnoughSpace.ChangeTargetDisc/Header"));
                        }
                        else if (dlg.AdjustSettingsAuto)
                        {
                            ExportModel.ExportFormatModel.SetPreset(AUTO_VIDEO_PRESET_ID); //default (auto) preset id
                        }
                        else if (dlg.AdjustSettingsManually)
                        {                          
                            // The lookup starts from the root view because the format view is a
                            // nested view of a different owner. Nothing happens when it is not
                            // found.
                            var advExportFormatView = FindRootView().FindView("ExportFormatView", false);
                            if(advExportFormatView != null)
                            {
                                    ((Export.Settings.ExportFormat.ExportFormatView)advExportFormatView).AdvancedSettingsCommand.Execute(null);
                            }
                        }
                    }                        
                    result = false;
                }
            }


            return result;
        }
        //----------------------------------------------------------------------
        private void OnExportStateManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Invoke marshals the work to the UI thread and waits for it, so controls can be
            // changed whatever thread raised the event. Only changes to State are handled.
            _userControl.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)(() =>
            {
                if (e.PropertyName == "State")
                {
                    UpdateTaskButtonsState();
                    UpdateBottomButtons();
                    // Reloads the player that ExecuteExportCommand unloaded when the run started.
                    if (_exportStateManager.State == ExportState.Stopped && (ExportModel.VideoPreviewModel != null))
                    {
                        ExportModel.VideoPreviewModel.ReloadPlayer();
                    }
                    // A stop on a web target also resets the web form and releases any thread
                    // waiting for the user.
                    if ((_exportStateManager.State == ExportState.Stopped) && (ExportModel.ExportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid) )                        
                    {
                        StopWebApp(true);
                    }
                    // Overwrites the value set by StopWebApp just above, so after any stop
                    // IsExporting is false, and during a web upload it stays false until Start
                    // Publishing sets it.
                    _isExporting = _exportStateManager.State != ExportState.Stopped && ExportModel.ExportTypeSelectorModel.TargetType != ExporterDefines.WebTargetGuid;
                    OnPropertyChanged("IsExporting");

                    // The three settings views, the DVD view and this view are all enabled only
                    // when the state is Stopped.
                    var list = new List<IViewEnableState>();

                    list.Add(FindView("TargetDriveView", false) as IViewEnableState);
                    list.Add(FindView("ExportFormatView", false) as IViewEnableState);
                    list.Add(FindView("ExportTypeSelectorView", false) as IViewEnableState);
                    list.Add(FindView("ExportDVDView", false) as IViewEnableState);
                    list.Add(this);

                    foreach (var item in list)
                    {
                        item.IsViewEnabled = _exportStateManager.State == ExportState.Stopped;
                    }
                }

            }));
        }
        //----------------------------------------------------------------------
        private void UpdateTaskButtonsState()
        {
            // Every task button is first disabled unless the state is Stopped. The switch then
            // re-enables the button that started the current run so it can act as the cancel
            // button.
            bool taskButtonEnabled = ExportModel.ExportStateManager.State == ExportState.Stopped;
            _userControl.TaskButton.IsEnabled = taskButtonEnabled;
            _userControl.CreateImageButton.IsEnabled = taskButtonEnabled;
            _userControl.BurnDiscButton.IsEnabled = taskButtonEnabled;

            // Focus moves to Start Publishing only when it goes from disabled to enabled, which
            // happens after a successful sign-in.
            bool wasEnabled = _userControl.StartPublishingButton.IsEnabled;
            _userControl.StartPublishingButton.IsEnabled = _isStartPublishingEnabled;
            if (!wasEnabled && _isStartPublishingEnabled)
            {
                _userControl.StartPublishingButton.Focus();
            }            

            // Example: during a burn, TaskButton and CreateImageButton stay disabled, while
            // BurnDiscButton is enabled and shows the cancel label from UpdateButtonContent.
            switch (_exportProcessType)
            {
                case ExportProcessType.CreateImage:
                    _userControl.CreateImageButton.IsEnabled = true;
                    UpdateButtonContent(_userControl.CreateImageButton, "Braveren.NGStudio.EditorComponents.Export.ExportControl.CreateImageButton");
                    break;
                case ExportProcessType.BurnDisc:
                    _userControl.BurnDiscButton.IsEnabled = true;
                    UpdateButtonContent(_userControl.BurnDiscButton, "Braveren.NGStudio.EditorComponents.Export.ExportControl.BurnDiscButton");
                    break;
                default:
                    _userControl.TaskButton.IsEnabled = true;
                    var contentId = _exportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid ? 
                        "Braveren.NGStudio.EditorComponents.Export.ExportControl.StartUploadButton" : 
                        "Braveren.NGStudio.EditorComponents.Export.ExportControl.StartExportButton";
                    UpdateButtonContent(_userControl.TaskButton, contentId);
                    break;
            }
            // The reset comes after the switch, so the button for the last run is relabelled back
            // to its idle text before the type is cleared.
            if (_exportStateManager.State == ExportState.Stopped)
            {
                _exportProcessType = ExportProcessType.Unknown;
            }
        }

        //----------------------------------------------------------------------
        private void UpdateButtonContent(StateButton button, string defaultContent)
        {
            // Stopped restores the idle label, and only TaskButton gets a tooltip, taken from the
            // key with ".ToolTipContent" added. Running and Cancelling show upload or export
            // wording depending on the target and clear the tooltip. Any other state leaves the
            // label unchanged.
            switch (_exportStateManager.State)
            {
                case ExportState.Stopped:
                    button.Content = LocalizationHelper.GetString(defaultContent);
                    if (button == _userControl.TaskButton)
                    {
                        string tooltip = LocalizationHelper.GetString(defaultContent + ".ToolTipContent");
                        CustomToolTipService.SetContent(button, tooltip);
                    }
                    break;
                case ExportState.Running:
                    if (_exportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid)
                    {
                        button.Content = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.CancelUploadButton");
                    }
                    else
                    {
                        button.Content = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.CancelExportButton");
                    }
                    CustomToolTipService.SetContent(button, string.Empty);
                    break;
                case ExportState.Cancelling:
                    if (_exportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid)
                    {
                        button.Content = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.CancellingUploadButton");
                    }
                    else
                    {
                        button.Content = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.CancellingExportButton");
                    }
                    CustomToolTipService.SetContent(button, string.Empty);
                    break;
                default:
                    break;
            }
            // The custom tooltip is attached again on every call, after its content may have
            // changed above.
            CustomToolTipExtension.AttachToolTip(button);
        }
        //----------------------------------------------------------------------
        private void UpdateBottomButtons()
        {
            // Burn Image appears for DVD targets. Burn Disc Data appears only after a successful
            // export to a file target. Start Publishing appears only for a web target while the
            // state is Running.
            _userControl.BurnImageButton.Visibility = _exportTypeSelectorModel.TargetType == ExporterDefines.DvdTargetGuid ?
                Visibility.Visible : Visibility.Collapsed;
            _userControl.BurnDiscDataButton.Visibility = (_exportStateManager.IsExportSucceed) && (_exportTypeSelectorModel.TargetType == ExporterDefines.FileTargetGuid) ?
                Visibility.Visible : Visibility.Collapsed;
            _userControl.StartPublishingButton.Visibility = _exportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid
                && _exportStateManager.State == ExportState.Running ?
                Visibility.Visible : Visibility.Collapsed;

            // DVD targets use the image and burn pair in place of the single task button, and
            // every other target does the reverse.
            if (_exportTypeSelectorModel.TargetType == ExporterDefines.DvdTargetGuid)
            {
                _userControl.CreateImageButton.Visibility = Visibility.Visible;
                _userControl.BurnDiscButton.Visibility = Visibility.Visible;
                _userControl.TaskButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                _userControl.CreateImageButton.Visibility = Visibility.Collapsed;
                _userControl.BurnDiscButton.Visibility = Visibility.Collapsed;
                _userControl.TaskButton.Visibility = Visibility.Visible;
            }
        }

        //----------------------------------------------------------------------
        private void UpdateHeaders()
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.UpdateHeaders"))
            {
                // Web targets get upload and details captions, and every other target gets export
                // and preset details captions. Both change notifications are raised so the two
                // bound headers refresh together.
                if (_exportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid)
                {
                    _exportHeaderCaption = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.ExportHeader/UploadProject");
                    _detailsHeaderCaption = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.ExportHeader/Details");
                }
                else
                {
                    _exportHeaderCaption = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.ExportHeader/ExportingProject");
                    _detailsHeaderCaption = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.ExportHeader/PresetDetails");
                }
                OnPropertyChanged("ExportHeaderCaption");
                OnPropertyChanged("DetailsHeaderCaption");
            }
        }

        //----------------------------------------------------------------------
        private void UpdateDestinationArea()
        {
            // Shows the DVD view for DVD targets and the target drive view for every other target.
            // If no view is found, the presenter is emptied.
            IView itemToShow = null;

            if (_exportTypeSelectorModel.TargetType == ExporterDefines.DvdTargetGuid)
            {
                itemToShow = FindView("ExportDVDView", false);
            }
            else
            {
                // A WPF element can be the content of only one presenter at a time, so the DVD
                // control's drive presenter is emptied before a drive view is placed in the
                // destination area.
                IView dvd = FindView("ExportDVDView", false);
                if (dvd != null)
                {
                    ExportDVDControl dvdUI = dvd.UIElement as ExportDVDControl;
                    if ((dvdUI != null) && (dvdUI.TargetDrivePresenter != null))
                        dvdUI.TargetDrivePresenter.Content = null;
                }

                itemToShow = FindView("TargetDriveView", false);
            }
            _userControl.DestinationAreaPresenter.Content = itemToShow != null ? itemToShow.UIElement : null;
        }

        //-----------------------------------------------------------
        private void OnExportTypeSelectorModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to TargetType rebuild the destination area, the buttons and the
            // headers. Other properties of the selector are ignored.
            Action onChangeTarget = () =>
                {
                    if (e.PropertyName == "TargetType")
                    {
                        UpdateDestinationArea();
                        UpdateTaskButtonsState();
                        UpdateBottomButtons();
                        UpdateHeaders();
                    }
                };

            // The work runs directly when already on the UI thread. Otherwise it goes through a
            // blocking Invoke.
            if (!_userControl.Dispatcher.CheckAccess())
                _userControl.Dispatcher.Invoke(onChangeTarget);
            else
                onChangeTarget();
        }

        //----------------------------------------------------------------------
        private void OnExportControlCloseBtnClick(object sender, RoutedEventArgs e)
        {

            var window = Window.GetWindow(_userControl);
            if (window != null)
            {
                // When the state is not Running, the window closes at once. When it is Running,
                // the user may be asked to confirm, as in ExecuteExportCommand.
                if (_exportStateManager.State == ExportState.Running)
                {
                    var response = ErrorModalResponse.No;
                    if (_isExporting)
                    {
                        response = _errorHandler.ReportModalError(Window.GetWindow(_userControl), "Export", LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/CancelExportMessage"), LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Warning"), ErrorModalOptions.OkCancel, ErrorModalResponse.Cancel);
                    }
                    if (response != ErrorModalResponse.Cancel)
                    {
                        shutdownCloudService();
                        _exportStateManager.Stop();
                        StopWebApp(true);

                        // Closing is delayed until the stop finishes. A pool thread checks every
                        // 250 ms until the state is Stopped and then closes the window on the UI
                        // thread, so the UI thread is not blocked while it waits.
                        Action action =
                            () =>
                            {
                                while (_exportStateManager.State != ExportState.Stopped)
                                {
                                    Thread.Sleep(250);
                                }
                                _userControl.Dispatcher.Invoke(new Action(window.Close));
                            };

                        action.BeginInvoke(null, null);
                    }
                }
                else
                {
                    window.Close();
                }
            }
        }

        //--------------------------------------------------------------------
        private void OnExportControlMaximizeBtnClick(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(_userControl);
            if (window != null)
            {
                // Toggles between Maximized and Normal. The button's look is updated separately by
                // OnExportWindowStateChanged.
                if (window.WindowState == WindowState.Maximized)
                {
                    window.WindowState = WindowState.Normal;
                }
                else
                {
                    window.WindowState = WindowState.Maximized;
                }
            }
        }

        //--------------------------------------------------------------------
        private void OnUserControlLoaded(object sender, RoutedEventArgs e)
        {            
            var window = Window.GetWindow(_userControl);
            if (window != null)
            {
                // The window exists only once the control is loaded, which is why this
                // subscription is made here and not in Initialize.
                window.StateChanged += OnExportWindowStateChanged;                
            }                     
        }

        //--------------------------------------------------------------------
        private void OnExportWindowStateChanged(object sender, EventArgs e)
        {
            var window = sender as Window;
            if (window != null && _userControl != null)
            {
                // Sets State to 1 when maximized and 0 otherwise, so the maximize button also
                // follows resizes made outside it, such as through the title bar.
                _userControl.PART_ButtonMaximize.State = ((window.WindowState == WindowState.Maximized) ? 1 : 0);
            }
        }

        //--------------------------------------------------------------------
        private void OnHelpBtnClick(object sender, RoutedEventArgs e)
        {
            Help.ShowF1Help(_userControl); 
        }

        //--------------------------------------------------------------------
        private void ProgressModel_TransformationFinished(object sender, TransformationFinishedEventArgs e)
        {
            // The cloud session is closed for every outcome. A failed transformation shows nothing
            // further.
            shutdownCloudService();
            if (e.IsSucceed)
            {
                var dlg = new ExportFinishMessage();
                var context = new ExportFinishContext();
                dlg.DataContext = context;
                var targetType = _exportTypeSelectorModel.TargetType;
                string filePath = ExportModel.ControlPanelModel.TargetFilePath;
                context.OpenTextBlockText = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportFinish.OpenInPlayer");
                context.FinishedMessage = targetType == ExporterDefines.WebTargetGuid ? LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.UploadFinished") : LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.ExportFinished");
                // Explorer is offered for file and device targets and the browser for web targets.
                // The two player buttons are offered only for file targets whose output file
                // exists and which the matching player check accepts.
                context.ShowExplorerBtn = targetType == ExporterDefines.FileTargetGuid || targetType == ExporterDefines.DeviceTargetGuid ? Visibility.Visible : Visibility.Collapsed;
                context.ShowWebBrowserBtn = targetType == ExporterDefines.WebTargetGuid ? Visibility.Visible : Visibility.Collapsed;
                context.ShowQuickTimeBtn = (targetType == ExporterDefines.FileTargetGuid) && File.Exists(filePath) && PlayerHelper.CanQuickTimePlaying(filePath) ? Visibility.Visible : Visibility.Collapsed;
                context.ShowMediaPlayerBtn = (targetType == ExporterDefines.FileTargetGuid) && File.Exists(filePath) && PlayerHelper.CanWMPPlaying(filePath) ? Visibility.Visible : Visibility.Collapsed;

                // If any open button is visible, the open prompt is shown. Otherwise only the
                // finished text is shown, so exactly one of the two text blocks is visible.
                context.OpenTextBlockVisibility = (context.ShowExplorerBtn == Visibility.Visible)
                ||(context.ShowMediaPlayerBtn == Visibility.Visible)||(context.ShowQuickTimeBtn == Visibility.Visible) || (context.ShowWebBrowserBtn == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;

                context.FinishedTextBlockVisibility = context.OpenTextBlockVisibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
                dlg.ShowInTaskbar = false;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                Window mainWindow = Window.GetWindow(_userControl);
                // The export window owns the dialog while it is visible. Otherwise the
                // application's main window does, for example after the export window has been
                // hidden or closed.
                if (mainWindow != null && mainWindow.IsVisible)
                {
                    dlg.Owner = mainWindow;
                }
                else
                {
                    dlg.Owner = Application.Current.MainWindow;
                }
                var result = dlg.ShowDialog();
                if (!result.HasValue || !result.Value)
                    return;

                // Only one follow-up runs, checked in this order: explorer, media player, the
                // second player, then web browser.
                if (dlg.RunExplorer)
                    ExportModel.OpenExplorer();
                else if (dlg.RunMediaPlayer)
                    ExportModel.OpenMediaPlayer();
                else if (dlg.RunQuickTime)
                    ExportModel.OpenQuickTimePlayer();
                else if (dlg.RunWebBrowser)
                    ExportModel.OpenWebBrowser();
            }
        }

        //----------------------------------------------------------------------
        public override void Initialize(MVCInfo info)
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.Initialize"))
            {
                // Each dependency that the handlers rely on is resolved here. A missing one throws
                // InvalidOperationException, so the view is never left half-initialized.
                _errorHandler = PublicInterface.Get<Braveren.AppFramework.IErrorHandler>();
                if (_errorHandler == null)
                    throw new InvalidOperationException("IErrorHandler implementation is not found");

                // DataContext points at this view, so the control binds directly to the
                // properties, commands and captions declared here.
                _userControl.DataContext = this;
                _userControl.CloseBtn.Click += new RoutedEventHandler(OnExportControlCloseBtnClick);
                _userControl.PART_ButtonMaximize.Click += new RoutedEventHandler(OnExportControlMaximizeBtnClick);
                _userControl.HelpBtn.Click += new RoutedEventHandler(OnHelpBtnClick);
                _userControl.Loaded += new RoutedEventHandler(OnUserControlLoaded);

                _exportStateManager = ExportModel.ExportStateManager;
                if (_exportStateManager == null)
                    throw new InvalidOperationException("Can not get IExportStateManager");

                _exportStateManager.PropertyChanged += new PropertyChangedEventHandler(OnExportStateManagerPropertyChanged);

                _exportTypeSelectorModel = ExportModel.ExportTypeSelectorModel;
                if (_exportTypeSelectorModel == null)
                    throw new InvalidOperationException("Can not get IExportTypeSelectorModel");

                _exportTypeSelectorModel.PropertyChanged += new PropertyChangedEventHandler(OnExportTypeSelectorModelPropertyChanged);

                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.Initialize.TargetDrive"))
                {
                    _exportTargetDriveModel = ExportModel.TargetDriveModel;
                    if (_exportTargetDriveModel == null)
                        throw new InvalidOperationException("Can not get IExportTargetDriveModel");
                }

                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.Initialize.TypeSelector"))
                {
                    IView exportTypeSelectorView = FindView("ExportTypeSelectorView", false);
                    _userControl.ExportTypeSelectorPresenter.Content = exportTypeSelectorView.UIElement;
                }
                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.Initialize.ExportFormat"))
                {
                    // Format, preview, progress and details views are each built from their model
                    // with an expert-level hint and added as nested views. Only some are placed in
                    // presenters here, while the preview and progress views are exposed through
                    // properties for binding.
                    IView exportFormatView = ModelViewManager.GetView(ExportModel.FindModel(typeof(Export.Settings.ExportFormat.ExportFormatModel), false),
                        new MvViewHint(MvExpertLevel.Expert, "ExportFormatView"));
                    AddNestedView(exportFormatView);
                    _userControl.ExportFormatPresenter.Content = exportFormatView.UIElement;
                }
                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.Initialize.advExportFormat"))
                {
                    IView advancedExportFormatView = ModelViewManager.GetView(ExportModel.FindModel(typeof(Export.Settings.ExportFormat.ExportFormatModel), false),
                        new MvViewHint(MvExpertLevel.Expert, "AdvancedExportFormatView"));
                    AddNestedView(advancedExportFormatView);

                }
                _exportingPreviewView = ModelViewManager.GetView(ExportModel.FindModel(typeof(Export.ExportProgress.ExportProgressModel), false),
                    new MvViewHint(MvExpertLevel.Expert, "ExportPreviewView"));
                AddNestedView(_exportingPreviewView);

                _exportProgressView = ModelViewManager.GetView(ExportModel.FindModel(typeof(Export.ExportProgress.ExportProgressModel), false),
                    new MvViewHint(MvExpertLevel.Expert, "ExportProgressView"));
                AddNestedView(_exportProgressView);

                _videoPlayerPreviewView = ModelViewManager.GetView(ExportModel.FindModel(typeof(Export.VideoPreview.VideoPreviewModel), false),
                    new MvViewHint(MvExpertLevel.Expert, "VideoPreviewView"));
                AddNestedView(_videoPlayerPreviewView);

                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.Initialize.exportFormatDetails"))
                {
                    IView exportFormatDetailsView = ModelViewManager.GetView(ExportModel.FindModel(typeof(Export.Settings.ExportFormat.ExportFormatModel), false),
                        new MvViewHint(MvExpertLevel.Expert, "ExportFormatDetailsView"));
                    AddNestedView(exportFormatDetailsView);
                    _userControl.ExportFormatDetailsPresenter.Content = exportFormatDetailsView.UIElement;
                }

                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportView.Initialize.advExportFormatDetails"))
                {
                    IView advancedExportFormatDetailsView = ModelViewManager.GetView(ExportModel.FindModel(typeof(Export.Settings.ExportFormat.ExportFormatModel), false),
                        new MvViewHint(MvExpertLevel.Expert, "AdvancedExportFormatDetailsView"));
                    AddNestedView(advancedExportFormatDetailsView);

                }
                // Searched from the root after the nested views are added, so the format view
                // built above can be found.
                this._exportFormatView = FindRootView().FindView("ExportFormatView", false) as ExportFormatView;

                this.ExportModel.ProgressModel.TransformationFinished += new EventHandler<TransformationFinishedEventArgs>(ProgressModel_TransformationFinished);
                this.ExportModel.ProgressModel.QueryLogin += new EventHandler<QueryLoginEventArgs>(ProgressModelQueryLogin);
                this.ExportModel.ShowMessage += OnExportModelShowMessage;

                // Created before the first login query can arrive, because ProgressModelQueryLogin
                // Resets it and waits on it.
                _webAppInteractionFinished = new AutoResetEvent(false);

                _userControl.webBrowser.MessageHook += new System.Windows.Interop.HwndSourceHook(webBrowser_MessageHook);
                // The initial refresh uses the current target type and state, because no
                // PropertyChanged events have arrived yet.
                UpdateDestinationArea();
                UpdateTaskButtonsState();
                UpdateBottomButtons();
                OnPropertyChanged(string.Empty); // the preview and progress views are set: refresh the bindings

                // The base initialization runs last, after the nested views, subscriptions and
                // bindings are in place.
                base.Initialize(info);
            }
        }
        #region WebAPP Control Methods

        /// <summary>
        /// Every change goes through this method so the button refresh happens together with the
        /// field update.
        /// </summary>
        private void SetStartPublishingButtonEnabled(bool isEnabled)
        {
            _isStartPublishingEnabled = isEnabled;
            UpdateTaskButtonsState();
        }

        private System.IntPtr webBrowser_MessageHook(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            // Returns the window handle and never sets handled, so every message continues through
            // normal processing.
            return hwnd;
        }

        /// <summary>
        /// Hides the loading page, browser and details page, then sets IsExporting and the cancel
        /// flag, and finally signals the event. The flags must be written before Set, because the
        /// released thread reads _userCanceled right after waking.
        /// </summary>
        private void StopWebApp(bool canceled)
        {
            _showLoadingPage = false;
            OnPropertyChanged("ShowLoadingPage");
            _showWebBrowser = false;
            OnPropertyChanged("ShowWebBrowser");

            _showDetailsPage = false;
            OnPropertyChanged("ShowDetailsPage");

            _isExporting = !canceled;
            OnPropertyChanged("IsExporting");

            _userCanceled = canceled;
            _webAppInteractionFinished.Set();
        }

        /// <summary>
        /// Replaces the folder id that the next uploadVideo call receives.
        /// </summary>
        public void saveParentID(string folderId)
        {
            parentID = folderId;
        }

        /// <summary>
        /// Called twice for each upload. The first call, with StartUpload false, signs in and
        /// collects the form. The second call starts the upload. The first phase must run off the
        /// UI thread, because it waits for StopWebApp, which is triggered from UI commands.
        /// </summary>
        private void ProgressModelQueryLogin(object sender, QueryLoginEventArgs e)
        {
            if (e.StartUpload == false)
            {
                _userControl.Dispatcher.Invoke(new Action(() =>
                {
                    // The UI part runs through a blocking Invoke: it fills the export info list
                    // for the selected transformer and clears the handshake event before any
                    // signal can arrive.
                    _userControl.bindExportInfoList(_exportFormatView.SelectedTransformer.Name, e.Is3DFormat);
                    _webAppInteractionFinished.Reset();
                    int cloudServiceIndex = 0;
                    string providerWebPicturePath = System.AppDomain.CurrentDomain.BaseDirectory;
                    // Maps the transformer name to a service index and a logo under the
                    // application directory. An unmatched name keeps index 0 and leaves the
                    // picture path as the bare base directory.
                    switch (_exportFormatView.SelectedTransformer.Name)
                    {
                        case "YouTube":
                            cloudServiceIndex = 0;
                            providerWebPicturePath += "resource\\Cloud\\youtubeLogo_Mobile_Dark.png";
                            break;
                        case "Facebook":
                            cloudServiceIndex = 1;
                            providerWebPicturePath += "resource\\Cloud\\faceBook_Desktop.png";
                            break;
                        case "Vimeo":
                            cloudServiceIndex = 3;
                            providerWebPicturePath += "resource\\Cloud\\vimeo_Desktop.png";
                            break;
                        case "Box":
                            cloudServiceIndex = 4;
                            providerWebPicturePath += "resource\\Cloud\\box_Desktop.png";
                            break;

                    }
                    service = new SocialServiceWrapper(cloudServiceIndex);
                    var info = new System.Windows.Interop.WindowInteropHelper(Window.GetWindow(_userControl));
                    // Sign-in is checked against the export window's handle. The index is returned
                    // in CustomData whatever the outcome.
                    GLSS.USS_RESPONSE responseCode = service.checkAuthentication(info.Handle);
                    e.CustomData = (IntPtr)cloudServiceIndex;
                    // On success, the user name, logo and a title without extension are shown, and
                    // Start Publishing is enabled. On failure, the session is closed and the
                    // export is stopped and cancelled, which also signals the waiting thread.
                    if (responseCode == GLSS.USS_RESPONSE.E_NOERROR)
                    {
                        ProviderWebPicture = providerWebPicturePath;
                        ProviderWebName = service.getServiceUserName();
                        TextBoxTitleAssignment = RemoveExtension(ExportModel.SourceName);
                        SetStartPublishingButtonEnabled(true);
                        _showDetailsPage = true;
                        OnPropertyChanged("ShowDetailsPage");                        
                    }
                    else
                    {
                        if (service != null)
                        {
                            service.close();
                            service = null;
                        }
                        _userCanceled = true;
                        _exportStateManager.Stop();
                        SetStartPublishingButtonEnabled(false);
                        StopWebApp(true);
                    }
                }
                ));

                // Blocks until Start Publishing or a cancel calls StopWebApp. After that, the form
                // values are read without returning to the UI thread.
                this._webAppInteractionFinished.WaitOne();

                // Example: format index 2 and 3D index 1 give "720p" and "3ds_sxs". An index
                // outside an array throws IndexOutOfRangeException.
                var formatValues = new string[4] { "360p", "480p", "720p", "1080p" };
                var format3DValues = new string[2] { "3ds_ana", "3ds_sxs" };
                e.VideoFormat = formatValues[TextBoxFormatAssignment];
                e.Video3DFormat = format3DValues[TextBox3DFormatAssignment];
                e.VideoTitle = TextBoxTitleAssignment;
                e.UserCancelled = _userCanceled;
            }
            else
            {
                // The second call keeps the login object for progress reports and uploads the
                // rendered file using the session opened during the first call.
                progressInfo = e.Login;
                StartUpload(e.RenderedFilePath, TextBoxTitleAssignment, TextBoxDescriptionAssignment, TextBoxPrivacyAssignment.ToString(), TextBoxTagAssignment);               
            }
        }

        
        #endregion
        //----------------------------------------------------------------------
        private void OnExportModelShowMessage(string e)
        {
            // Shows model messages as a modal warning over the export window.
            _errorHandler.ReportModalError(Window.GetWindow(_userControl), "Export", e, LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Warning"));
        }

        //----------------------------------------------------------------------
        public override void Shutdown()
        {
            // Removal works with new delegate instances because delegates compare equal when they
            // have the same target and method.
            _exportStateManager.PropertyChanged -= new PropertyChangedEventHandler(OnExportStateManagerPropertyChanged);
            _exportTypeSelectorModel.PropertyChanged -= new PropertyChangedEventHandler(OnExportTypeSelectorModelPropertyChanged);
            this.ExportModel.ProgressModel.TransformationFinished -= new EventHandler<TransformationFinishedEventArgs>(ProgressModel_TransformationFinished);
            this.ExportModel.ShowMessage -= OnExportModelShowMessage;
            this.ExportModel.ProgressModel.QueryLogin -= new EventHandler<QueryLoginEventArgs>(ProgressModelQueryLogin);
            _userControl.CloseBtn.Click -= new RoutedEventHandler(OnExportControlCloseBtnClick);
            _userControl.PART_ButtonMaximize.Click -= new RoutedEventHandler(OnExportControlMaximizeBtnClick);
            _userControl.HelpBtn.Click -= new RoutedEventHandler(OnHelpBtnClick);
            _userControl.Loaded -= new RoutedEventHandler(OnUserControlLoaded);

            MemDebug.ShouldCollect(this, "Export", "View");
            MemDebug.ShouldCollect(_userControl, "Export", "Control");

            base.Shutdown();
        }

        //----------------------------------------------------------------------
        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }

        #endregion

        #region IViewEnableState Members

        public bool IsViewEnabled
        {
            get { return _isViewEnabled; }
            set
            {
                if (value != _isViewEnabled)
                {
                    _isViewEnabled = value;
                    OnPropertyChanged("IsViewEnabled");
                }
            }
        }
        #endregion

        #region Upload Methods
        /// <summary>
        /// Maps each service upload state to an UploadState code and truncates the progress value,
        /// so 42.9 is reported as 42. CANCELLED and ERROR are both reported as Cancelled, and only
        /// FINISH passes the watch URL.
        /// </summary>
        private void uploadCallBack(GLSS.USSUploadState state, double progress)
        {
            switch (state)
            {
                case GLSS.USSUploadState.UPLOADING:
                    progressInfo.UpdateProgress((int)UploadState.Uploading, (int)progress, "");
                    break;
                case GLSS.USSUploadState.FINISH:
                    string url = service.getWatchURL();
                    progressInfo.UpdateProgress((int)UploadState.Finished, (int)progress, url);
                    break;
                case GLSS.USSUploadState.INIT_UPLOAD:
                    progressInfo.UpdateProgress((int)UploadState.Processing3D, (int)progress, "");
                    break;
                case GLSS.USSUploadState.CANCELLED:
                case GLSS.USSUploadState.ERROR:
                    progressInfo.UpdateProgress((int)UploadState.Cancelled, (int)progress, "");
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Requires an open session from a successful sign-in. The callback is registered before
        /// uploadVideo so the first progress events can be reported.
        /// </summary>
        public void StartUpload(string FileLocation, string Title, string Description, string Privacy, string Tag)
        {
            GLSS.UploadCallBackDelegate uploadCallBackFun = new GLSS.UploadCallBackDelegate(uploadCallBack);
            service.registerCallback(uploadCallBackFun);
            service.uploadVideo(FileLocation, Title, Description, Privacy, Tag, parentID);

        }

        /// <summary>
        /// Logs out of the service and then takes the same path as a user cancel: the session is
        /// closed, the export is stopped and the web form is reset.
        /// </summary>
        public void Logout()
        {
            service.logout();
            shutdownCloudService();
            _exportStateManager.Stop();
            StopWebApp(true);
        }

        /// <summary>
        /// Does nothing when no session is open, so repeated calls after a stop or finish are
        /// harmless. Otherwise it reports Cancelled with progress 0 to the login object before
        /// closing the session.
        /// </summary>
        private void shutdownCloudService()
        {
            if (service != null)
            {

                if (progressInfo != null)
                {
                    progressInfo.UpdateProgress((int)UploadState.Cancelled, 0, "");
                }
                service.close();
                service = null;
            }
        }
        #endregion


        /// <summary>
        /// Binding source for the finish dialog. Every setter raises PropertyChanged, even when the
        /// value is unchanged.
        /// </summary>
        private class ExportFinishContext : INotifyPropertyChanged
        {
            #region Implementation of INotifyPropertyChanged

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

            #region Properties

            private Visibility _showExplorerBtn;
            public Visibility ShowExplorerBtn
            {
                get { return _showExplorerBtn; }
                set
                {
                    _showExplorerBtn = value;
                    OnPropertyChanged("ShowExplorerBtn");
                }
            }

            private Visibility _showMediaPlayerBtn;
            public Visibility ShowMediaPlayerBtn
            {
                get { return _showMediaPlayerBtn; }
                set
                {
                    _showMediaPlayerBtn = value;
                    OnPropertyChanged("ShowMediaPlayerBtn");
                }
            }

            private Visibility _showQuickTimeBtn;
            public Visibility ShowQuickTimeBtn
            {
                get { return _showQuickTimeBtn; }
                set
                {
                    _showQuickTimeBtn = value;
                    OnPropertyChanged("ShowQuickTimeBtn");
                }
            }

            private Visibility _showWebBrowserBtn;
            public Visibility ShowWebBrowserBtn
            {
                get { return _showWebBrowserBtn; }
                set
                {
                    _showWebBrowserBtn = value;
                    OnPropertyChanged("ShowWebBrowserBtn");
                }
            }

            private string _openTextBlockText;
            public string OpenTextBlockText
            {
                get { return _openTextBlockText; }
                set
                {
                    _openTextBlockText = value;
                    OnPropertyChanged("OpenTextBlockText");
                }
            }

            private string _finishedMessage;
            public string FinishedMessage
            {
                get { return _finishedMessage; }
                set
                {
                    _finishedMessage = value;
                    OnPropertyChanged("FinishedMessage");
                }
            }

            private Visibility _openTextBlockVisibility;
            public Visibility OpenTextBlockVisibility
            {
                get { return _openTextBlockVisibility; }
                set
                {
                    _openTextBlockVisibility = value;
                    OnPropertyChanged("OpenTextBlockVisibility");
                }
            }

            private Visibility _finishedTextBlockVisibility;
            public Visibility FinishedTextBlockVisibility
            {
                get { return _finishedTextBlockVisibility; }
                set
                {
                    _finishedTextBlockVisibility = value;
                    OnPropertyChanged("FinishedTextBlockVisibility");
                }
            }

            #endregion
        }

        /// <summary>
        /// Unknown is the value after every stop. FileExport covers the single task button, and
        /// CreateImage and BurnDisc tell UpdateTaskButtonsState which DVD button stays active as
        /// the cancel button.
        /// </summary>
        private enum ExportProcessType
        {
            Unknown = 0,
            FileExport = 1,
            CreateImage = 2,
            BurnDisc = 3,
        }
    }
}
