// Stand-in for the NGStudio host: documents (a movie, a library file, an export collection), their objects and the document manager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Braveren.PinnacleServices;
using Braveren.PinnacleServices.AssetDb;

namespace Braveren.AppFramework.StandIn
{
	/// <summary>A timed media object of a stand-in document (a movie sequence or a library clip).</summary>
	public abstract class StandInMediaObject : ISource
	{
		protected StandInMediaObject(MTime duration)
		{
			Duration = duration;
		}

		public MTime Duration { get; set; }

		public void GetVideoSourceInfo(MTime time, out VideoSourceInfo info)
		{
			info = new VideoSourceInfo { VideoFormat = new VideoFormat { StereoscopicType = StereoscopicType.None } };
		}
	}

	/// <summary>A movie: tracks of clips, each clip with its effects.</summary>
	public class StandInSequence : StandInMediaObject, ISequence
	{
		public StandInSequence(MTime duration)
			: base(duration)
		{
			Tracks = new List<StandInTrack>();
		}

		public List<StandInTrack> Tracks { get; private set; }

		public uint GetTrackCount()
		{
			return (uint)Tracks.Count;
		}

		public ITrack GetTrack(uint index)
		{
			return Tracks[(int)index];
		}
	}

	public class StandInTrack : ITrack
	{
		public StandInTrack()
		{
			Clips = new List<StandInEffectCollection>();
		}

		/// <summary>The clips of the track, each given by its effects.</summary>
		public List<StandInEffectCollection> Clips { get; private set; }

		public uint GetClipCount()
		{
			return (uint)Clips.Count;
		}

		public IEffectCollection GetClipEffects(uint index)
		{
			return Clips[(int)index];
		}
	}

	public class StandInEffectCollection : List<IEffect>, IEffectCollection
	{
	}

	/// <summary>A media file of the library opened as a clip.</summary>
	public class StandInClip : StandInMediaObject, IBaseClip
	{
		public StandInClip(MTime duration)
			: base(duration)
		{
		}
	}

	internal class StandInSnapshot : IObjectSnapshot
	{
		private readonly object _object;

		public StandInSnapshot(object obj, string name)
		{
			_object = obj;
			Name = name;
		}

		public string Name { get; private set; }

		public bool Is<T>()
		{
			return _object is T;
		}

		public T As<T>()
		{
			return _object is T ? (T)_object : default(T);
		}
	}

	/// <summary>A document with one root object; its Context is the document itself.</summary>
	public class StandInDocument : IDocument
	{
		private readonly string _name;

		public StandInDocument(string fileName, string name, object root)
		{
			DocumentId = new DocumentId(Guid.NewGuid());
			IExportCollection collection = root as IExportCollection;
			RootObjectId = collection != null ? collection.ObjectId : new ObjectId(Guid.NewGuid());
			FileName = fileName;
			RootObject = root;
			_name = name;
		}

		public DocumentId DocumentId { get; private set; }

		public ObjectId RootObjectId { get; private set; }

		public string FileName { get; private set; }

		public object Context
		{
			get { return this; }
		}

		public object RootObject { get; private set; }

		public IObjectSnapshot GetObject(ObjectId id)
		{
			return id == RootObjectId ? new StandInSnapshot(RootObject, _name) : null;
		}

		/// <summary>Brings the document up to date with its source (an export collection follows the source's duration).</summary>
		public void Refresh()
		{
			StandInExportCollection collection = RootObject as StandInExportCollection;
			if (collection != null)
				collection.SyncWithSource();
		}

		public event EventHandler<DocumentChangedEventArgs> Changed;

		internal void RaiseChanged()
		{
			EventHandler<DocumentChangedEventArgs> handler = Changed;
			if (handler != null)
				handler(this, new DocumentChangedEventArgs(DocumentChangeType.Refresh));
		}
	}

	internal class StandInParameter : IParameter
	{
		private readonly ParameterValue _value;

		public StandInParameter(ParameterValue value)
		{
			_value = value;
		}

		public ParameterValue InterpolatedValue(MTime time)
		{
			return _value;
		}
	}

	internal class StandInPropertyDescription : IOperatorPropertyDescription
	{
		public StandInPropertyDescription(string caption, params string[] details)
		{
			Caption = caption;
			Details = details;
		}

		public IList<string> Details { get; private set; }

		public string Caption { get; private set; }
	}

