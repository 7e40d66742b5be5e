using System;
using System.IO;
using System.Linq;
using System.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.StandIn;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.EditorComponents.Export.FileUpload;
using Braveren.PinnacleServices.AssetDb;
using Xunit;

namespace Braveren.NGStudio.EditorComponents.Export.Tests
{
	/// <summary>
	/// The upload dialog's model up to the enqueued job: its polling (UpdateUploadState) uses Dispatcher.Invoke(Action), not on Mono.
	/// </summary>
	public class FileUploadModelTest : StandInHostTest
	{
		/// <summary>Creates and initializes the model for the library objects, as ExportTool.UploadFiles does.</summary>
		private static IFileUploadModel Open(string provider, params DbRecord[] records)
		{
			// FileUploadModel is internal: published by name, as ExportExtenderRegistration.Init publishes it
			ClassTypeImplementingInterface.Publish<IFileUploadModel>(typeof(IFileUploadModel).Assembly.GetType(typeof(IFileUploadModel).Namespace + ".FileUploadModel", true));
			// CreateInstance depends on the Publish just above; without it no implementing type is
			// registered for the interface.
			IFileUploadModel model = ClassTypeImplementingInterface.CreateInstance<IFileUploadModel>();
			model.Assets = Array.ConvertAll(records, r => (IDbObject)new StandInDbObject(r));
			model.UploadProviderName = provider;
			((Model)model).Initialize(new MVCInfo());
			return model;
		}

		private DbFileRecord FileRecord(string name, long bytes)
		{
			// The file lives in the test's temp folder, which the base class deletes on Dispose.
			string path = Path.Combine(TempFolder, name);
			using (FileStream stream = File.Create(path))
				stream.SetLength(bytes);
			return new DbFileRecord { DisplayName = name, FullPath = path, Comment = "a comment", TagList = new[] { "x", "y" } };
		}

		private static long Length(string path)
		{
			// Returning -1 for a missing file keeps it apart from an empty one, so polls can
			// compare exact sizes.
			return File.Exists(path) ? new FileInfo(path).Length : -1;
		}

		[Fact]
		public void UploadFilesCopiesEachFileOnceIntoTheCloud()
		{
			// GUID names keep files unique in the cloud folder, which is shared across runs.
			string a = Guid.NewGuid().ToString("N") + ".mp4", b = Guid.NewGuid().ToString("N") + ".jpg";
			DbFileRecord fileA = FileRecord(a, 1000), fileB = FileRecord(b, 500);
			DbRecord clipOfB = new DbSubRecord { DisplayName = "clip", SuperRecord = fileB };
			DbRecord title = new DbFxRecord { DisplayName = "title" };
			string cloud = StandInCloudConnector.CloudFolder("Dropbox");

			// The records are fileA twice, an effect record and a clip of fileB. The asserted
			// FilesTotal of 2 expects the duplicate merged, the title skipped and the clip counted
			// as fileB.
			IFileUploadModel model = Open("Dropbox", fileA, title, fileA, clipOfB);
			Assert.Equal(FileUploadModelState.Initialized, model.State);
			Assert.True(model.InitUpload());
			Assert.Equal(FileUploadModelState.Uploading, model.State);
			Assert.Equal(2, model.FilesTotal);
			Assert.Equal(new Uri(cloud).AbsoluteUri, model.UploadProviderUrl);
			try
			{
				Func<bool> copied = () => Length(Path.Combine(cloud, a)) == 1000 && Length(Path.Combine(cloud, b)) == 500;
				// Polls for up to 100 × 50 ms, about 5 s.
				for (int i = 0; i < 100 && !copied(); i++)
					Thread.Sleep(50);
				Assert.True(copied());
				Assert.True(model.EndUpload());
			}
			finally
			{
				File.Delete(Path.Combine(cloud, a));
				File.Delete(Path.Combine(cloud, b));
			}
		}

		[Fact]
		public void ACancelledUploadLeavesNoPartialFileInTheCloud()
		{
			string name = Guid.NewGuid().ToString("N") + ".mp4", copy = Path.Combine(StandInCloudConnector.CloudFolder("Dropbox"), name);

			// A 1 GiB source (1L << 30) keeps the copy running long enough to be cancelled midway.
			IFileUploadModel model = Open("Dropbox", FileRecord(name, 1L << 30));
			Assert.True(model.InitUpload());
			try
			{
				// Waits for the copy to appear, for up to 5000 sleeps of at least 1 ms each.
				for (int i = 0; i < 5000 && !File.Exists(copy); i++)
					Thread.Sleep(1);
				// EndUpload is called while the copy is still in progress, which acts as the
				// cancel.
				Assert.True(model.EndUpload());
				for (int i = 0; i < 100 && File.Exists(copy); i++)
					Thread.Sleep(50);
				Assert.False(File.Exists(copy));
			}
			finally
			{
				File.Delete(copy);
			}
		}

		[Fact]
		public void AnUploadThatCannotStartSaysWhy()
		{
			DbFileRecord file = FileRecord("a.mp4", 10);

			IFileUploadModel model = Open("Dropbox");
			Assert.Equal("There are no files to upload.", model.GetStateMessage());
			Assert.Equal(FileUploadModelState.UnInitliazed, model.State);

			// 51 copies of one record is one over the limit of 50 named in the message.
			model = Open("Dropbox", Enumerable.Repeat<DbRecord>(file, 51).ToArray());
			Assert.Equal("Too many files are selected. You can upload at most 50 files at a time.", model.GetStateMessage());

			model = Open("Flickr", file);
			Assert.Equal(FileUploadModelState.UnInitliazed, model.State);
			Assert.False(model.InitUpload());
			Assert.Equal(FileUploadModelState.UploadError, model.State);
			Assert.Equal("The upload service Flickr is not available.", model.GetStateMessage());
		}

		[Fact]
		public void AFileLargerThanTheFreeCloudSpaceIsNotUploaded()
		{
			string cloud = StandInCloudConnector.CloudFolder("Box");
			// The free space is measured on the drive of the cloud folder, and the file is made 1
			// GiB larger than that.
			long free = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(cloud))).AvailableFreeSpace;
			string name = Guid.NewGuid().ToString("N") + ".mp4";

			IFileUploadModel model = Open("Box", FileRecord(name, free + (1L << 30)));
			Assert.False(model.InitUpload());

			Assert.Equal(FileUploadModelState.UploadError, model.State);
			// The free amount in the middle of the message varies, so only its prefix and suffix
			// are checked.
			Assert.StartsWith("There is not enough space for this upload. Only ", model.GetStateMessage());
			Assert.EndsWith(" is free on Box.", model.GetStateMessage());
			Assert.False(File.Exists(Path.Combine(cloud, name)));
		}
	}
}
