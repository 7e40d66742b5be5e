/*
 * Backs a disc-burning dialog. It keeps three separate source lists (data disk, VIDEO_TS folder,
 * ISO image), exposes whichever one BurnImageType selects, and drives a chosen device writer
 * through a Ready → Burning → CancellingBurn → Ready cycle. Initialize must run first: it gets the
 * error handler and device access, fills the writer list and puts State at Ready. StartBurning
 * hooks the writer's Update, ExportEnded and DisplayError events. Those handlers may arrive on
 * another thread, so they go through the dispatcher captured in the constructor before they touch
 * bindable properties. Each source item's PropertyChanged is watched so that selection and size
 * changes reach the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.Api.Export;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.BurnImage
{
    public class BurnImageModel : Model, IBurnImageModel
    {
        #region Fields

        /// <summary>
        /// Chooses which of the three source lists ActiveSourceList returns. Changing it clears no
        /// list, so each type keeps its own entries.
        /// </summary>
        private BurnImageType _burnImageType;

        /// <summary>
        /// There is one list per BurnImageType. All three share OnPrimaryCollectionChanged, so a
        /// change in any of them, even an inactive one, re-announces ActiveSourceList and
        /// ActiveSourceListSize.
        /// </summary>
        private readonly ObservableCollection<ISourceItem> _dataDiskSourceList;
        private readonly ObservableCollection<ISourceItem> _videoTsSourceList;
        private readonly ObservableCollection<ISourceItem> _isoSourceList;

        private IExportDeviceAccess _deviceAccess;
        /// <summary>
        /// Starts as an empty array so the Length checks in StartBurning work before Initialize
        /// fills it.
        /// </summary>
        private IExportDeviceWriter[] _exportDeviceWriterList = new IExportDeviceWriter[0];
        /// <summary>
        /// Set to -1 when no writers exist. StartBurning logs and returns for any value outside
        /// 0..Length-1.
        /// </summary>
        private int _selectedExportDeviceWriterIndex;
        private string _burntDiskName;
        private double _progressBurningDisk;
        private string _progressStatus;
        private bool _progressBlinking;

        /// <summary>
        /// Dispatcher of the thread that built the model. Writer callbacks are run through it
        /// before any bindable property changes.
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispatcher;
        /// <summary>
        /// Initialize sets this field directly to Ready without a notification. After that, only
        /// the private setter changes it.
        /// </summary>
        private BurnImageState _state;
        private IErrorHandler _errorHandler;
        private ObjectLocalizationConverter _updateArgsLocalizationConverter;

        private bool _isEjectAfterBurningRequired;
        private bool _isClosingDialogAfterBurningRequired;

        private string _defaultDiskName;

        #endregion

        public BurnImageModel()
        {
            // This localized default becomes the initial BurntDiskName and is used again whenever
            // BurntDiskName is null or empty at burn time.
            DefaultDiskName = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.BurnImage.BurnImageModel.DefaultDiskName");
            _updateArgsLocalizationConverter = new ObjectLocalizationConverter(
                LocalizationHelper.GetLocalizationDictionaryUri(GetType()));

            _isoSourceList = new ObservableCollection<ISourceItem>();
            _isoSourceList.CollectionChanged += OnPrimaryCollectionChanged;
            _videoTsSourceList = new ObservableCollection<ISourceItem>();
            _videoTsSourceList.CollectionChanged += OnPrimaryCollectionChanged;
            _dataDiskSourceList = new ObservableCollection<ISourceItem>();
            _dataDiskSourceList.CollectionChanged += OnPrimaryCollectionChanged;

            // Captured here, so the model has to be constructed on the thread whose dispatcher
            // should receive progress, error and end-of-export callbacks.
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Hooks each item's PropertyChanged when it enters one of the lists and unhooks it when it
        /// leaves, so IsSelected and Size changes surface as SelectionChanged and
        /// ActiveSourceListSize notifications. A Reset action carries no OldItems, so items removed
        /// that way would stay hooked.
        /// </summary>
        private void OnPrimaryCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // unsubscribe
                foreach (ISourceItem item in e.OldItems)
                    item.PropertyChanged -= OnSourceItemPropertyChanged;
            }
            if (e.NewItems != null)
            {
                // subscribe
                foreach (ISourceItem item in e.NewItems)
                    item.PropertyChanged += OnSourceItemPropertyChanged;
            }
            OnPropertyChanged("ActiveSourceList");
            OnPropertyChanged("ActiveSourceListSize");
        }

        public BurnImageType BurnImageType
        {
            get { return _burnImageType; }

            set
            {
                if (_burnImageType != value)
                {
                    _burnImageType = value;
                    // Switching type swaps the list the view shows, so the list and its total size
                    // are re-announced together with the type itself.
                    OnPropertyChanged("ActiveSourceList");
                    OnPropertyChanged("ActiveSourceListSize");
                    OnPropertyChanged("BurnImageType");
                }
            }
        }

        public ObservableCollection<ISourceItem> ActiveSourceList
        {
            get
            {
                // Only these three types map to a list; any other value yields null.
                // ActiveSourceListSize and the add and remove methods all expect a non-null result
                // here.
                switch (BurnImageType)
                {
                    case BurnImageType.DataDisk:
                        return _dataDiskSourceList;
                    case BurnImageType.VideoTs:
                        return _videoTsSourceList;
                    case BurnImageType.Iso:
                        return _isoSourceList;
                }

                return null;
            }
        }

        public long ActiveSourceListSize
        {
            get
            {
                // Sums the item sizes that OpenSource sets with FileUtil.GetPathSize. For example,
                // items of 4,000 and 6,000 give 10,000, and an empty list gives 0.
                return ActiveSourceList.Select(si => si.Size).Sum();
            }
        }

        public IExportDeviceWriter[] ExportDeviceWriterList
        {
            get
            {
                return _exportDeviceWriterList;
            }
            private set
            {
                // Compares references. Each UpdateExportDeviceWriterList call builds a new array,
                // so every refresh notifies even when the writers are unchanged.
                if (_exportDeviceWriterList != value)
                {
                    _exportDeviceWriterList = value;
                    OnPropertyChanged("ExportDeviceWriterList");
                }
            }
        }

        public int SelectedExportDeviceWriterIndex
        {
            get 
            {
                return _selectedExportDeviceWriterIndex;
            }
            set
            {
                if (_selectedExportDeviceWriterIndex != value)
                {
                    _selectedExportDeviceWriterIndex = value;
                    OnPropertyChanged("SelectedExportDeviceWriterIndex");
                }
            }
        }

        /// <summary>
        /// May be left empty; StartBurning then passes DefaultDiskName to the writer instead.
        /// </summary>
        public string BurntDiskName
        {
            get
            {
                return _burntDiskName;
            }
            set
            {
                if (_burntDiskName != value)
                {
                    _burntDiskName = value;
                    OnPropertyChanged("BurntDiskName");
                }
            }
        }

        public bool ProgressBlinking
        {
            get
            {
                return _progressBlinking;
            }
            private set
            {
                if (_progressBlinking != value)
                {
                    _progressBlinking = value;
                    OnPropertyChanged("ProgressBlinking");
                }
            }
        }

        public string ProgressStatus
        {
            get
            {
                return _progressStatus;
            }
            private set
            {
                if (_progressStatus != value)
                {
                    _progressStatus = value;
                    OnPropertyChanged("ProgressStatus");
                }
            }
        }

        public double ProgressBurningDisk
        {
            get
            {
                return _progressBurningDisk;
            }
            private set
            {
                if (_progressBurningDisk != value)
                {
                    _progressBurningDisk = value;
                    OnPropertyChanged("ProgressBurningDisk");
                }
            }
        }

        public BurnImageState State
        {
            get
            {
                return _state;
            }
            private set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Passed as the eject flag to each WriteData, WriteFolder and WriteImage call in
        /// StartBurning.
        /// </summary>
        public bool IsEjectAfterBurningRequired
        {
            get
            {
                return _isEjectAfterBurningRequired;
            }
            set
            {
                if (_isEjectAfterBurningRequired != value)
                {
                    _isEjectAfterBurningRequired = value;
                    OnPropertyChanged("IsEjectAfterBurningRequired");
                }
            }
        }

        /// <summary>
        /// Read by writer_ExportEnded to decide whether CloseDialogRequest is raised after a burn
        /// ends.
        /// </summary>
        public bool IsClosingDialogAfterBurningRequired
        {
            get
            {
                return _isClosingDialogAfterBurningRequired;
            }
            set
            {
                if (_isClosingDialogAfterBurningRequired != value)
                {
                    _isClosingDialogAfterBurningRequired = value;
                    OnPropertyChanged("IsClosingDialogAfterBurningRequired");
                }
            }
        }

        public string DefaultDiskName
        {
            get
            {
                return _defaultDiskName;
            }
            private set
            {
                if (_defaultDiskName != value)
                {
                    _defaultDiskName = value;
                    OnPropertyChanged("DefaultDiskName");
                }
            }
        }

        public string Description
        {
            get
            {
                return "Burn image model";
            }
        }

        public override void Initialize(Braveren.AppFramework.WPF.MVCInfo info)
        {
            // Resolved first because StartBurning, CancelBurning and PathValidation all report
            // through it. A missing implementation stops initialization.
            _errorHandler = PublicInterface.Get<IErrorHandler>();
            if (_errorHandler == null)
            {
                throw new InvalidOperationException("IErrorHandler implementation is not found");
            }

            IExportModuleManager expModuleManager = PublicInterface.Get<IExportModuleManager>();
            if (expModuleManager == null)
            {
                throw new InvalidOperationException("Cannot get implementation of IExportModuleManager");
            }

            // If GetDeviceAccess throws, an ExportDVD.FakeDeviceAccess is used instead and
            // initialization continues. Only a null return ends it with an exception below.
            try
            {
                _deviceAccess = expModuleManager.GetDeviceAccess();
            }
            catch (Exception)
            {
                _deviceAccess = new ExportDVD.FakeDeviceAccess();
            }
            
            if (_deviceAccess == null)
            {
                throw new InvalidOperationException("Cannot get implementation of IExportDeviceAccess");
            }
            
            // Subscribing before the first fill means later device changes refresh the writer list
            // through _deviceAccess_StateChanged.
            _deviceAccess.StateChanged += _deviceAccess_StateChanged;
            UpdateExportDeviceWriterList(_deviceAccess);

            BurntDiskName = DefaultDiskName;
            // Assigned to the field, not the property, so no State notification is raised during
            // initialization.
            _state = BurnImageState.Ready;

            base.Initialize(info);
        }

        /// <summary>
        /// Detaches from device access before disposing it, so no StateChanged callback reaches the
        /// model after shutdown.
        /// </summary>
        public override bool Shutdown()
        {
            _deviceAccess.StateChanged -= _deviceAccess_StateChanged;
            ((IDisposable)_deviceAccess).Dispose();
            return base.Shutdown();
        }

        public event EventHandler<PathRequestEventArgs> PathRequest;
        /// <summary>
        /// Asks the view for paths through PathRequest, whose subscriber fills args.PathsReturn.
        /// With no subscriber, or when PathValidation rejects the result, it returns an empty list
        /// and OpenSource adds nothing.
        /// </summary>
        private List<string> OnPathRequest(BurnImageType burnImageType)
        {
            if (PathRequest != null)
            {
                PathRequestEventArgs args = new PathRequestEventArgs(burnImageType);
                PathRequest(this, args);
                if (PathValidation(args.PathsReturn))
                {
                    return args.PathsReturn;
                }
            }
            return new List<string>();
        }

        /// <summary>
        /// Adds each requested path to the active list. For VideoTs and Iso, the list is cleared
        /// before each non-empty path, so only the last one remains; two ISO paths leave just the
        /// second. For DataDisk, paths accumulate, and a path already present (by ISourceItem
        /// equality through Contains) is skipped.
        /// </summary>
        public void OpenSource()
        {
            List<string> paths = OnPathRequest(BurnImageType);

            foreach (var path in paths)
            {
                var item = new SourceItem(path, ActiveSourceList);

                if (!String.IsNullOrEmpty(path))
                {
                    if (BurnImageType == BurnImageType.VideoTs || BurnImageType == BurnImageType.Iso)
                    {
                        RemoveAll();
                    }

                    if (!ActiveSourceList.Contains(item))
                    {
                        // Size is set before Add, so the ActiveSourceListSize notification raised
                        // by the collection change already includes it.
                        item.Size = FileUtil.GetPathSize(item.FullPath);
                        ActiveSourceList.Add(item);
                    }
                }
            }
        }

        public event EventHandler SelectionChanged;
        private void OnSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reached for items in any of the three lists, because subscription follows list
        /// membership, not the active type.
        /// </summary>
        void OnSourceItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected")
            {
                OnSelectionChanged();
            }

            if (e.PropertyName == "Size")
            {
                OnPropertyChanged("ActiveSourceListSize");
            }
        }

        /// <summary>
        /// Takes a snapshot with ToList first, because removing items while enumerating the
        /// ObservableCollection would throw. Each Remove puts the item in OldItems, so its
        /// PropertyChanged handler is detached.
        /// </summary>
        public void RemoveSelected()
        {
            var selectedItems = ActiveSourceList.Where(si => si.IsSelected).ToList();
            foreach (var item in selectedItems)
            {
                ActiveSourceList.Remove(item);
            }
        }

        /// <summary>
        /// Removes items one at a time instead of calling Clear. Clear raises a Reset with no
        /// OldItems, which would leave OnPrimaryCollectionChanged unable to unsubscribe them.
        /// </summary>
        public void RemoveAll()
        {
            var items = ActiveSourceList.ToList();
            foreach (var item in items)
            {
                ActiveSourceList.Remove(item);
            }
        }

        /// <summary>
        /// Checks the writer index and the list, binds the writer's events, then starts the write
        /// that matches BurnImageType. The write call returns whether burning began: only then does
        /// State become Burning; otherwise the events are unbound again. An exception from the
        /// write is shown modally and counts as not started.
        /// </summary>
        public void StartBurning()
        {
            if (SelectedExportDeviceWriterIndex < 0 ||
                SelectedExportDeviceWriterIndex >= ExportDeviceWriterList.Length)
            {
                string message = String.Format("Internal error. SelectedExportDeviceWriterIndex is {0}. " +
                    "ExportDeviceWriterList.Length is {1}", SelectedExportDeviceWriterIndex,
                    ExportDeviceWriterList.Length);
                ExportDebug.Write(ExportDebugLevel.Error, message);
                return;
            }

            if (ActiveSourceList.Count == 0)
            {
                _errorHandler.ReportModalError(null,
                                               "Export",
                                               LocalizationHelper.GetString(
                                                   "Braveren.NGStudio.EditorComponents.Export/SelectActiveSourceMessage"),
                                               LocalizationHelper.GetString(
                                                   "Braveren.NGStudio.EditorComponents.Export/Information"));
                return;
            }

            IExportDeviceWriter deviceWriter = ExportDeviceWriterList[SelectedExportDeviceWriterIndex];
            
            ProgressBurningDisk = 0.0d;
            bool startBurning = false;

            // Bound before the write call so that progress or end events raised during it are not
            // missed. The matching unbind happens either below or in writer_ExportEnded.
            BindWriterState(deviceWriter);
            try
            {
                switch (BurnImageType)
                {
                    case BurnImageType.DataDisk:
                        // A data disk sends the full path of every item in the list, in list
                        // order.
                        if (ActiveSourceList.Count > 0 && 
                            GetSpaceIsEnough(deviceWriter))
                        {
                            // collect names of folders for IExportDeviceWriter.WriteData
                            startBurning = deviceWriter.WriteData(
                                ActiveSourceList.Select(si => si.FullPath).ToList(), 
                                String.IsNullOrEmpty(BurntDiskName) ?
                                    DefaultDiskName : BurntDiskName,
                                IsEjectAfterBurningRequired);
                        }
                        break;
                    case BurnImageType.VideoTs:
                        if (CheckActiveSourceListContainsSingleElement() &&
                            GetSpaceIsEnough(deviceWriter))
                        {
                            // In a 64-bit process the writer gets the parent of the chosen folder:
                            // for C:\Movies\VIDEO_TS the argument is C:\Movies. A path with no
                            // backslash makes Substring throw, which the catch below reports. In a
                            // 32-bit process the folder path is passed unchanged.
                            if (Environment.Is64BitProcess)
                            {
                                string videoTsFolderPath = ActiveSourceList.Select(si => si.FullPath).Single();
                                startBurning = deviceWriter.WriteFolder(
                                    videoTsFolderPath.Substring(0, videoTsFolderPath.LastIndexOf('\\')),
                                    String.IsNullOrEmpty(BurntDiskName) ?
                                        DefaultDiskName : BurntDiskName,
                                    IsEjectAfterBurningRequired);
                            }
                            else
                            {
                                startBurning = deviceWriter.WriteFolder(
                                    ActiveSourceList.Select(si => si.FullPath).Single(),
                                    String.IsNullOrEmpty(BurntDiskName) ?
                                        DefaultDiskName : BurntDiskName,
                                    IsEjectAfterBurningRequired);
                            }
                        }
                        break;
                    case BurnImageType.Iso:
                        if (CheckActiveSourceListContainsSingleElement() &&
                            GetSpaceIsEnough(deviceWriter))
                        {
                            // Image writes take no disk name, so BurntDiskName has no effect for
                            // Iso.
                            startBurning = deviceWriter.WriteImage(
                                ActiveSourceList.Select(si => si.FullPath).Single(),
                                IsEjectAfterBurningRequired);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                _errorHandler.ReportModalError(null,
                                               "Export",
                                               ex.Message,
                                               LocalizationHelper.GetString(
                                                   "Braveren.NGStudio.EditorComponents.Export/Error"));
            }

            // Unbinding when the burn did not start keeps a later StartBurning from attaching the
            // same handlers twice.
            if (!startBurning)
            {
                UnbindWriterState(deviceWriter);
            }
            else
            {
                State = BurnImageState.Burning;
            }
        }

        private bool GetSpaceIsEnough(IExportDeviceWriter deviceWriter)
        {
            return true;
        }
        
        /// <summary>
        /// Works only while Burning; otherwise it logs and returns false. It returns true once the
        /// user confirms and State moves to CancellingBurn. The writer is told to stop on its next
        /// Update, through CancelTransform.
        /// </summary>
        public bool CancelBurning()
        {
            if (State != BurnImageState.Burning)
            {
                string message = String.Format(
                    "Internal error. State is {0}. Expected to be {1}", State,
                    BurnImageState.Burning);
                ExportDebug.Write(ExportDebugLevel.Error, message);
                return false;
            }

            // While the prompt is open, writer_ExportEnded may already have run on the dispatcher
            // and set State to Ready. The re-check keeps a finished burn from being moved to
            // CancellingBurn.
            if (OnAskCancelBurningRequest() && State == BurnImageState.Burning) // because can be changed in UI thread
            {
                State = BurnImageState.CancellingBurn;
                return true;
            }
            return false;
        }

        public event EventHandler CloseDialogRequest;
        private void OnCloseDialogRequest()
        {
            if (CloseDialogRequest != null)
            {
                CloseDialogRequest(this, EventArgs.Empty);
            }
        }

        public event EventHandler<DisplayErrorEventArgs> DisplayError;

        private bool OnAskCancelBurningRequest()
        {
            // No is passed as the default response, and only an explicit Yes makes this return
            // true.
            ErrorModalResponse response = _errorHandler.ReportModalError(null, 
                                                                         "Export",
                                                                         LocalizationHelper.GetString(
                                                                             "Braveren.NGStudio.EditorComponents.Export/CancelBurnProcessMessage"),
                                                                         LocalizationHelper.GetString(
                                                                             "Braveren.NGStudio.EditorComponents.Export/Warning"),
                                                                         ErrorModalOptions.YesNo,
                                                                         ErrorModalResponse.No);
            return response == ErrorModalResponse.Yes;
        }

        #region internal functions

        /// <summary>
        /// Logs and returns false for zero items or more than one, because VideoTs and Iso burns
        /// need exactly one source.
        /// </summary>
        private bool CheckActiveSourceListContainsSingleElement()
        {
            if (ActiveSourceList.Count == 0 || ActiveSourceList.Count > 1)
            {
                string message = String.Format("ActiveSourceList.Count is {0}", ActiveSourceList.Count);
                ExportDebug.Write(ExportDebugLevel.Error, message);
                return false;
            }
            return true;
        }

        private void BindWriterState(IExportDeviceWriter writer)
        {
            writer.Update += writer_Update;
            writer.ExportEnded += writer_ExportEnded;
            writer.DisplayError += writer_DisplayError;
        }

        private void UnbindWriterState(IExportDeviceWriter writer)
        {
            writer.Update -= writer_Update;
            writer.ExportEnded -= writer_ExportEnded;
            writer.DisplayError -= writer_DisplayError;
        }

        /// <summary>
        /// Uses Invoke, not BeginInvoke, so the writer's thread waits until the DisplayError
        /// subscribers have run on the dispatcher thread.
        /// </summary>
        private void writer_DisplayError(object sender, DisplayErrorEventArgs e)
        {
            _dispatcher.Invoke(new Action(() =>
            {
                if (DisplayError != null)
                {
                    DisplayError(this, e);
                }
            }));
        }

        /// <summary>
        /// When called off the dispatcher thread, it re-enters itself there, so every state change
        /// below happens on that thread.
        /// </summary>
        private void writer_ExportEnded(object sender, ExportEndedEventArgs e)
        {
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(
                    new Action<object, ExportEndedEventArgs>(writer_ExportEnded),
                    sender, e
                );
                return;
            }
            // A sender that is not an IExportDeviceWriter is logged and ignored, and State stays
            // as it was.
            var writer = sender as IExportDeviceWriter;
            if (writer == null)
            {
                string message = "Internal error in writer_ExportEnded. " +
                                 "Writer cannot be null";
                ExportDebug.Write(ExportDebugLevel.Error, message);
                return;
            }
            UnbindWriterState(writer);

            // An unexpected state is only logged; progress is still cleared and State is still
            // reset to Ready below.
            if (State != BurnImageState.Burning && State != BurnImageState.CancellingBurn)
            {
                string message = string.Format("Internal error. State is {0}. Expected to be {1} or {2}",
                                               State, BurnImageState.Burning, BurnImageState.CancellingBurn);
                ExportDebug.Write(ExportDebugLevel.Error, message);
            }
            ProgressBurningDisk = 0.0d;
            ProgressStatus = String.Empty;

            // The prior state is captured before State returns to Ready because the outcome below
            // depends on it. A success after a confirmed cancel shows no finished message. A
            // failed export closes the dialog only if the user had cancelled and closing is
            // requested.
            bool isBurning = State == BurnImageState.Burning;
            bool isCancellingBurn = State == BurnImageState.CancellingBurn;
            State = BurnImageState.Ready;

            if (e.Succeed)
            {
                if (IsClosingDialogAfterBurningRequired)
                {
                    OnCloseDialogRequest();
                }

                if (isBurning)
                {
                    BraverenMessageBox.Show(
                        LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/BurnProcessFinishedMessage"),
                        LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Information"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }
            else
            {
                if (isCancellingBurn && IsClosingDialogAfterBurningRequired)
                {
                    OnCloseDialogRequest();
                }
            }
        }

        /// <summary>
        /// While cancelling, it sets CancelTransform and returns on the writer's thread without
        /// touching progress. Otherwise progress is applied on the dispatcher: Permille 735 gives a
        /// ProgressBurningDisk of 73.5, a percentage. ProgressBlinking is true only for the
        /// AschWaiting and AschFinalizing stages.
        /// </summary>
        private void writer_Update(object sender, UpdateEventArgs e)
        {
            if (State == BurnImageState.CancellingBurn)
            {
                e.CancelTransform = true;
                return;
            }

            _dispatcher.Invoke(new Action(() =>
            {
                ProgressBurningDisk = e.Permille / 10.0d;
                ProgressStatus = e.Text;
                ProgressBlinking = e.Stage == UpdateEventArgs.UpdateEventArgsStage.AschWaiting ||
                                   e.Stage == UpdateEventArgs.UpdateEventArgsStage.AschFinalizing;
            }));
        }

        private void _deviceAccess_StateChanged(object sender, EventArgs e)
        {
            // BeginInvoke queues the refresh without blocking the thread that raised StateChanged.
            // The _deviceAccess field, not the sender, is passed as the argument.
            _dispatcher.BeginInvoke((Action<IExportDeviceAccess>)(da =>
            {
                UpdateExportDeviceWriterList(da);
            }), _deviceAccess);
        }

        /// <summary>
        /// Rebuilds the array and resets the selection to the first writer, or to -1 when there is
        /// none, so an earlier choice is not kept across device changes.
        /// </summary>
        private void UpdateExportDeviceWriterList(IExportDeviceAccess da)
        {
            ExportDeviceWriterList = da.DeviceWriters.ToArray();
            SelectedExportDeviceWriterIndex = ExportDeviceWriterList.Length > 0 ? 0 : -1;
        }

        /// <summary>
        /// Checks paths only for VideoTs: the first path must be a VIDEO_TS or BDMV folder, or a
        /// modal message appears and false is returned. A null or empty list also returns false,
        /// without a message. Other types accept any result.
        /// </summary>
        private bool PathValidation(List<String> paths)
        {
            if(BurnImageType == BurnImageType.VideoTs)
            {
                bool result = false;
                if(paths != null && paths.Count > 0)
                {
                    result = ExportUtils.IsVideoTSFolder(paths[0]) || ExportUtils.IsBDMVFolder(paths[0]);
                    if (!result)
                    {
                        _errorHandler.ReportModalError(null,
                                                       "Export",
                                                       LocalizationHelper.GetString(
                                                           "Braveren.NGStudio.EditorComponents.Export/VideoTSMessage"),
                                                       LocalizationHelper.GetString(
                                                           "Braveren.NGStudio.EditorComponents.Export/Information"));
                    }
                }
                return result;
            }
            return true;
        }
        #endregion
    }
}
