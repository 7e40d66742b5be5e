/*
 * Tests of the DVD export model on a TestExportRoot built for a movie of a given length in
 * seconds. Open selects the first transformer and preset 1201, then Pump runs the queued document
 * updates so the model and the export collection agree. The tests check the writer and disc size
 * written to the collection, the space and play-time figures derived from the preset's bitrate,
 * how the document's stored disc size and null selections are handled, and the disc name kept per
 * preset. Dispose pumps once more so no update runs after the base class has torn down the
 * services.
 */
using System.IO;
using System.Linq;
using Braveren.AppFramework.StandIn;
using Braveren.NGStudio.EditorComponents.Export.ExportDVD;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.PinnacleServices;
using Xunit;

namespace Braveren.NGStudio.EditorComponents.Export.Tests
{
	public class ExportDVDModelTest : StandInHostTest
	{
		/// <summary>Runs the document updates still queued while the services are published.</summary>
		public override void Dispose()
		{
			TestExportRoot.Pump();
			base.Dispose();
		}

		/// <summary>A root with the DVD transformer and its 9.8 Mbit/s preset, document updates done.</summary>
		private static TestExportRoot Open(int seconds)
		{
			TestExportRoot root = TestExportRoot.Create(seconds);
			root.ExportFormatModel.SetTransformer(root.ExportFormatModel.GetTransformers()[0].ID);
			root.ExportFormatModel.SetPreset(1201);
			TestExportRoot.Pump();
			return root;
		}

		[Fact]
		public void DiscExportSendsWriterAndDiscSizeAndTellsWhetherTheMovieFits()
		{
			TestExportRoot root = Open(4000);
			IExportDVDModel dvd = root.ExportDVDModel;

			Assert.Equal(1, root.Collection.GetValue(ExportParameterIds.DeviceId, 0));
			Assert.Equal(4700, root.Collection.GetValue(ExportParameterIds.TargetSize, 0));
			// At 9.8 Mbit/s, 4000 s take 4000 × 9,800,000 / 8 = 4,900,000,000 bytes. That is more
			// than a 4700 MB disc holds, so there is no space left.
			Assert.Equal(4900000000UL, dvd.UsedSpace);
			Assert.False(dvd.IsEnoughSpace);
			// Free space and free play time stop at 0. Media play time is 4,700,000,000 × 8 /
			// 9,800,000 ≈ 3836.7 s, kept as 3836.
			Assert.Equal(new ulong[] { 0, 0, 3836 }, new ulong[] { dvd.FreeSpace, dvd.FreePlayTime, dvd.MediaPlayTime });

			dvd.SelectTargetSizeType(dvd.TargetSizeTypes[1]);
			// The new disc size reaches the collection only after the pump.
			TestExportRoot.Pump();

			Assert.Equal(8500, root.Collection.GetValue(ExportParameterIds.TargetSize, 0));
			Assert.Equal(8500, dvd.SelectedTargetSizeType.Value);
			Assert.True(dvd.IsEnoughSpace);
			// 8,500,000,000 − 4,900,000,000 = 3,600,000,000 bytes free. At 9.8 Mbit/s that is
			// 2938.7 s, kept as 2938; the whole disc holds 6938.7 s, kept as 6938.
			Assert.Equal(new ulong[] { 3600000000, 2938, 6938 }, new ulong[] { dvd.FreeSpace, dvd.FreePlayTime, dvd.MediaPlayTime });
		}

		[Fact]
		public void BurnDiscRendersTheVideoTsFolderAndWritesItToTheSelectedWritersDisc()
		{
			TestExportRoot root = Open(60);
			root.ExportDVDModel.SelectDiscName("Holiday");
			bool modified = false;
			// as ExportView's Burn disc does before it starts the export
			root.ExecuteInterpolationCommand(new[] { ExportUtils.GetInterpolationAction(ExportParameterIds.BurnFlag, 1),
				ExportUtils.GetInterpolationAction(301, root.ExportDVDModel.DiscName) }, false, ref modified);
			ExportStateManager manager = new ExportStateManager();
			manager.Initialization();
			string folder = Path.Combine(TempFolder, "Movie - Holiday"), disc = Path.Combine(StandInDiscWriter.DiscRoot, "Holiday");
			// The output folder is set from ExportStarted, when the manager asks for it.
			manager.ExportStarted += (s, e) => manager.OutputFilePath = folder;
			try
			{
				manager.Start();
				WaitUntil(() => manager.State == ExportState.Stopped);

				Assert.True(manager.IsExportSucceed);
				string[] names = { "VIDEO_TS.BUP", "VIDEO_TS.IFO", "VTS_01_1.VOB" };
				Assert.Equal(names, Directory.GetFiles(Path.Combine(folder, "VIDEO_TS")).Select(Path.GetFileName).OrderBy(n => n));
				Assert.Equal(names, Directory.GetFiles(Path.Combine(disc, "VIDEO_TS")).Select(Path.GetFileName).OrderBy(n => n));
			}
			finally
			{
				manager.DeInitialization();
				// The disc folder lives under StandInDiscWriter.DiscRoot, outside TempFolder, so
				// it is deleted here to keep it from the next test.
				if (Directory.Exists(disc))
					Directory.Delete(disc, true);
			}
		}

		[Fact]
		public void TheDocumentsDiscSizeIsKeptAndNullPushesAreIgnored()
		{
			TestExportRoot root = new TestExportRoot(60);
			// The size is stored in the document before initialization, so the model takes 25000
			// instead of choosing its own.
			root.Collection.SetValue(ExportParameterIds.TargetSize, new TypedParameterValue<int>(ParameterType.Integer, 25000));
			root.InitializeDocument(null);
			root.Initialize(null);
			TestExportRoot.Pump();
			IExportDVDModel dvd = root.ExportDVDModel;

			Assert.Equal(25000, root.Collection.GetValue(ExportParameterIds.TargetSize, 0));
			Assert.Equal(25000, dvd.SelectedTargetSizeType.Value);
			// Disc sizes are in MB of 1,000,000 bytes: 25000 gives 25,000,000,000 bytes.
			Assert.Equal(25000000000UL, dvd.MediaSize);

			IExportDeviceWriter writer = Assert.Single(dvd.ExportDeviceWriters);
			// Null pushes for the writer and the disc size are ignored, and both selections stay
			// as they were.
			dvd.SelectDeviceWriter(null);
			dvd.SelectedTargetSizeType = null;
			Assert.Same(writer, dvd.SelectedExportDeviceWriter);
			Assert.Equal(25000, dvd.SelectedTargetSizeType.Value);
		}

		[Fact]
		public void TheDiscNameIsRememberedPerPresetAndEmptyMeansTheDefault()
		{
			TestExportRoot root = Open(60);
			IExportDVDModel dvd = root.ExportDVDModel;

			dvd.SelectDiscName("Holiday");
			// Under another preset, the default name is shown.
			root.ExportFormatModel.SetPreset(1202);
			Assert.Equal(dvd.DefaultDiscName, dvd.DiscName);
			root.ExportFormatModel.SetPreset(1201);
			Assert.Equal("Holiday", dvd.DiscName);

			// An empty name is stored as the default, so returning to 1201 gives "My Disc" rather
			// than an empty name.
			dvd.SelectDiscName("");
			root.ExportFormatModel.SetPreset(1202);
			root.ExportFormatModel.SetPreset(1201);
			Assert.Equal("My Disc", dvd.DiscName);
		}
	}
}
