// Stand-in for the NGStudio host: the transformer (render) service, its transformers and presets; renders a small output file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Braveren.PinnacleServices;

namespace Braveren.AppFramework.StandIn
{
	/// <summary>
	/// A preset. Its XML is &lt;Preset name videoCodec audioCodec&gt; with &lt;Value id value&gt; children
	/// (0 width, 1 height, 5 video type 0 progressive/1 interlaced, 61 bit rate in bit/s or "auto", 30 frame rate).
	/// </summary>
	public class StandInPreset : IOperatorPreset
	{
		public StandInPreset(int id, string name, string videoCodec, string audioCodec,
			int width, int height, int videoType, string bitrate, int fps)
		{
			PresetID = id;
			PresetName = name;
			XML = new XmlDocument();
			XmlElement root = XML.CreateElement("Preset");
			root.SetAttribute("name", name);
			root.SetAttribute("videoCodec", videoCodec);
			root.SetAttribute("audioCodec", audioCodec);
			XML.AppendChild(root);
			AddValue(0, width.ToString(CultureInfo.InvariantCulture));
			AddValue(1, height.ToString(CultureInfo.InvariantCulture));
			AddValue(5, videoType.ToString(CultureInfo.InvariantCulture));
			AddValue(61, bitrate);
			AddValue(30, fps.ToString(CultureInfo.InvariantCulture));
		}

		public XmlDocument XML { get; private set; }

		public string PresetName { get; private set; }

		public int PresetID { get; private set; }

		/// <summary>The stand-in presets have no conditions.</summary>
		public ConditionAction CheckConditions(object context, MTime time, IConditionEnvironment env)
		{
			return ConditionAction.Enable;
		}

		private void AddValue(int id, string value)
		{
			XmlElement element = XML.CreateElement("Value");
			element.SetAttribute("id", id.ToString(CultureInfo.InvariantCulture));
			element.SetAttribute("value", value);
			XML.DocumentElement.AppendChild(element);
		}
	}

	/// <summary>A transformer (output format): its type description and its editor description.</summary>
	public class StandInTransformer : IOperatorTypeDescription, IOperatorEditorDescription
	{
		public StandInTransformer(string name, string fileExtension, int number, params IOperatorPreset[] presets)
		{
			this.name = name;
			FileExtension = fileExtension;
			ID = new OperatorId(new Guid(0x7a3c0000 + number, 0x5e1d, 0x4b7a, 0x9c, 0x11, 0, 0, 0, 0, 0, 1),
				new Guid(0x7a3c0000 + number, 0x5e1d, 0x4b7a, 0x9c, 0x11, 0, 0, 0, 0, 0, 2));
			Presets = presets;
		}

		public string name { get; private set; }

		public string FileExtension { get; private set; }

		public OperatorId ID { get; private set; }

		public IList<IOperatorPreset> Presets { get; private set; }
	}

	/// <summary>Records the upload progress the UI reports for a web export.</summary>
	public class StandInUploadLogin : IUploadLogin
	{
		private readonly ManualResetEvent _ended = new ManualResetEvent(false);

		public int State { get; private set; }

		public int Progress { get; private set; }

		public string Url { get; private set; }

		public void UpdateProgress(int state, int progress, string url)
		{
			State = state;
			Progress = progress;
			if (!string.IsNullOrEmpty(url))
				Url = url;
			if (state == (int)UploadState.Finished || state == (int)UploadState.Cancelled)
				_ended.Set();
		}

		internal bool WaitEnded(int milliseconds)
		{
			return _ended.WaitOne(milliseconds);
		}
	}

	/// <summary>
	/// Renders the export collection set by SetDocument into the output file on a background thread: the file's size is the
	/// estimated size capped at 256 KB, written in 64 chunks with Update after each. A DVD to burn (303 = 1) gets the folder
	/// path: the file goes to &lt;folder&gt;\VIDEO_TS\VTS_01_1.VOB beside VIDEO_TS.IFO and .BUP, and the folder is then written
	/// by the writer whose id is 302 as the disc named 301, finishing when the writer ends. Web exports query the login before and
	/// hand the file to the UI's upload after rendering, finishing when the upload reports Finished or Cancelled.
	/// </summary>
	public class StandInTransformerService : ITransformerService, IExportManagerState
	{
		private const long MaxOutputBytes = 256 * 1024;
		private const int Chunks = 64;
		private const int ChunkPauseMilliseconds = 15;
		private static readonly Dictionary<Guid, StandInTransformer[]> Catalogue = CreateCatalogue();
		private readonly Dictionary<Guid, OperatorId> _currentTransformers = new Dictionary<Guid, OperatorId>();
		private readonly StandInDocumentManager _documents;
		private StandInDocument _document;
		private Thread _worker;
		private volatile bool _cancel;

