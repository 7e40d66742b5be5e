/*
 * Tests of the export state machine on a 10 s movie rendered to a file. The constructor prepares
 * the export the way the dialog does: it creates the export collection, points the transformer
 * service at the file target and runs the select-transformer command through a command sequence.
 * It then initializes the manager and records each State change. The tests run Start, then wait or
 * stop. They check the recorded states, IsExportSucceed, the output file and how often the
 * transformer reported a finished render. Dispose stops the job and waits for Stopped before the
 * base class cleans up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.StandIn;
using Braveren.PinnacleServices;
using Braveren.PinnacleServices.Commands.Export;
using Xunit;

namespace Braveren.NGStudio.EditorComponents.Export.Tests
{
	/// <summary>The export job: the state machine driving the (stand-in) render of a 10 s movie to a file.</summary>
	public class ExportStateManagerTest : StandInHostTest
	{
		private readonly ITransformerService _transformer;
		private readonly ExportStateManager _manager = new ExportStateManager();
		private readonly List<ExportState> _states = new List<ExportState>();
		private readonly string _output;
		/// <summary>
		/// Counted with Interlocked, and _states is locked, because these handlers may run off the
		/// test thread.
		/// </summary>
		private int _finishedCount;

		public ExportStateManagerTest()
		{
			// The N format gives a Guid without dashes, so each test's output name is unique.
			_output = Path.Combine(TempFolder, "Movie_" + Guid.NewGuid().ToString("N") + ".tmp");
			_transformer = PublicInterface.Get<ITransformerService>();
			_transformer.TransformationFinished += (s, e) => Interlocked.Increment(ref _finishedCount);

			// as ExportModel.InitializeDocument, ExportTypeSelectorModel.TargetType and ExportFormatModel.SetTransformer do
			StandInDocument movie = StandInHost.DocumentManager.CreateMovieDocument(Path.Combine(TempFolder, "Movie.mpj"), (MTime)10);
			IDocument exportDocument = StandInHost.DocumentManager.GetDocument(StandInHost.DocumentManager.NewExportCollectionDocument(movie.DocumentId, null));
			_transformer.TargetEngine = ExporterDefines.EngineGuid;
			_transformer.TargetType = ExporterDefines.FileTargetGuid;
			Assert.True(_transformer.SetDocument(exportDocument.DocumentId));
			IOperatorEditorDescription mp4 = _transformer.EditorDescriptions[0];
			// The first editor description is the MPEG-4 transformer; the render text checked
			// below names it.
			_transformer.CurrentTransformer = mp4.ID;
			IExportSelectTransformerCommand select = PublicInterface.Get<ICommandRegistry>().CreateCommand<IExportSelectTransformerCommand>();
			select.SetExportCollection(exportDocument.RootObjectId);
			select.Theme = mp4.ID;
			ICommandSequence sequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence(exportDocument.Context, "ExportCollection Sequence");
			// The command runs only after the sequence has locked the document's context.
			Assert.True(sequence.TryLockContext(select, 0));
			sequence.Execute(select);

			_manager.Initialization();
			// Only changes of State are recorded. Start therefore adds Running, and the end adds
			// Stopped, or Cancelling and then Stopped.
			_manager.PropertyChanged += (s, e) => { if (e.PropertyName == "State") lock (_states) _states.Add(_manager.State); };
		}

		public override void Dispose()
		{
			_manager.Stop();
			WaitUntil(() => _manager.State == ExportState.Stopped);
			base.Dispose();
		}

		/// <summary>Sets the output file when the export starts, as TargetDriveModel does.</summary>
		private void SetOutputOnStart()
		{
			_manager.ExportStarted += (s, e) => _manager.OutputFilePath = _output;
		}

		[Fact]
		public void ExportRendersTheFileAndEndsStoppedWithSuccess()
		{
			SetOutputOnStart();

			_manager.Start();
			WaitUntil(() => _manager.State == ExportState.Stopped);

			Assert.True(_manager.IsExportSucceed);
			Assert.Equal(new[] { ExportState.Running, ExportState.Stopped }, _states.ToArray());
			Assert.StartsWith("NGStudio stand-in render\r\nTransformer: MPEG-4", File.ReadAllText(_output));
			Assert.Equal(1, _finishedCount);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void StopOrCloseDuringTheRenderCancelsItAndRemovesThePartialFile(bool closeDialog)
		{
			SetOutputOnStart();
			_manager.Start();
			// The file exists once the render has started, so the stop comes during the render.
			WaitUntil(() => File.Exists(_output));

			// Closing the dialog goes through DeInitialization, which cancels the render the same
			// way Stop does.
			if (closeDialog)
				_manager.DeInitialization();
			else
				_manager.Stop();
			WaitUntil(() => _manager.State == ExportState.Stopped);

			Assert.False(_manager.IsExportSucceed);
			Assert.Equal(new[] { ExportState.Running, ExportState.Cancelling, ExportState.Stopped }, _states.ToArray());
			Assert.False(File.Exists(_output));
		}

		[Fact]
		public void StopFromAnExportStartedHandlerVetoesTheRender()
		{
			// Stopping inside ExportStarted ends the job before Start returns, so no wait is
			// needed.
			_manager.ExportStarted += (s, e) => _manager.Stop();

			_manager.Start();

			Assert.Equal(ExportState.Stopped, _manager.State);
			Assert.False(_manager.IsExportSucceed);
			Assert.Equal(new[] { ExportState.Running, ExportState.Stopped }, _states.ToArray());
			// The pause gives a late render time to finish; none finishes, and no output file is
			// written.
			Thread.Sleep(100);
			Assert.Equal(0, _finishedCount);
			Assert.Empty(Directory.GetFiles(TempFolder));
		}

		[Fact]
		public void ExportWithoutOutputFileFailsAtOnce()
		{
			// No ExportStarted handler sets OutputFilePath, so the export fails at once.
			_manager.Start();

			Assert.Equal(ExportState.Stopped, _manager.State);
			Assert.False(_manager.IsExportSucceed);
			Assert.Equal(new[] { ExportState.Running, ExportState.Stopped }, _states.ToArray());
		}

		[Fact]
		public void StartWhileRunningIsIgnored()
		{
			int started = 0;
			_manager.ExportStarted += (s, e) => started++;
			SetOutputOnStart();
			_manager.Start();

			// A second Start while the first export runs does not raise ExportStarted again or
			// start a second render.
			_manager.Start();
			WaitUntil(() => _manager.State == ExportState.Stopped);

			Assert.Equal(1, started);
			Assert.True(_manager.IsExportSucceed);
			Assert.Equal(1, _finishedCount);
		}
	}
}
