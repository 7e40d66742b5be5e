/*
 * Drives an editor's export workflow: it creates a working export document from a source document,
 * keeps nested models for target type, format, drive, preview, progress, DVD and control panel in
 * step with one another, and sends user choices to the export collection as commands. Initialize
 * must run before InitializeDocument, because InitializeDocument uses the document manager and
 * command sequence manager that Initialize looks up. Changes to the export document are marshalled
 * to the model's dispatcher thread, re-read into cached fields, and announced through
 * ExportDocumentChanged. The export state manager is shared by several handlers: document
 * refreshes are skipped while an export runs, and low disc space or an out-of-memory flush stops a
 * running export.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.Api;
using Braveren.NGStudio.Api.Export;
using Braveren.NGStudio.EditorComponents.Export.ExportControlPanel;
using Braveren.NGStudio.EditorComponents.Export.ExportDVD;
using Braveren.NGStudio.EditorComponents.Export.ExportProgress;
using Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector;
using Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat;
using Braveren.NGStudio.EditorComponents.Export.Settings.PresetFormat;
using Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive;
using Braveren.NGStudio.EditorComponents.Export.Settings.TriggerAction;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.NGStudio.EditorComponents.Export.VideoPreview;
using Braveren.NGStudio.JohanssonTools;
using Braveren.PinnacleServices;
using Braveren.PinnacleServices.Commands.Export;

namespace Braveren.NGStudio.EditorComponents.Export {
  /// <summary>
  /// Export module model
  /// </summary>
  public class ExportModel : Model, IExportModel {
    #region Properties

    /// <summary>
    /// Export collection
    /// </summary>
    public IExportCollection ExportCollection {
      // The collection is resolved lazily from the export document's root object and then cached.
      // InitializeDocument clears the cache, and UpdateExportDocument replaces it, so the value
      // always follows the current document.
      get {
        // Before InitializeDocument has run there is no document, so the getter returns null and
        // callers must allow for that.
        if (_exportDocument != null && _exportCollection == null) {
          _exportCollection = _exportDocument.GetObject(_exportDocument.RootObjectId).As<IExportCollection>();
        }

        return _exportCollection;
      }
    }

    /// <summary>
    /// Format of exporting video
    /// </summary>
    public VideoFormat ExportVideoFormat {
      // Video format of exporting collection
      get { return _exportVideoFormat; }
    }

    /// <summary>
    /// Export DVD data
    /// </summary>
    public IExportDVDModel ExportDVDModel {
      // Null until Initialize has created the nested DVD model.
      get { return _exportDVDModel; }
    }

    /// <summary>
    /// Format model
    /// </summary>
    public IExportFormatModel ExportFormatModel {
      // Null until Initialize has created the nested format model; its SelectedTransformer changes
      // are watched by this model.
      get { return _exportFormatModel; }
    }

    /// <summary>
    /// Target drive model
    /// </summary>
    public ITargetDriveModel TargetDriveModel {
      // Null until Initialize runs; its NoSpace changes can stop a running export.
      get { return _targetDriveModel; }
    }

    /// <summary>
    /// Selected target type
    /// </summary>
    public IExportTypeSelectorModel ExportTypeSelectorModel {
      // Null until Initialize runs; its TargetType changes reconfigure the drive and format models
      // in OnExportTypeSelectorModelPropertyChanged.
      get { return _exportTypeSelectorModel; }
    }

    //作用： 获取export的状态
    /// <summary>
    /// Export state - export, stop, finish, etc
    /// </summary>
    public ExportStateManager ExportStateManager {
      // Created and initialized in Initialize and deinitialized in Shutdown, so it is null before
      // the first and must not be used after the second.
      get { return _exportStateManager; }
    }

    /// <summary>
    /// Export file stream
    /// </summary>
    public ExportFileStreams ExportFileStream {
      // Set to VideoAndAudio on every document refresh, then overwritten by the file-streams
      // parameter when the collection has one.
      get { return _exportFileStream; }
    }

    /// <summary>
    /// Control Panel model
    /// Buttons on the bottom line
    /// </summary>
    public IExportControlPanelModel ControlPanelModel {
      // The target file and folder paths read by OpenExplorer, OpenMediaPlayer,
      // OpenQuickTimePlayer and BurnImage come from this model.
      get { return this._controlPanelModel; }
    }

    /// <summary>
    /// Progress bar model
    /// </summary>
    public IExportProgressModel ProgressModel {
      // Besides progress, this model holds the upload link that OpenWebBrowser opens.
      get { return this._progressModel; }
    }

    /// <summary>
    /// Video preview model
    /// </summary>
    public IVideoPreviewModel VideoPreviewModel {
      // Initialize uses its PreviewMediaPlayerModel after base initialization to switch mark
      // in/out on or off.
      get { return this._videoPreviewModel; }
    }

    /// <summary>
    /// Gets export file stream
    /// </summary>
    /// <returns></returns>
    public ExportFileStreams GetExportFileStream() {
      // Returns the same cached value as the ExportFileStream property, so both reflect the last
      // document refresh.
      return this._exportFileStream;
    }

    /// <summary>
    /// Export dialog description
    /// </summary>
    public string Description {
      // A fixed, unlocalized label, unlike the project name strings below.
      get { return "Export model"; }
    }

    /// <summary>
    /// Project name string
    /// </summary>
    public string ProjectName {
      // Starts as the localized default name and is replaced only when the source document has a
      // file name.
      get { return _projectName; }
    }

    /// <summary>
    /// Source name string
    /// </summary>
    public string SourceName {
      // Matches ProjectName when the source has a file name; otherwise it takes the root object's
      // name if that name is non-empty.
      get { return _sourceName; }
    }

    /// <summary>
    /// Looked up in Initialize; Initialize throws if it is missing, so after a successful
    /// Initialize this is never null.
    /// </summary>
    public IExportSettingsManager ExportSettingsManager {
      get { return _exportSettingsManager; }
    }

    /// <summary>
    /// Export folder which depends on project name
    /// and optionally dvd disc name
    /// </summary>
    public string ExportDirectory {
      // For DVD targets the disc name is appended so that separate discs of one project go to
      // separate folders, for example project "Holiday" with disc "Disc1" gives "Holiday - Disc1".
      // Any other target uses the project name alone.
      get {
        string directory = ProjectName;
        // Both nested models are null before Initialize, and in that case the plain project name
        // is returned.
        if (_exportTypeSelectorModel != null
            && _exportDVDModel != null
            && _exportTypeSelectorModel.TargetType == ExporterDefines.DvdTargetGuid) {
          directory = string.Format(@"{0} - {1}", ProjectName, _exportDVDModel.DiscName);
        }

        return directory;
      }
    }

    /// <summary>
    /// Is export project DVD
    /// </summary>
    public bool IsDVDProject {
      get { return _isDVDProject; }
    }

    /// <summary>
    /// Looked up afresh on every read, so it follows the current localization even after
    /// _projectName has been replaced.
    /// </summary>
    public string DefaultProjectName {
      get { return LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/ProjectName"); }
    }

    /// <summary>
    /// Gets document update operation
    /// </summary>
    public DispatcherOperation DocumentUpdateOperation {
      // Holds the latest queued call to UpdateExportDocument; OnExportDocumentChanged waits on it
      // before queuing the next one.
      get { return _documentUpdateOperation; }
    }

    #endregion

    #region Events

    /// <summary>
    /// The event is raised when export document has been changed
    /// </summary>
    public event EventHandler ExportDocumentChanged;

    /// <summary>
    /// Use to prompt errors and etc to the user
    /// when not suspended
    /// </summary>
    public event EventHandlerT<string> ShowMessage;

    #endregion

    #region Members

    /// <summary>
    /// Project name
    /// </summary>
    private string _projectName = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/ProjectName");

    /// <summary>
    /// Source name
    /// </summary>
    private string _sourceName = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/ProjectName");

    /// <summary>
    /// Document that is used to export
    /// </summary>
    private IDocument _exportDocument;

    /// <summary>
    /// Command sequence that is use to export
    /// </summary>
    private ICommandSequence _exportCommandSequence;

    /// <summary>
    /// Export collection
    /// </summary>
    private IExportCollection _exportCollection;

    /// <summary>
    /// Export file streams
    /// </summary>
    private ExportFileStreams _exportFileStream;

    /// <summary>
    /// Format of exporting video
    /// </summary>
    private VideoFormat _exportVideoFormat;

    /// <summary>
    /// Values Settings Manager
    /// </summary>
    private IExportSettingsManager _exportSettingsManager;

    /// <summary>
    /// State machine of export
    /// </summary>
    private ExportStateManager _exportStateManager;

    /// <summary>
    /// Stored export model's dispatcher
    /// </summary>
    private Dispatcher _dispatcher;

    /// <summary>
    /// Transformer service
    /// </summary>
    private ITransformerService _transformerService;

    /// <summary>
    /// Document manager service
    /// </summary>
    private IDocumentManager _documentManager;

    /// <summary>
    /// Export module manager service
    /// </summary>
    private IExportModuleManager _exportModuleManager;

    /// <summary>
    /// Command registry service
    /// </summary>
    private ICommandRegistry _comRegistry;

    /// <summary>
    /// Command sequence manager service
    /// </summary>
    private ICommandSequenceManager _comSeqManager;

    /// <summary>
    /// PixieHandler Service
    /// </summary>
    private IPixieHandler _pixieHandler;

    /// <summary>
    /// Control panel model
    /// </summary>
    private IExportControlPanelModel _controlPanelModel;

    /// <summary>
    /// Type selector model
    /// </summary>
    private IExportTypeSelectorModel _exportTypeSelectorModel;

    /// <summary>
    /// Target drive model
    /// </summary>
    private ITargetDriveModel _targetDriveModel;

    /// <summary>
    /// Export dvd model
    /// </summary>
    private IExportDVDModel _exportDVDModel;

    /// <summary>
    /// Export format model
    /// </summary>
    private IExportFormatModel _exportFormatModel;

    /// <summary>
    /// Progress model
    /// </summary>
    private IExportProgressModel _progressModel;

    /// <summary>
    /// Video preview model
    /// </summary>
    private IVideoPreviewModel _videoPreviewModel;

    /// <summary>
    /// Document update operation
    /// </summary>
    private DispatcherOperation _documentUpdateOperation;

    /// <summary>
    /// Trigger action model
    /// </summary>
    private ITriggerActionModel _triggerActionModel;

    /// <summary>
    /// Is export project DVD
    /// </summary>
    private bool _isDVDProject = false;

    /// <summary>
    /// Real media operator id
    /// </summary>
    private static Guid _RealMediaGuid = new Guid("1b25c2da-27bb-4804-9655-425b9496e60d");

    /// <summary>
    /// Flash Video operator id
    /// </summary>
    private static Guid _FlashVideoGuid = new Guid("7a9fa982-d489-4e2d-9e61-1ca7ccffe5f6");

    /// <summary>
    /// Parameter _id of Database export
    /// </summary>
    private const int EXPORTER_PARAM_ID_FILE_STREAMS = 90;

    /// <summary>
    /// Parameter _id of Database export
    /// </summary>
    private const int EXPORTER_PARAM_ID_PARTNER_URL = 3000;

    /// <summary>
    /// Public and static, so every instance and any outside code share one flag; when it is true,
    /// ExecuteApplyPresetCommand fills a "NULL" preset from SmartParseDll instead of the static
    /// defaults below.
    /// </summary>
    public static bool judgeSmartFlag = false;

    /// <summary>
    /// Fallback values written into a "NULL" preset when judgeSmartFlag is false; they are static
    /// and mutable, so any change applies to all instances.
    /// </summary>
    private static int mVideoWidth = 1280;
    private static int mVideoHeight = 720;
    private static int mVideoType = 5;
    private static int mVideoBitRate = 6000000;
    private static double mVideoFps = 29.97;
    #endregion

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public ExportModel() {
      // Get transformer service
      var transformerService = PublicInterface.Get<ITransformerService>();
      // Construction fails outright without the transformer service, because InitializeDocument,
      // Initialize and Shutdown all use it.
      if (transformerService == null) {
        throw new InvalidOperationException("Can not find transformer service");
      }

      _transformerService = transformerService;
      // Captures the creating thread's dispatcher; later, document refreshes and user messages
      // raised on other threads are posted back to this thread.
      _dispatcher = Dispatcher.CurrentDispatcher;
    }

    #endregion

    #region Design patterns : Observer implementation

    /// <summary>
    /// This method is called after export document has been initialized
    /// </summary>
    /// <param name="source"></param>
    public void InitializeDocument(IDocument source) {
      // A null source is rejected before any existing document is released, so the previous export
      // document stays attached.
      if (source == null) {
        throw new InvalidOperationException("Source is null");
      }

      // When the model is re-pointed at a new source, the old document's handler is removed and
      // the cached collection is cleared, so the lazy ExportCollection getter resolves from the
      // new document.
      if (_exportDocument != null) {
        _exportDocument.Changed -= OnExportDocumentChanged;
        _exportDocument = null;
        _exportCollection = null;
      }

      // Needs _documentManager from Initialize; if InitializeDocument is called first, this line
      // fails with a null reference.
      var exportDocumentId = _documentManager.NewExportCollectionDocument(source.DocumentId, null);
      _exportDocument = _documentManager.GetDocument(exportDocumentId);
      // The export video format is taken from the source's video info at time zero; if no source
      // can be resolved, the previous format is kept.
      ISource resolution = ExportUtils.GetSource(source);
      if (resolution != null) {
        VideoSourceInfo videoSourceInfo;
        resolution.GetVideoSourceInfo(new MTime(0), out videoSourceInfo);
        _exportVideoFormat = videoSourceInfo.VideoFormat;
      }

      // The handler is attached only after the new document is in place, so refreshes are never
      // raised against a half-built state.
      _exportDocument.Changed += OnExportDocumentChanged;

      IObjectSnapshot snapshot = source.GetObject(source.RootObjectId);
      // The root object is checked for the DVD project interface; a missing root object counts as
      // not a DVD project.
      _isDVDProject = (snapshot != null) && snapshot.Is<IDVDProject>();
      // A file named "Holiday.prj" gives "Holiday" for both names. Unsaved sources keep the
      // default project name, and only the source name may take the root object's name.
      if (!string.IsNullOrEmpty(source.FileName)) {
        _projectName = Path.GetFileNameWithoutExtension(source.FileName);
        _sourceName = _projectName;
      }
      else {
        IObjectSnapshot rootObject = source.GetObject(source.RootObjectId);
        if (rootObject != null)
          if (!string.IsNullOrEmpty(rootObject.Name)) {
            _sourceName = rootObject.Name;
          }
      }

      // Every later Execute*Command method runs through this sequence, so none of them can be used
      // before a document has been initialized.
      _exportCommandSequence = _comSeqManager.CreateCommandSequence(_exportDocument.Context, "ExportCollection Sequence");

      // A failed bind is fatal, but by this point the new document, handler and command sequence
      // have already been stored.
      if(_transformerService.SetDocument(_exportDocument.DocumentId) == false) {
        throw new InvalidOperationException("Can't set document into transformer service");
      }
    }

    /// <summary>
    /// Initializes model
    /// </summary>
    /// <param name="info"></param>
    public override void Initialize(MVCInfo info) {
      // Each step is wrapped in a disposable GBMess scope named after that step, so each using
      // block covers one step of initialization.
      using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize")) {
        // The target type is cleared here and is not set anywhere in this class.
        _transformerService.TargetEngine = ExporterDefines.EngineGuid;
        _transformerService.TargetType = Guid.Empty;

        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.PixieHandler")) {
          // Required: Initialize uses it for mark in/out, and feature activation queries depend on
          // it.
          _pixieHandler = PublicInterface.Get<IPixieHandler>();
          if (_pixieHandler == null) {
            throw new InvalidOperationException("Cannot get Pixie Handler");
          }
        }
 
        #region nested models

        // Control panel (Export button, Export to button, Open file explorer ...)
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.PanelModel")) {
          // Only this nested model and the service lookups are null-checked; the other models are
          // used without a check.
          _controlPanelModel = ClassTypeImplementingInterface.CreateInstance<IExportControlPanelModel>();
          if (_controlPanelModel == null) {
            throw new InvalidOperationException("Can not get control panel model");
          }
          AddNestedModel(_controlPanelModel);
        }

        // Export type model
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.TypeSelectorModel")) {
          _exportTypeSelectorModel = ClassTypeImplementingInterface.CreateInstance<IExportTypeSelectorModel>();
          AddNestedModel(_exportTypeSelectorModel);
          // The handler reads _targetDriveModel and _exportFormatModel. Both are created further
          // down, so a TargetType change raised during this setup would reach them while they are
          // still null.
          _exportTypeSelectorModel.PropertyChanged += OnExportTypeSelectorModelPropertyChanged;
        }

        // Format model
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.FormatModel")) {
          _exportFormatModel = ClassTypeImplementingInterface.CreateInstance<IExportFormatModel>();
          AddNestedModel(_exportFormatModel);
          _exportFormatModel.PropertyChanged += OnExportFormatModelPropertyChanged;
        }

        // Target disc model
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.TargetDriveModel")) {
          _targetDriveModel = ClassTypeImplementingInterface.CreateInstance<ITargetDriveModel>();
          // Unlike the other models, the handler is attached before AddNestedModel, so a NoSpace
          // change raised during registration already reaches OnTargetDriveModelPropertyChanged.
          _targetDriveModel.PropertyChanged += OnTargetDriveModelPropertyChanged;
          AddNestedModel(_targetDriveModel);
        }

        // Video preview model
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.VideoPreviewModel")) {
          _videoPreviewModel = ClassTypeImplementingInterface.CreateInstance<IVideoPreviewModel>();
          AddNestedModel(_videoPreviewModel);
        }

        // Preset format model - selecting transformer setting from database
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.PresetFormatModel")) {
          // The preset format model is only registered as a nested model; no field keeps it, and
          // this class does not read it again.
          var presetFormatModel = ClassTypeImplementingInterface.CreateInstance<IPresetFormatModel>(); //获取presetformatmodel的实例
          AddNestedModel(presetFormatModel);
        }

        // Trigger action model - will we move target object into the Pinnacle Media Manager, etc.
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.TriggerActionModel")) {
          _triggerActionModel = ClassTypeImplementingInterface.CreateInstance<ITriggerActionModel>();
          AddNestedModel(_triggerActionModel);
        }

        // Progress bar model
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.ProgressModel")) {
          _progressModel = ClassTypeImplementingInterface.CreateInstance<IExportProgressModel>();
          AddNestedModel(_progressModel);
        }

        // Export DVD model
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.DVDModel")) {
          _exportDVDModel = ClassTypeImplementingInterface.CreateInstance<IExportDVDModel>();
          AddNestedModel(_exportDVDModel);
        }

        #endregion

        // Document manager
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.DocumentManager")) {
          _documentManager = PublicInterface.Get<IDocumentManager>();
          if (_documentManager == null) {
            throw new InvalidOperationException("Can not get document manager");
          }
        }

        // Command registry
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.CommandRegistry")) {
          ICommandRegistry reg = PublicInterface.Get<ICommandRegistry>();
          if (reg == null) {
            throw new InvalidOperationException("Can not get command registry");
          }

          _comRegistry = reg;
        }

        // Command sequence manager
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.CommandSequenceManager")) {
          ICommandSequenceManager seqManager = PublicInterface.Get<ICommandSequenceManager>();
          if (seqManager == null) {
            throw new InvalidOperationException("Can not get command sequence manager");
          }

          _comSeqManager = seqManager;
        }

        // Export settings manager
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.ExportSettingsManager")) {
          _exportSettingsManager = PublicInterface.Get<IExportSettingsManager>();
          if (_exportSettingsManager == null) {
            throw new InvalidOperationException("Can't get Settings");
          }
        }

        // Export module manager
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.ModuleManager")) {
          _exportModuleManager = PublicInterface.Get<IExportModuleManager>(); //获取exportmodulemanager
          if (_exportModuleManager == null) {
            throw new InvalidOperationException("Can not get export module manager");
          }

          // From here on the export module manager asks this model whether each feature is active;
          // Shutdown removes the handler.
          _exportModuleManager.FeatureActivation += OnExportModuleManagerFeatureActivation;
        }

        // Export state manager
        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "ExportModel.Initialize.StateManager")) {
          // Create state manager
          _exportStateManager = new ExportStateManager();
          // The state manager is created after every nested model, so handlers that read its State
          // must not run during the steps above.
          _exportStateManager.Initialization();
        }

        // Flush cache event
        PublicEvent.Attach<FlushCache>(OnFlushCache);

        // Initialize base
        base.Initialize(info);

        // we should set active state for any IMarkInOut after MediaPlayerModel initialization
        if (_videoPreviewModel.PreviewMediaPlayerModel != null) {
          // Set after base.Initialize, because the preview's media player model is only available
          // after base initialization; mark in/out follows whether the FEATURE_ID_NGS feature is
          // enabled.
          _videoPreviewModel.PreviewMediaPlayerModel.EnableMarkInOut =
                  _pixieHandler.IsFeatureEnabled(PixieFeatureenum.FEATURE_ID_NGS);
        }
      }
    }

    /// <summary>
    /// Deinitialize object
    /// </summary>
    /// <returns></returns>
    public override bool Shutdown() {
      // Mem debug stuff
      MemDebug.ShouldCollect(this, "Export", "Model");

      // Cleanup
      _exportStateManager.DeInitialization();

      // Resets any export manager state held by the transformer service, so a later export starts
      // fresh.
      IExportManagerState exportManagerState = _transformerService.Get(typeof(IExportManagerState)) as IExportManagerState;
      if (exportManagerState != null) {
        exportManagerState.ResetState();
      }

      // Clears the engine and type set in Initialize, so the shared transformer service does not
      // keep this module's target.
      _transformerService.TargetEngine = Guid.Empty;
      _transformerService.TargetType = Guid.Empty;

      // Detach all events
      _exportFormatModel.PropertyChanged -= OnExportFormatModelPropertyChanged;
      // Every handler attached in Initialize and InitializeDocument is removed here, so the shared
      // services and nested models no longer call back into this model.
      _exportModuleManager.FeatureActivation -= OnExportModuleManagerFeatureActivation;
      _exportTypeSelectorModel.PropertyChanged -= OnExportTypeSelectorModelPropertyChanged;
      _targetDriveModel.PropertyChanged -= OnTargetDriveModelPropertyChanged;
      _exportDocument.Changed -= OnExportDocumentChanged;
      PublicEvent.Detach<FlushCache>(OnFlushCache);

      // The base shutdown runs last, after this model's own handlers are gone.
      return base.Shutdown();
    }

    #endregion


    #region WPF callbacks
    /// <summary>
    /// Stops exporting when the target drive runs low on space
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnTargetDriveModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Only the NoSpace notification is handled, and only when the drive model reports low space.
      if (e.PropertyName == "NoSpace")
      {
        if (_targetDriveModel.LowDiscSpace)
        {
          // An idle, finished or stopped export is left alone; only a running one is stopped and
          // reported.
          if (_exportStateManager.State == ExportState.Running) //if exporting
          {
            // Stop exporting
            _exportStateManager.Stop();
            // The message is posted rather than raised directly, so subscribers run on the model's
            // dispatcher thread after this handler returns.
            _dispatcher.BeginInvoke(new Action(() =>
              {
                // The delegate is copied to a local first, so a subscriber that detaches between
                // the null check and the call cannot cause a null call.
                var handler = ShowMessage;
                if (handler != null)
                  handler(LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/NotEnoughSpaceMessage2"));

              }));
          }
        }
      }
    }

    #endregion

    #region IExportModel interface members 成员实现

    /// <summary>
    /// Does nothing when the last target file does not exist, for example before any export or
    /// after the file was deleted.
    /// </summary>
    public void OpenExplorer()
    {
      if (File.Exists(this._controlPanelModel.TargetFilePath))
      {
        ExportUtils.ShowInExplorer(this._controlPanelModel.TargetFilePath);
      }
       
    }

    /// <summary>
    /// Like OpenExplorer, this acts only on an existing target file.
    /// </summary>
    public void OpenMediaPlayer()
    {
      if (File.Exists(this._controlPanelModel.TargetFilePath))
      {
        PlayerHelper.OpenWMP(this._controlPanelModel.TargetFilePath);
      }
            
    }

    /// <summary>
    /// Guarded the same way as OpenMediaPlayer.
    /// </summary>
    public void OpenQuickTimePlayer()
    {
      if (File.Exists(this._controlPanelModel.TargetFilePath))
      {
        PlayerHelper.OpenQuickTimePlayer(this._controlPanelModel.TargetFilePath);
      }
    }
    
    /// <summary>
    /// The upload link is handed to the shell to open; nothing happens until a web export has
    /// produced a link.
    /// </summary>
    public void OpenWebBrowser()
    {
      if (this.ProgressModel != null && !string.IsNullOrEmpty(this.ProgressModel.LinkToUploadedFile))
      {
        Process.Start(new ProcessStartInfo(this.ProgressModel.LinkToUploadedFile));
      }
    }

    /// <summary>
    /// Chooses what to burn from the last export result. For a folder result it looks for an
    /// existing VIDEO_TS folder first and then a BDMV folder; for a file result it uses the target
    /// file. It then passes the list and burn type to the export tool.
    /// </summary>
    public void BurnImage()
    {
      IList<string> pathList = new List<String>();
      // DataDisk is the fallback. If nothing is found, the tool still gets an empty path list with
      // this type.
      BurnImageType burnType = BurnImageType.DataDisk;
      // The tool comes from a service lookup; if it is missing, the call at the end is skipped
      // without notice.
      IExportTool exportHelper = PublicInterface.Get<IExportTool>();

      string targetPath_ts = null;
      string targetPath_bd = null;
      // The 64-bit branch joins folder and directory with a single backslash in both cases:
      // "D:\Video\" and "D:\Video" with directory "Holiday" both give "D:\Video\Holiday\VIDEO_TS".
      if (System.Environment.Is64BitProcess)
      {
        string path = this._controlPanelModel.TargetVideoFolderPath;
        if (path.EndsWith("\\"))
        {
          targetPath_ts = string.Format(@"{0}{1}\VIDEO_TS", path, this.ExportDirectory);
          targetPath_bd = string.Format(@"{0}{1}\BDMV", path, this.ExportDirectory);
        }
        else
        {
          targetPath_ts = string.Format(@"{0}\{1}\VIDEO_TS", path, this.ExportDirectory);
          targetPath_bd = string.Format(@"{0}\{1}\BDMV", path, this.ExportDirectory);
        }
      }
      else
      {
        // This branch always inserts a separator, whatever the folder path ends with.
        targetPath_ts = string.Format(@"{0}\{1}\VIDEO_TS", this._controlPanelModel.TargetVideoFolderPath, this.ExportDirectory);
        targetPath_bd = string.Format(@"{0}\{1}\BDMV", this._controlPanelModel.TargetVideoFolderPath, this.ExportDirectory);
      }  

      // Only Folder and File results choose a path; any other result leaves the list empty.
      if (this._controlPanelModel.LastExportResult == ExportResult.Folder)
      {
        // VIDEO_TS is checked first, so if both folders exist, VIDEO_TS wins with the VideoTs
        // type.
        if (System.IO.Directory.Exists(targetPath_ts))
        {
          pathList.Add(targetPath_ts); 
          burnType = BurnImageType.VideoTs;
        }
        else if( System.IO.Directory.Exists(targetPath_bd))
        {
          pathList.Add(targetPath_bd); 
          burnType = BurnImageType.DataDisk;
        }
      }
      else if (this._controlPanelModel.LastExportResult == ExportResult.File)
      {
        // The comparison is case-sensitive: "movie.iso" burns as Iso, while "movie.ISO" or any
        // other extension burns as DataDisk.
        if (File.Exists(this._controlPanelModel.TargetFilePath))
        {
          pathList.Add(this._controlPanelModel.TargetFilePath);
          burnType = Path.GetExtension(this._controlPanelModel.TargetFilePath) == ".iso" ? BurnImageType.Iso : BurnImageType.DataDisk;
        }
      }

      if (exportHelper != null)
        exportHelper.BurnDVD(pathList, burnType);
    }
    #endregion

    #region Observer Implement
    /// <summary>
    /// Flush cache event handler
    /// </summary>
    /// <param name="Hint"></param>
    private void OnFlushCache(object Hint) {
      // Only an "OOM" hint acts here; any other flush reason, or a null hint, is ignored.
      if (Hint != null && Hint.ToString() == "OOM") {
        // Running exports are stopped before the dialog, so the export does not go on while the
        // modal message is shown.
        if (_exportStateManager.State == ExportState.Running) { //if exporting
          _exportStateManager.Stop();
        }

        // The error handler is used without a null check, so this path relies on the service being
        // registered.
        IErrorHandler errorHandler = PublicInterface.Get<IErrorHandler>();

        // DVD targets get the disc wording and every other target gets the file wording; both
        // dialogs have the same title and an OK button.
        if (ExportTypeSelectorModel.TargetType == ExporterDefines.DvdTargetGuid)
          errorHandler.ReportModalError(null, "Export",
                                      string.Format(LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Error/OOMDisc")),
                                      LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Information"),
                                      ErrorModalOptions.OK);
        else
          errorHandler.ReportModalError(null, "Export",
                                      string.Format(LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Error/OOMFile")),
                                      LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Information"),
                                      ErrorModalOptions.OK);
      }
    }

    /// <summary>
    /// Handles property change on format model
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnExportFormatModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Runs only when the format model changes its selected transformer; the operator is read
      // from the transformer service's current transformer.
      if (e.PropertyName == "SelectedTransformer")
      {
        // The cast is to the concrete class because the database switch is not on the interface;
        // any other implementation is skipped.
        var model = _triggerActionModel as TriggerActionModel;
        if (model != null)
        {
          Guid transformerOperator = _transformerService.CurrentTransformer.Operator;
          // Adding to the database is disabled only for the two operator ids held in
          // _RealMediaGuid and _FlashVideoGuid; every other operator enables it.
          model.EnabledStateAddObjectIntoDatabase = (transformerOperator != _RealMediaGuid) && (transformerOperator != _FlashVideoGuid);
        }
      }
    }

    /// <summary>
    /// Export document changed - update model
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnExportDocumentChanged(object sender, DocumentChangedEventArgs e) {
      // Only Refresh changes trigger a reload; other change types are ignored here.
      if (e.ChangeType == DocumentChangeType.Refresh) {
        // A previous update still pending gets up to five seconds to finish before the next one is
        // queued; after that the new one is queued anyway and the old reference is dropped.
        if (_documentUpdateOperation != null && _documentUpdateOperation.Status != DispatcherOperationStatus.Completed) {
          _documentUpdateOperation.Wait(TimeSpan.FromSeconds(5));  // Wait for dispatcher operation completed
        }

        // The reload runs on the model's dispatcher, because the Changed event may come from
        // another thread and the nested models are bound to the UI.
        _documentUpdateOperation = _dispatcher.BeginInvoke(new ThreadStart(UpdateExportDocument));
      }

      return;
    }

    /// <summary>
    /// Set feature activation state depend on pixie -
    /// this event is called by export manager service
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnExportModuleManagerFeatureActivation(object sender, FeatureActivationEventArgs e) {
      // Feature ids from the export module manager are cast straight to the feature enum, so they
      // must share its numbering.
      e.Activated = _pixieHandler.IsFeatureEnabled((PixieFeatureenum)e.FeatureId);
    }

    /// <summary>
    /// Selector for type of export 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnExportTypeSelectorModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
      // Every other property of the type selector is ignored.
      if (e.PropertyName == "TargetType") {
        // Auto-naming is allowed only for file, device and MyDvd targets.
        _targetDriveModel.AllowAutonaming = _exportTypeSelectorModel.TargetType == ExporterDefines.FileTargetGuid
                                             || _exportTypeSelectorModel.TargetType
                                             == ExporterDefines.DeviceTargetGuid
                                             || _exportTypeSelectorModel.TargetType
                                             == ExporterDefines.MyDvdTargetGuid;
        // Estimated size is hidden for DVD and web targets and shown for every other type.
        _targetDriveModel.ShowEstimatedSize = (_exportTypeSelectorModel.TargetType != ExporterDefines.DvdTargetGuid)
                                               && (_exportTypeSelectorModel.TargetType
                                                   != ExporterDefines.WebTargetGuid);
        // Both models get the same flag, so the format and drive views agree on whether the target
        // is the web.
        _exportFormatModel.IsCloudExport = _exportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid;
        _targetDriveModel.IsCloudExport = _exportTypeSelectorModel.TargetType == ExporterDefines.WebTargetGuid;
      }
    }

    /// <summary>
    /// Read data from export document
    /// </summary>
    private void UpdateExportDocument() {
      // Refreshes that arrive during an export are dropped, not deferred; the cached collection
      // and stream type keep their values from before the export.
      if (_exportStateManager != null && _exportStateManager.State == ExportState.Running) {
        return; // Do not refresh document while it is exporting
      }

      // The document is refreshed before the collection is read again, so the root object reflects
      // the latest change.
      _exportDocument.Refresh();

      // Get export collection
      _exportCollection = _exportDocument.GetObject(_exportDocument.RootObjectId).As<IExportCollection>();
      // VideoAndAudio is the default whenever the collection, its parameter set or the stream
      // parameter is missing.
      _exportFileStream = ExportFileStreams.VideoAndAudio;
      // Get parameter set - export parameter set
      if (_exportCollection != null) {
        IOperatorProperty parameterSet = _exportCollection.ParameterSet;
        if (parameterSet != null) {
          try {
            // Zero is only a starting value; _exportFileStream changes only when the parameter
            // exists.
            int streamType = 0; // Transformation tool stream
            IParameter exportParameter = parameterSet.GetParameter(EXPORTER_PARAM_ID_FILE_STREAMS);
            if (exportParameter != null) { // Exporter tool stream
              TypedParameterValue<int> value =
                      (TypedParameterValue<int>)exportParameter.InterpolatedValue(MTime.Zero);
              streamType = value.Value;
              // The parameter's integer is cast to ExportFileStreams, so it must share that enum's
              // numbering. If the cast to TypedParameterValue<int> throws, the empty catch keeps
              // VideoAndAudio.
              _exportFileStream = (ExportFileStreams)streamType;
            }
          }
          catch (Exception) {}
        }
      }

      // Raise event
      if (ExportDocumentChanged != null) {
        // Raised on the dispatcher thread after the cached collection and stream type have been
        // updated, so listeners read fresh values.
        ExportDocumentChanged(this, EventArgs.Empty);
      }

      return;
    }

    #endregion

    #region Commands

    /// <summary>
    /// Executes interpolation command
    /// </summary>
    /// <param name="actions"></param>
    /// <param name="commit"></param>
    /// <param name="ModifiedByValidation"></param>
    public void ExecuteInterpolationCommand(OperatorInterpolationAction[] actions, bool commit, ref bool ModifiedByValidation) {
      // The out flag is cleared first, so every early return reports "not modified".
      ModifiedByValidation = false;
      // Commit calls do nothing here; only non-commit calls reach the command sequence.
      if (commit) {
        return;
      }

      // The command is skipped when there is no collection or parameter set, for example before
      // InitializeDocument.
      IExportCollection collection = ExportCollection;
      IOperatorProperty operatorProperty = collection != null ? collection.ParameterSet : null;

      if (collection != null && operatorProperty != null) {
        // Create interpolation command
        IExportInterpolationCommand command = _comRegistry.CreateCommand<IExportInterpolationCommand>();
        command.SetExportCollection(collection.ObjectId);
        command.SetActions(actions);
        command.EffectDuration = operatorProperty.Duration;

        // The command runs only if the sequence grants the lock; otherwise it is dropped, and
        // ModifiedByValidation stays false.
        if (_exportCommandSequence.TryLockContext(command, 0)) {
          _exportCommandSequence.Execute(command);
          ModifiedByValidation = command.ModifiedByValidation;
        }
      }

      return;
    }

    /// <summary>
    /// Executes apply preset command
    /// </summary>
    /// <param name="preset"></param>
    public void ExecuteApplyPresetCommand(IOperatorPreset preset) {
      try {
        // Each Preset element is checked; a preset named "NULL" has its Value elements overwritten
        // before the apply command is built.
        XmlNodeList nodeList = preset.XML.GetElementsByTagName("Preset");
        foreach (XmlElement node in nodeList) {
          // An element without a name attribute throws here and jumps to the catch, which skips
          // the rest of the loop.
          if (node.Attributes["name"].Value == "NULL") {
            // Smart mode queries SmartParseDll once per value: type 1 goes to id 0, type 2 to id
            // 1, type 0 to id 5, type 3 to id 61 and type 4 to id 30. The first four results are
            // truncated to int; the type 4 result is written as a double.
            if (judgeSmartFlag == true) {
              int type = 0;
              //width
              type = 1;
              // These lookups are not null-checked. A missing Value element throws, and the rest
              // of this branch, including SetCheckStatus(true), is skipped.
              int width = (int)SmartParseDll.GetVideoInfo((char)type);
              XmlElement widthElement = (XmlElement)preset.XML.SelectSingleNode("Preset/Value[@id='0']");
              widthElement.SetAttribute("value", width.ToString());

              //Height
              type = 2;
              int height = (int)SmartParseDll.GetVideoInfo((char)type);
              XmlElement heightElement = (XmlElement)preset.XML.SelectSingleNode("Preset/Value[@id='1']");
              heightElement.SetAttribute("value", height.ToString());

              //Bit Rate
              type = 0;
              int videoBitRate = (int)SmartParseDll.GetVideoInfo((char)type);
              XmlElement videoTypeElement = (XmlElement)preset.XML.SelectSingleNode("Preset/Value[@id='5']");
              videoTypeElement.SetAttribute("value", videoBitRate.ToString());

              //Video Fps
              type = 3;
              int videoFps = (int)SmartParseDll.GetVideoInfo((char)type);
              XmlElement bitRateElement = (XmlElement)preset.XML.SelectSingleNode("Preset/Value[@id='61']");
              bitRateElement.SetAttribute("value", videoFps.ToString());

              //Video BitRate
              type = 4;
              double videoFps1 = SmartParseDll.GetVideoInfo((char)type);
              XmlElement fpsElement = (XmlElement)preset.XML.SelectSingleNode("Preset/Value[@id='30']");
              fpsElement.SetAttribute("value", videoFps1.ToString());
              // The check status is set to true only on this path; every other path sets it to
              // false.
              BufferQueDll.SetCheckStatus(true);
            }
            else {
              // The fallback writes the static defaults: 1280 to id 0, 720 to id 1, 5 to id 5,
              // 6000000 to id 61 and 29.97 to id 30. Missing elements are skipped one by one.
              XmlElement widthElement = (XmlElement)preset.XML.SelectSingleNode("Preset/Value[@id='0']");
              if (widthElement != null) {
                widthElement.SetAttribute("value", mVideoWidth.ToString());
              }
              XmlElement heightElement = (XmlElement)preset.XML.SelectSingleNode("Preset/Value[@id='1']");
              if (heightElement != null) {
                heightElement.SetAttribute("value", mVideoHeight.ToString());
              }
              XmlElement videoTypeElement = (XmlElement)preset.XML.SelectSingleNode("Preset/Value[@id='5']");
              if (videoTypeElement != null) {
                videoTypeElement.SetAttribute("value", mVideoType.ToString());
              }
              XmlElement bitRateElement = (XmlElement)preset.XML.SelectSingleNode("Preset/Value[@id='61']");
              if (bitRateElement != null) {
                bitRateElement.SetAttribute("value", mVideoBitRate.ToString());
              }
              XmlElement fpsElement = (XmlElement)preset.XML.SelectSingleNode("Preset/Value[@id='30']");
              if (fpsElement != null) {
                fpsElement.SetAttribute("value", mVideoFps.ToString());
              }
              BufferQueDll.SetCheckStatus(false);
            }
          }
          else {
            // Non-"NULL" presets also reset the check status, so with several Preset elements the
            // last one decides the status.
            BufferQueDll.SetCheckStatus(false);
          }
        }
      }
      catch (Exception ex) {
        // Exceptions from the XML rewrite are swallowed, so the apply command below still runs
        // with whatever edits had already been made to the preset XML.
        ex.ToString();
      }
      // Create apply preset command
      IExportApplyPresetCommand command = _comRegistry.CreateCommand<IExportApplyPresetCommand>();

      // ExportCollection is not null-checked here, so this method needs an initialized export
      // document.
      IExportCollection collection = ExportCollection;
      command.SetExportCollection(collection.ObjectId);
      command.Preset = preset;

      // As with the other commands, the preset is applied only if the sequence grants the lock.
      if (_exportCommandSequence.TryLockContext(command, 0)) {
        _exportCommandSequence.Execute(command);
      }

      return;
    }

    /// <summary>
    /// Select specified parameter set
    /// </summary>
    /// <param name="parameterSet"></param>
    public void ExecuteApplyParameterSetCommand(string parameterSet) {
      // The parameter set is passed as a name string; nothing here checks that it exists.
      IExportApplyParameterSetCommand command = _comRegistry.CreateCommand<IExportApplyParameterSetCommand>();
      IExportCollection collection = ExportCollection;
      command.SetExportCollection(collection.ObjectId);
      command.ParameterSet = parameterSet;

      // Lock failure drops the command without any notice to the caller.
      if (_exportCommandSequence.TryLockContext(command, 0)) {
        _exportCommandSequence.Execute(command);
      }

      return;
    }

    /// <summary>
    /// Select Mark In and Out times
    /// </summary>
    /// <param name="markIn"></param>
    /// <param name="markOut"></param>
    public void ExecuteSelectMarkInOutCommand(MTime markIn, MTime markOut) {
      // The command is created up front but used only when a mark actually differs from the
      // collection's current values.
      IExportSelectMarkInOutCommand command = _comRegistry.CreateCommand<IExportSelectMarkInOutCommand>();
      IExportCollection collection = ExportCollection;
      // Calls that leave both marks unchanged send nothing to the command sequence.
      if (collection.MarkIn != markIn
          || collection.MarkOut != markOut) {
        command.SetExportCollection(collection.ObjectId);
        command.MarkIn = markIn;
        command.MarkOut = markOut;

        if (_exportCommandSequence.TryLockContext(command, 0)) {
          _exportCommandSequence.Execute(command);
        }
      }
    }

    /// <summary>
    /// Select transformer
    /// </summary>
    /// <param name="operatorId"></param>
    public void ExecuteSelectTransformerCommand(OperatorId operatorId) {
      // Selecting a transformer here changes the transformer service's current transformer
      // indirectly; OnExportFormatModelPropertyChanged reacts to the format model, not to this
      // call.
      IExportSelectTransformerCommand command = _comRegistry.CreateCommand<IExportSelectTransformerCommand>();
      IExportCollection collection = ExportCollection;
      command.SetExportCollection(collection.ObjectId);
      command.Theme = operatorId;

      // Executed only under the context lock; a refused lock leaves the previous transformer in
      // place.
      if (_exportCommandSequence.TryLockContext(command, 0)) {
        _exportCommandSequence.Execute(command);
      }
    }

    #endregion
  }
}