		public StandInTransformerService(StandInDocumentManager documents)
		{
			_documents = documents;
		}

		public Guid TargetEngine { get; set; }

		public Guid TargetType { get; set; }

		/// <summary>The transformer chosen for the current target type.</summary>
		public OperatorId CurrentTransformer
		{
			get
			{
				OperatorId id;
				lock (_currentTransformers)
					return _currentTransformers.TryGetValue(TargetType, out id) ? id : OperatorId.Empty;
			}
			set
			{
				lock (_currentTransformers)
					_currentTransformers[TargetType] = value;
			}
		}

		public ICollection<IOperatorTypeDescription> Transformers
		{
			get { return new List<IOperatorTypeDescription>(FindTransformers(TargetType)); }
		}

		public IList<IOperatorEditorDescription> EditorDescriptions
		{
			get { return new List<IOperatorEditorDescription>(FindTransformers(TargetType)); }
		}

		public bool SetDocument(DocumentId id)
		{
			_document = _documents.GetDocument(id) as StandInDocument;
			return _document != null;
		}

		/// <summary>IExportManagerState is the service itself; there is no condition environment.</summary>
		public object Get(Type serviceType)
		{
			return serviceType == typeof(IExportManagerState) ? this : null;
		}

		/// <summary>Stops a running render and forgets the document and the chosen transformers.</summary>
		public void ResetState()
		{
			_cancel = true;
			_document = null;
			lock (_currentTransformers)
				_currentTransformers.Clear();
		}

		public bool Transform(string outputFilePath)
		{
			StandInDocument document = _document;
			StandInExportCollection collection = document != null ? document.RootObject as StandInExportCollection : null;
			if (collection == null || string.IsNullOrEmpty(outputFilePath) || (_worker != null && _worker.IsAlive))
				return false;
			bool web = TargetType == ExporterDefines.WebTargetGuid;
			string discFolder = TargetType == ExporterDefines.DvdTargetGuid && collection.GetValue(303, 0) == 1 ? outputFilePath : null;
			if (discFolder != null)
				outputFilePath = Path.Combine(Path.Combine(discFolder, "VIDEO_TS"), "VTS_01_1.VOB");
			_cancel = false;
			_worker = new Thread(() => Run(collection, outputFilePath, web, discFolder)) { IsBackground = true, Name = "Stand-in transformer" };
			_worker.Start();
			return true;
		}

		public event EventHandler<TransformationFinishedEventArgs> TransformationFinished;

		public event EventHandler<UpdateEventArgs> Update;

		public event EventHandler<DisplayErrorEventArgs> DisplayError;

		public event EventHandler<QueryLoginEventArgs> QueryLogin;

#pragma warning disable 67 // the stand-in renders no preview frames
		public event EventHandler<QueryBitmapBufferEventArgs> QueryBitmapBuffer;
#pragma warning restore 67

		private void Run(StandInExportCollection collection, string path, bool web, string discFolder)
		{
			bool succeeded = false;
			try
			{
				QueryLoginEventArgs query = new QueryLoginEventArgs();
				if (web)
					Raise(QueryLogin, query);
				succeeded = !query.UserCancelled && Render(collection, path) && (!web || QueryLogin == null || Upload(path))
					&& (discFolder == null || Burn(collection, discFolder));
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				Raise(DisplayError, new DisplayErrorEventArgs(ex.Message, ErrorHandlerConstants.MB_ICONERROR));
			}
			_worker = null; // the next render may start as soon as this one is reported finished
			Raise(TransformationFinished, new TransformationFinishedEventArgs(succeeded));
		}