	/// <summary>
	/// The export collection: the parameter set the export commands change, the mark in/out and the chosen transformer.
	/// Estimated size (304), play time (305) and video quality (306) are derived; every other parameter is what was set.
	/// </summary>
	public class StandInExportCollection : IExportCollection, IOperatorProperty
	{
		public const int DefaultBitrate = 8000000;
		private const int MaxAutoBitrate = 9800000;
		private readonly Dictionary<int, ParameterValue> _values = new Dictionary<int, ParameterValue>();
		private readonly StandInMediaObject _source;

		public StandInExportCollection(StandInMediaObject source)
		{
			_source = source;
			ObjectId = new ObjectId(Guid.NewGuid());
			Duration = source.Duration;
			MarkOut = Duration;
		}

		public IOperatorProperty ParameterSet
		{
			get { return this; }
		}

		public ObjectId ObjectId { get; private set; }

		public MTime MarkIn { get; set; }

		public MTime MarkOut { get; set; }

		public MTime Duration { get; private set; }

		public OperatorId Transformer { get; set; }

		/// <summary>The last applied preset (null before the first).</summary>
		public IOperatorPreset Preset { get; private set; }

		/// <summary>The parameter set last applied as a string.</summary>
		public string ParameterSetText { get; set; }

		/// <summary>Seconds between mark in and mark out (the whole duration when they are not set).</summary>
		public double PlaySeconds
		{
			get { return (MarkOut > MarkIn ? MarkOut.Ticks - MarkIn.Ticks : Duration.Ticks) / (double)MTime.TicksPerSecond; }
		}

		/// <summary>Bit rate (61) of the applied preset or interpolation, else the default.</summary>
		public int Bitrate
		{
			get
			{
				int bitrate = GetValue(61, 0);
				return bitrate > 0 ? bitrate : DefaultBitrate;
			}
		}

		public long EstimatedSize
		{
			get { return (long)(PlaySeconds * Bitrate / 8); }
		}

		/// <summary>100 when the estimated size fits the target size (300, MB), else proportionally less.</summary>
		public int VideoQuality
		{
			get
			{
				long target = GetValue(300, 0) * 1000000L;
				long size = EstimatedSize;
				return target <= 0 || size <= target ? 100 : (int)(100 * target / size);
			}
		}

		public IParameter GetParameter(int id)
		{
			ParameterValue value;
			switch (id)
			{
				case 304:
					value = new TypedParameterValue<long>(ParameterType.Integer, EstimatedSize);
					break;
				case 305:
					value = new TypedParameterValue<int>(ParameterType.Integer, (int)PlaySeconds);
					break;
				case 306:
					value = new TypedParameterValue<int>(ParameterType.Integer, VideoQuality);
					break;
				default:
					lock (_values)
					{
						if (!_values.TryGetValue(id, out value))
							return null;
					}
					break;
			}
			return new StandInParameter(value);
		}

		public void SetValue(int id, ParameterValue value)
		{
			lock (_values)
				_values[id] = value;
		}

		public T GetValue<T>(int id, T fallback)
		{
			ParameterValue value;
			lock (_values)
				_values.TryGetValue(id, out value);
			return value != null && value.RawValue is T ? (T)value.RawValue : fallback;
		}

		/// <summary>Copies the preset's &lt;Value id value&gt; entries; the value "auto" fits the bit rate to the target size.</summary>
		public void ApplyPreset(IOperatorPreset preset)
		{
			foreach (XmlElement element in preset.XML.SelectNodes("Preset/Value"))
			{
				int id = int.Parse(element.GetAttribute("id"), CultureInfo.InvariantCulture);
				string text = element.GetAttribute("value");
				SetValue(id, text == "auto" ? new TypedParameterValue<int>(ParameterType.Integer, FitBitrate()) : Parse(text));
			}
			Preset = preset;
		}

		private int FitBitrate()
		{
			long target = GetValue(300, 0) * 1000000L;
			double seconds = PlaySeconds;
			return target <= 0 || seconds <= 0 ? DefaultBitrate : (int)Math.Min(MaxAutoBitrate, target * 8 / seconds);
		}

		private static ParameterValue Parse(string text)
		{
			int integer;
			double real;
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
				return new TypedParameterValue<int>(ParameterType.Integer, integer);
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
				return new TypedParameterValue<double>(ParameterType.Double, real);
			return new TypedParameterValue<string>(ParameterType.String, text);
		}

		private string Text(int id)
		{
			ParameterValue value;
			lock (_values)
				_values.TryGetValue(id, out value);
			return value != null ? Convert.ToString(value.RawValue, CultureInfo.InvariantCulture) : string.Empty;
		}

		private string PresetAttribute(string name)
		{
			return Preset != null ? Preset.XML.DocumentElement.GetAttribute(name) : string.Empty;
		}

