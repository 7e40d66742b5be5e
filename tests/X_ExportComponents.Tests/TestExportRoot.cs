using System;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.StandIn;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.Api;
using Braveren.NGStudio.EditorComponents.Export.ExportDVD;
using Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat;
using Braveren.PinnacleServices;
using Braveren.PinnacleServices.Commands.Export;

namespace Braveren.NGStudio.EditorComponents.Export.Tests
{
	/// <summary>
	/// Root of the format and disc models as ExportModel joins them (ExportModel needs Windows): a movie's export collection
	/// document, its commands through a command sequence, ExportDocumentChanged queued after each change. As in ExportModel,
	/// the collection is there from InitializeDocument on (commands before it are dropped).
	/// </summary>
	internal class TestExportRoot : Model, IExportModel
	{
		private readonly StandInDocument _document;
		private readonly ICommandSequence _sequence;
		/// <summary>
		/// Gates ExportCollection. Until InitializeDocument sets it, ExportCollection is null and
		/// Execute drops every command.
		/// </summary>
		private bool _documentInitialized;

		public TestExportRoot(int seconds)
		{
			// Seconds become MTime ticks; for example, 60 gives 60 × TicksPerSecond.
			StandInDocument movie = StandInHost.DocumentManager.CreateMovieDocument("Movie.axp", new MTime(seconds * MTime.TicksPerSecond));
			_document = (StandInDocument)StandInHost.DocumentManager.GetDocument(StandInHost.DocumentManager.NewExportCollectionDocument(movie.DocumentId, null));
			_sequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence(_document.Context, "Export");
			Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
			// The dispatcher is captured here, so the event is queued on the constructing thread
			// even if Changed fires on another thread.
			_document.Changed += (sender, e) => dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => ExportDocumentChanged?.Invoke(this, EventArgs.Empty)));
			AddNestedModel(ExportTypeSelectorModel = new ExportTypeSelector.ExportTypeSelectorModel());
			AddNestedModel(ExportFormatModel = new Settings.ExportFormat.ExportFormatModel());
			AddNestedModel(ExportDVDModel = new ExportDVD.ExportDVDModel());
		}

		/// <summary>An initialized root, then its document, with the DVD export type chosen (the format model then selects its default format), as ExportTool.Open does.</summary>
		public static TestExportRoot Create(int seconds)
		{
			// Published first, so it is registered before the root and its nested models are
			// created or initialized.
			PublicInterface.Publish<IExportSettingsManager>(new ExportSettingsStorage.ExportSettingsManager());
			TestExportRoot root = new TestExportRoot(seconds);
			root.Initialize(new MVCInfo());
			root.InitializeDocument(null);
			root.ExportTypeSelectorModel.TargetType = ExporterDefines.DvdTargetGuid;
			// Runs the ExportDocumentChanged notifications queued by choosing the target type
			// before the root is handed out.
			Pump();
			return root;
		}

		/// <summary>
		/// Unlike ExportCollection, this ignores _documentInitialized, so tests can inspect the
		/// collection at any time.
		/// </summary>
		public StandInExportCollection Collection => (StandInExportCollection)_document.RootObject;

		public IExportCollection ExportCollection => _documentInitialized ? Collection : null;
		public IExportFormatModel ExportFormatModel { get; }
		public IExportDVDModel ExportDVDModel { get; }
		public ExportTypeSelector.IExportTypeSelectorModel ExportTypeSelectorModel { get; }
		public event EventHandler ExportDocumentChanged;

		/// <summary>Runs the queued dispatcher operations.</summary>
		public static void Pump()
		{
			DispatcherFrame frame = new DispatcherFrame();
			// Background ranks below Normal. The frame therefore ends only after pending Normal
			// operations, such as the queued ExportDocumentChanged events, have run.
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
			// PushFrame runs a nested message loop until the queued action clears Continue.
			Dispatcher.PushFrame(frame);
		}

		private void Execute<T>(Action<T> set) where T : class, IExportCollectionCommand
		{
			if (ExportCollection == null)
				return;
			T command = PublicInterface.Get<ICommandRegistry>().CreateCommand<T>();
			// Binds the command to this root's collection by its object id.
			command.SetExportCollection(Collection.ObjectId);
			set(command);
			// A timeout of 0 means that if the context cannot be locked at once, the command is
			// dropped without error.
			if (_sequence.TryLockContext(command, 0))
				_sequence.Execute(command);
		}

		public void ExecuteApplyPresetCommand(IOperatorPreset preset) => Execute<IExportApplyPresetCommand>(c => c.Preset = preset);
		public void ExecuteSelectTransformerCommand(OperatorId operatorId) => Execute<IExportSelectTransformerCommand>(c => c.Theme = operatorId);
		public void ExecuteInterpolationCommand(OperatorInterpolationAction[] actions, bool commit, ref bool modifiedByValidation)
		{
			modifiedByValidation = false;
			// Only uncommitted steps are executed; a commit call runs nothing and still reports no
			// change by validation.
			if (!commit)
				Execute<IExportInterpolationCommand>(c => c.SetActions(actions));
		}

		/// <summary>Hands the export collection to the models and the renderer (the source is the movie given to the constructor).</summary>
		public void InitializeDocument(IDocument source)
		{
			// The flag is set before the renderer service gets the document id.
			_documentInitialized = true;
			PublicInterface.Get<ITransformerService>().SetDocument(_document.DocumentId);
		}

		// not read by the models
		public void ExecuteApplyParameterSetCommand(string parameterSet) { }
		public void ExecuteSelectMarkInOutCommand(MTime markIn, MTime markOut) { }
		public void OpenExplorer() { }
		public void OpenMediaPlayer() { }
		public void OpenQuickTimePlayer() { }
		public void OpenWebBrowser() { }
		public void BurnImage() { }
		public bool IsDVDProject => false;
		public string ProjectName => null;
		public string ExportDirectory => null;
		public string DefaultProjectName => null;
		public string SourceName => null;
		public VideoFormat ExportVideoFormat => new VideoFormat();
		public ExportFileStreams ExportFileStream => ExportFileStreams.VideoAndAudio;
		public Settings.TargetDrive.ITargetDriveModel TargetDriveModel => null;
		public ExportStateManager ExportStateManager => null;
		public ExportControlPanel.IExportControlPanelModel ControlPanelModel => null;
		public ExportProgress.IExportProgressModel ProgressModel => null;
		public VideoPreview.IVideoPreviewModel VideoPreviewModel => null;
		public DispatcherOperation DocumentUpdateOperation => null;
		public IExportSettingsManager ExportSettingsManager => null;
		/// <summary>
		/// The empty accessors drop all subscriptions, so the event is never raised.
		/// </summary>
		public event EventHandlerT<string> ShowMessage { add { } remove { } }
	}
}