		private bool Render(StandInExportCollection collection, string path)
		{
			string preset = collection.Preset != null ? collection.Preset.PresetName : string.Empty;
			byte[] header = Encoding.UTF8.GetBytes(string.Format(CultureInfo.InvariantCulture,
				"NGStudio stand-in render\r\nTransformer: {0}\r\nPreset: {1}\r\nPlay time: {2:0.###} s\r\nBit rate: {3} bit/s\r\nEstimated size: {4} bytes\r\n",
				TransformerName(collection.Transformer), preset, collection.PlaySeconds, collection.Bitrate, collection.EstimatedSize));
			long total = Math.Max(header.Length, Math.Min(MaxOutputBytes, collection.EstimatedSize));
			byte[] chunk = new byte[(total + Chunks - 1) / Chunks];
			long written = 0;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			using (FileStream output = File.Create(path))
			{
				while (written < total)
				{
					int count = (int)Math.Min(chunk.Length, total - written);
					for (int i = 0; i < count; i++)
					{
						long position = written + i;
						chunk[i] = position < header.Length ? header[position] : (byte)(position % 251);
					}
					output.Write(chunk, 0, count);
					written += count;
					UpdateEventArgs update = new UpdateEventArgs(UpdateEventArgs.UpdateEventArgsStage.UpdateEventStageBurningStarted,
						string.Format(CultureInfo.InvariantCulture, "{0} of {1} KB", written / 1024, total / 1024),
						(uint)(written * 1000 / total), (uint)written, (uint)total, (uint)(total - written), null);
					update.BitmapData = Frame(written, total);
					Raise(Update, update);
					if (update.CancelTransform || _cancel)
						break;
					Thread.Sleep(ChunkPauseMilliseconds);
				}
			}
			if (written < total)
				File.Delete(path);
			return written == total;
		}

		/// <summary>Completes the VIDEO_TS folder and writes the disc folder with the chosen writer; its progress is reported as the render's.</summary>
		private bool Burn(StandInExportCollection collection, string discFolder)
		{
			string videoTs = Path.Combine(discFolder, "VIDEO_TS");
			byte[] info = Encoding.UTF8.GetBytes("NGStudio stand-in DVD video manager\r\n");
			File.WriteAllBytes(Path.Combine(videoTs, "VIDEO_TS.IFO"), info);
			File.WriteAllBytes(Path.Combine(videoTs, "VIDEO_TS.BUP"), info);
			IExportModuleManager modules = PublicInterface.Get<IExportModuleManager>();
			IExportDeviceAccess access = modules != null ? modules.GetDeviceAccess() : null;
			using (access as IDisposable)
			{
				IExportDeviceWriter writer = access != null ? access.DeviceWriters.FirstOrDefault(w => w.GetId() == collection.GetValue(302, 0)) : null;
				if (writer == null)
					return false;
				bool succeeded = false;
				ManualResetEvent ended = new ManualResetEvent(false);
				EventHandler<UpdateEventArgs> update = (sender, e) =>
				{
					Raise(Update, e);
					e.CancelTransform |= _cancel;
				};
				EventHandler<DisplayErrorEventArgs> error = (sender, e) => Raise(DisplayError, e);
				EventHandler<ExportEndedEventArgs> end = (sender, e) =>
				{
					succeeded = e.Succeed;
					ended.Set();
				};
				writer.Update += update;
				writer.DisplayError += error;
				writer.ExportEnded += end;
				try
				{
					if (writer.WriteFolder(discFolder, collection.GetValue(301, string.Empty), false))
						ended.WaitOne();
				}
				finally
				{
					writer.Update -= update;
					writer.DisplayError -= error;
					writer.ExportEnded -= end;
				}
				return succeeded;
			}
		}