		public IOperatorPropertyDescription GetDescription()
		{
			if (Preset == null)
				return new StandInPropertyDescription(string.Empty);
			string video = string.Format(CultureInfo.InvariantCulture, "{0}, {1}x{2}, {3} fps, {4} kbit/s",
				PresetAttribute("videoCodec"), Text(0), Text(1), Text(30), Bitrate / 1000);
			return new StandInPropertyDescription(Preset.PresetName, video, PresetAttribute("audioCodec"));
		}

		public IOperatorPropertyDescription GetMediaDescription()
		{
			if (Preset == null)
				return new StandInPropertyDescription(string.Empty);
			return new StandInPropertyDescription(Preset.PresetName, PresetAttribute("videoCodec"), PresetAttribute("audioCodec"),
				Text(0), Text(1), (Bitrate / 1000).ToString(CultureInfo.InvariantCulture) + " kbit/s", Text(30),
				GetValue(5, 0) == 0 ? "Progressive" : "Interlaced");
		}

		/// <summary>Follows a changed source duration; a mark out at the end stays at the end.</summary>
		internal void SyncWithSource()
		{
			if (_source.Duration == Duration)
				return;
			bool markOutAtEnd = MarkOut == Duration;
			Duration = _source.Duration;
			if (markOutAtEnd || MarkOut > Duration)
				MarkOut = Duration;
			if (MarkIn > MarkOut)
				MarkIn = MTime.Zero;
		}
	}

	/// <summary>Keeps the open documents; opens library files (found among the library's selected objects) read-only.</summary>
	public class StandInDocumentManager : IDocumentManager
	{
		private readonly Dictionary<DocumentId, StandInDocument> _documents = new Dictionary<DocumentId, StandInDocument>();
		private readonly StandInLibraryModel _library;

		public StandInDocumentManager(StandInLibraryModel library)
		{
			_library = library;
		}

		/// <summary>Creates a movie document: one track with one clip and no effects.</summary>
		public StandInDocument CreateMovieDocument(string fileName, MTime duration)
		{
			StandInSequence sequence = new StandInSequence(duration);
			StandInTrack track = new StandInTrack();
			track.Clips.Add(new StandInEffectCollection());
			sequence.Tracks.Add(track);
			return Add(new StandInDocument(fileName, Path.GetFileNameWithoutExtension(fileName), sequence));
		}

		public DocumentId NewExportCollectionDocument(DocumentId source, object options)
		{
			StandInDocument document = GetDocument(source) as StandInDocument;
			StandInMediaObject media = document != null ? document.RootObject as StandInMediaObject : null;
			if (media == null)
				throw new ArgumentException("The source is not an open movie or clip document", "source");
			return Add(new StandInDocument(null, "Export Collection", new StandInExportCollection(media))).DocumentId;
		}

		public IDocument GetDocument(DocumentId id)
		{
			StandInDocument document;
			lock (_documents)
				return _documents.TryGetValue(id, out document) ? document : null;
		}

		public IDocument OpenReadOnlyDocument(Guid fileGuid)
		{
			DbRecord record = FindRecord(fileGuid);
			return record != null ? OpenFile(record, record.DisplayName) : null;
		}

		public IDocument OpenReadOnlyDocument(Guid superRecordId, string subIdPath)
		{
			DbRecord record = FindRecord(superRecordId);
			return record != null ? OpenFile(record, subIdPath) : null;
		}

		private DbRecord FindRecord(Guid guid)
		{
			foreach (IDbObject dbObject in _library.SelectedDbObjects)
			{
				DbRecord record = dbObject.Record is DbSubRecord ? ((DbSubRecord)dbObject.Record).SuperRecord : dbObject.Record;
				if ((record is DbFileRecord && ((DbFileRecord)record).Guid == guid) || (record is DbFxRecord && ((DbFxRecord)record).Guid == guid))
					return record;
			}
			return null;
		}

		/// <summary>A clip whose duration is the file's length played at the default bit rate (at least 1 s).</summary>
		private IDocument OpenFile(DbRecord record, string name)
		{
			DbFileRecord file = record as DbFileRecord;
			string path = file != null ? file.FullPath : null;
			long bytes = path != null && File.Exists(path) ? new FileInfo(path).Length : 0;
			long seconds = Math.Max(1, bytes * 8 / StandInExportCollection.DefaultBitrate);
			return Add(new StandInDocument(path, name, new StandInClip(new MTime(seconds * MTime.TicksPerSecond))));
		}

		private StandInDocument Add(StandInDocument document)
		{
			lock (_documents)
				_documents[document.DocumentId] = document;
			return document;
		}
	}
}
