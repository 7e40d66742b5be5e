/*
 * Tests of the burn-disc model. Open publishes BurnImageModel as the class behind IBurnImageModel,
 * builds and initializes it, sets the disc type and loads paths through Add. Add answers the
 * model's PathRequest event with the given paths while OpenSource runs. CreateFile writes
 * zero-filled files under the inherited TempFolder, so each file's size is its byte count. The
 * tests then check the inherited Messages list for the texts the model showed; setting
 * AnswerToMessages chooses the reply the model gets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.Api.Export;
using Braveren.NGStudio.EditorComponents.Export.BurnImage;
using Braveren.PinnacleServices;
using Xunit;

namespace Braveren.NGStudio.EditorComponents.Export.Tests
{
	/// <summary>
	/// The burn dialog's model. No test lets a writer end: writer_ExportEnded shows a WPF message box and
	/// writer_Update uses Dispatcher.Invoke(Action), neither runs on Mono.
	/// </summary>
	public class BurnImageModelTest : StandInHostTest
	{
		/// <summary>Creates and initializes the model and loads the paths, as ExportTool.BurnDVD does.</summary>
		private static IBurnImageModel Open(BurnImageType type, params string[] paths)
		{
			// CreateInstance builds whatever class is published for the interface, so Publish has
			// to run first.
			ClassTypeImplementingInterface.Publish<IBurnImageModel>(typeof(BurnImageModel));
			IBurnImageModel model = ClassTypeImplementingInterface.CreateInstance<IBurnImageModel>();
			((Model)model).Initialize(new MVCInfo());
			// The type is set before the paths are loaded because each type keeps its own source
			// list, so the paths go into this type's list.
			model.BurnImageType = type;
			Add(model, paths);
			return model;
		}

		private static void Add(IBurnImageModel model, params string[] paths)
		{
			// OpenSource raises PathRequest and takes PathsReturn from the handler. The handler is
			// removed again so that, on a later Add, only that call's handler sets PathsReturn.
			EventHandler<PathRequestEventArgs> pathRequest = (sender, e) => e.PathsReturn = new List<string>(paths);
			model.PathRequest += pathRequest;
			model.OpenSource();
			model.PathRequest -= pathRequest;
		}

		private string CreateFile(string name, int bytes)
		{
			string path = Path.Combine(TempFolder, name);
			// CreateDirectory builds nested folders such as Photos/Trip, and does nothing if the
			// folder already exists.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, new byte[bytes]);
			return path;
		}

		[Fact]
		public void BurnDVDLoadsTheDataFilesWithTheirSizes()
		{
			string a = CreateFile("a.mp4", 100), b = CreateFile("b.mp4", 250);
			CreateFile(Path.Combine("Photos", "Trip", "c.jpg"), 50);
			string photos = Path.Combine(TempFolder, "Photos");

			IBurnImageModel model = Open(BurnImageType.DataDisk, a, b, photos);
			// b is loaded a second time, yet the list below holds it only once.
			Add(model, b);

			Assert.Equal(new[] { "a.mp4", "b.mp4", "Photos" }, model.ActiveSourceList.Select(s => s.Name));
			// The Photos folder counts the 50 bytes of the nested c.jpg. The total is 100 + 250 +
			// 50 = 400.
			Assert.Equal(new long[] { 100, 250, 50 }, model.ActiveSourceList.Select(s => s.Size));
			Assert.Equal(400, model.ActiveSourceListSize);
			Assert.Equal("My Disc", model.BurntDiskName);
			Assert.Equal(0, model.SelectedExportDeviceWriterIndex);
			Assert.Single(model.ExportDeviceWriterList);
		}

		[Fact]
		public void VideoTsAcceptsOnlyAVideoTsFolder()
		{
			// lower-case extensions: the "*.vob" patterns match case-sensitively on Mono
			CreateFile(Path.Combine("Movie", "VIDEO_TS", "VTS_01_1.vob"), 300);
			CreateFile(Path.Combine("Movie", "VIDEO_TS", "VTS_01_0.ifo"), 20);
			CreateFile(Path.Combine("Movie", "VIDEO_TS", "VTS_01_0.bup"), 20);
			string movie = Path.Combine(TempFolder, "Movie"), videoTs = Path.Combine(movie, "VIDEO_TS");

			// Movie contains a VIDEO_TS folder but is not one itself. It is rejected with one
			// message and the list stays empty.
			IBurnImageModel model = Open(BurnImageType.VideoTs, movie);
			Assert.Empty(model.ActiveSourceList);
			Assert.Equal(new[] { "The selected folder is not a VIDEO_TS or BDMV folder." }, Messages);

			Add(model, videoTs);
			Assert.Equal(videoTs, Assert.Single(model.ActiveSourceList).FullPath);
			// The VIDEO_TS folder is one source whose size adds up its files: 300 + 20 + 20 = 340.
			// The Single check that follows shows no second message was shown.
			Assert.Equal(340, model.ActiveSourceListSize);
			Assert.Single(Messages);
		}

		[Fact]
		public void AnImageReplacesTheImageAndEachTypeKeepsItsList()
		{
			string a = CreateFile("a.iso", 10), b = CreateFile("b.iso", 20), data = CreateFile("data.txt", 5);
			IBurnImageModel model = Open(BurnImageType.DataDisk, data);

			model.BurnImageType = BurnImageType.Iso;
			Add(model, a);
			ISourceItem replaced = model.ActiveSourceList[0];
			// For an ISO, adding b replaces a instead of being appended.
			Add(model, b);
			Assert.Equal(b, Assert.Single(model.ActiveSourceList).FullPath);
			Assert.Equal(20, model.ActiveSourceListSize);
			int selectionChanges = 0;
			model.SelectionChanged += (sender, e) => selectionChanges++;
			// The replaced item no longer raises the model's SelectionChanged.
			replaced.IsSelected = true;
			Assert.Equal(0, selectionChanges);

			// Switching back to DataDisk brings back that type's own list, which still holds
			// data.txt.
			model.BurnImageType = BurnImageType.DataDisk;
			Assert.Equal(data, Assert.Single(model.ActiveSourceList).FullPath);
		}

		[Fact]
		public void SelectedSourcesAreRemovedAndTheSizeFollows()
		{
			IBurnImageModel model = Open(BurnImageType.DataDisk, CreateFile("a", 1), CreateFile("b", 2), CreateFile("c", 4));
			int selectionChanges = 0;
			model.SelectionChanged += (sender, e) => selectionChanges++;

			// Each selection raises SelectionChanged once, giving 2. RemoveSelected then leaves b,
			// with size 2.
			model.ActiveSourceList[0].IsSelected = true;
			model.ActiveSourceList[2].IsSelected = true;
			model.RemoveSelected();
			Assert.Equal(2, selectionChanges);
			Assert.Equal("b", Assert.Single(model.ActiveSourceList).Name);
			Assert.Equal(2, model.ActiveSourceListSize);

			// An item can also remove itself from the list.
			model.ActiveSourceList[0].Remove();
			Assert.Empty(model.ActiveSourceList);
			Add(model, Path.Combine(TempFolder, "a"), Path.Combine(TempFolder, "c"));
			model.RemoveAll();
			Assert.Empty(model.ActiveSourceList);
		}

		[Fact]
		public void BurningDoesNotStartWithoutSourcesWriterOrAWriterThatAccepts()
		{
			IBurnImageModel model = Open(BurnImageType.DataDisk);
			model.StartBurning();
			// Burning with an empty list is refused with this message.
			Assert.Equal(new[] { "Please add the files you want to burn." }, Messages);

			string gone = CreateFile("gone.mp4", 10);
			Add(model, gone);
			// With one writer in the list, index 1 points past it. Neither this start nor the
			// start after the source file is deleted adds a message, and the model stays Ready.
			model.SelectedExportDeviceWriterIndex = 1;
			model.StartBurning();
			model.SelectedExportDeviceWriterIndex = 0;
			File.Delete(gone);
			model.StartBurning();

			Assert.Single(Messages);
			Assert.Equal(BurnImageState.Ready, model.State);
			// CancelBurning reports false when no burn is running.
			Assert.False(model.CancelBurning());
		}

		/// <summary>A device module that fails: the model falls back to the plug-in's FakeDeviceAccess, whose writers accept and never end.</summary>
		private class FailingModuleManager : IExportModuleManager
		{
			/// <summary>
			/// Throwing here makes the model fall back to FakeDeviceAccess, whose writers accept a
			/// burn and never end.
			/// </summary>
			public IExportDeviceAccess GetDeviceAccess() => throw new InvalidOperationException("no device module");
			public IDeviceManagerControl GetManagerControl() => null;
			public event EventHandler<FeatureActivationEventArgs> FeatureActivation { add { } remove { } }
		}

		[Fact]
		public void CancellingABurnAsksAndOnlyYesCancels()
		{
			PublicInterface.Publish<IExportModuleManager>(new FailingModuleManager());
			IBurnImageModel model = Open(BurnImageType.DataDisk, CreateFile("a.mp4", 10));
			// With the fallback there are two writers.
			Assert.Equal(2, model.ExportDeviceWriterList.Length);

			model.StartBurning();
			Assert.Equal(BurnImageState.Burning, model.State);

			// Each CancelBurning asks the question. A No answer leaves the burn running; a Yes
			// moves it to CancellingBurn. That is why the question is counted twice.
			AnswerToMessages = ErrorModalResponse.No;
			Assert.False(model.CancelBurning());
			Assert.Equal(BurnImageState.Burning, model.State);
			AnswerToMessages = ErrorModalResponse.Yes;
			Assert.True(model.CancelBurning());
			Assert.Equal(BurnImageState.CancellingBurn, model.State);
			Assert.Equal(2, Messages.Count(m => m == "Do you really want to cancel burning the disc?"));
		}
	}
}