		/// <summary>A 64x36 preview frame: the rendered part bright, the rest dark.</summary>
		private static BitmapData Frame(long written, long total)
		{
			const int width = 64, height = 36;
			byte[] pixels = new byte[width * height * 4];
			long rendered = width * written / total;
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int i = (y * width + x) * 4;
					byte light = (byte)(x < rendered ? 160 : 30);
					pixels[i] = (byte)(light + y * 2);
					pixels[i + 1] = light;
					pixels[i + 2] = (byte)(light + x);
					pixels[i + 3] = 255;
				}
			}
			return new BitmapData(width, height, pixels);
		}

		private bool Upload(string path)
		{
			StandInUploadLogin login = new StandInUploadLogin();
			Raise(QueryLogin, new QueryLoginEventArgs { StartUpload = true, RenderedFilePath = path, Login = login });
			while (!login.WaitEnded(200))
			{
				UpdateEventArgs update = new UpdateEventArgs(UpdateEventArgs.UpdateEventArgsStage.UpdateEventStageBurningStarted,
					string.Format(CultureInfo.InvariantCulture, "Uploading {0}%", login.Progress), (uint)(login.Progress * 10), 0, 0, 0, null);
				Raise(Update, update);
				if (update.CancelTransform || _cancel)
					return false;
			}
			if (login.State != (int)UploadState.Finished)
				return false;
			Raise(Update, new UpdateEventArgs(UpdateEventArgs.UpdateEventArgsStage.UploadLink, login.Url, 1000, 0, 0, 0, login.Url));
			return true;
		}

		private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
		{
			if (handler != null)
				handler(this, e);
		}

		private static string TransformerName(OperatorId id)
		{
			foreach (StandInTransformer[] transformers in Catalogue.Values)
			{
				foreach (StandInTransformer transformer in transformers)
				{
					if (transformer.ID == id)
						return transformer.name;
				}
			}
			return string.Empty;
		}

		private static StandInTransformer[] FindTransformers(Guid targetType)
		{
			StandInTransformer[] transformers;
			return Catalogue.TryGetValue(targetType, out transformers) ? transformers : new StandInTransformer[0];
		}

		private static Dictionary<Guid, StandInTransformer[]> CreateCatalogue()
		{
			const string aac = "AAC 192 kbit/s, 48 kHz, stereo";
			const string pcm = "PCM 48 kHz, stereo";
			const string ac3 = "Dolby Digital 2.0, 48 kHz";
			return new Dictionary<Guid, StandInTransformer[]>
			{
				{ ExporterDefines.FileTargetGuid, new[] {
					new StandInTransformer("MPEG-4", ".mp4", 1,
						new StandInPreset(1001, "MPEG-4 1080p", "H.264", aac, 1920, 1080, 0, "16000000", 30),
						new StandInPreset(1002, "MPEG-4 720p", "H.264", aac, 1280, 720, 0, "8000000", 30),
						new StandInPreset(1003, "MPEG-4 480p", "H.264", aac, 854, 480, 0, "2500000", 30)),
					new StandInTransformer("AVI", ".avi", 2,
						new StandInPreset(1101, "DV PAL", "DV", pcm, 720, 576, 1, "25000000", 25),
						new StandInPreset(1102, "DV NTSC", "DV", pcm, 720, 480, 1, "25000000", 30)) } },
				{ ExporterDefines.DvdTargetGuid, new[] {
					new StandInTransformer("DVD", ".iso", 3,
						new StandInPreset(501, "Automatic (fit to disc)", "MPEG-2", ac3, 720, 576, 1, "auto", 25),
						new StandInPreset(1201, "Best quality", "MPEG-2", ac3, 720, 576, 1, "9800000", 25),
						new StandInPreset(1202, "Standard quality", "MPEG-2", ac3, 720, 576, 1, "6000000", 25)) } },
				{ ExporterDefines.WebTargetGuid, new[] {
					new StandInTransformer("Vimeo", ".mp4", 4,
						new StandInPreset(1301, "Vimeo 1080p", "H.264", aac, 1920, 1080, 0, "12000000", 30),
						new StandInPreset(1302, "Vimeo 720p", "H.264", aac, 1280, 720, 0, "6000000", 30)),
					new StandInTransformer("Box", ".mp4", 5,
						new StandInPreset(1401, "Box 1080p", "H.264", aac, 1920, 1080, 0, "12000000", 30)) } },
				{ ExporterDefines.DeviceTargetGuid, new[] {
					new StandInTransformer("Mobile device", ".mp4", 6,
						new StandInPreset(1501, "Smartphone 720p", "H.264", aac, 1280, 720, 0, "5000000", 30),
						new StandInPreset(1502, "Tablet 1080p", "H.264", aac, 1920, 1080, 0, "10000000", 30)) } },
				{ ExporterDefines.MyDvdTargetGuid, new[] {
					new StandInTransformer("MyDVD", ".mpg", 7,
						new StandInPreset(1601, "MyDVD project", "MPEG-2", ac3, 720, 576, 1, "8000000", 25)) } }
			};
		}
	}
}
