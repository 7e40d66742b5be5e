// Stand-in for the NGStudio host: documents, object snapshots, project objects and command sequences.
using System;
using System.Collections;

namespace Braveren.PinnacleServices
{
	public struct ObjectId : IEquatable<ObjectId>
	{
		public ObjectId(Guid id)
		{
			Id = id;
		}

		public Guid Id { get; private set; }

		public static bool operator ==(ObjectId a, ObjectId b) { return a.Id == b.Id; }
		public static bool operator !=(ObjectId a, ObjectId b) { return a.Id != b.Id; }
		public bool Equals(ObjectId other) { return Id == other.Id; }
		public override bool Equals(object obj) { return obj is ObjectId && Equals((ObjectId)obj); }
		public override int GetHashCode() { return Id.GetHashCode(); }
	}

	public struct DocumentId : IEquatable<DocumentId>
	{
		public DocumentId(Guid id)
		{
			Id = id;
		}

		public Guid Id { get; private set; }

		public static bool operator ==(DocumentId a, DocumentId b) { return a.Id == b.Id; }
		public static bool operator !=(DocumentId a, DocumentId b) { return a.Id != b.Id; }
		public bool Equals(DocumentId other) { return Id == other.Id; }
		public override bool Equals(object obj) { return obj is DocumentId && Equals((DocumentId)obj); }
		public override int GetHashCode() { return Id.GetHashCode(); }
	}

	/// <summary>A read view of a document object; Is/As test and cast it to an object interface.</summary>
	public interface IObjectSnapshot
	{
		bool Is<T>();

		T As<T>();

		string Name { get; }
	}

	public enum DocumentChangeType
	{
		Refresh
	}

	public class DocumentChangedEventArgs : EventArgs
	{
		public DocumentChangedEventArgs(DocumentChangeType changeType)
		{
			ChangeType = changeType;
		}

		public DocumentChangeType ChangeType { get; private set; }
	}

	public interface IDocument
	{
		DocumentId DocumentId { get; }

		ObjectId RootObjectId { get; }

		string FileName { get; }

		object Context { get; }

		IObjectSnapshot GetObject(ObjectId id);

		void Refresh();

		event EventHandler<DocumentChangedEventArgs> Changed;
	}

	public interface IDocumentManager
	{
		DocumentId NewExportCollectionDocument(DocumentId source, object options);

		IDocument GetDocument(DocumentId id);

		IDocument OpenReadOnlyDocument(Guid fileGuid);

		IDocument OpenReadOnlyDocument(Guid superRecordId, string subIdPath);
	}

	public interface ISource
	{
		void GetVideoSourceInfo(MTime time, out VideoSourceInfo info);
	}

	public interface IDVDBucket
	{
		IObjectSnapshot GetSequence();
	}

	public interface IDVDProject
	{
		int BucketCount { get; }

		IDVDBucket GetBucket(int index);
	}

	public interface IEffect
	{
		string Name { get; }
	}

	public interface IEffectCollection : IEnumerable
	{
	}

	public interface ITrack
	{
		uint GetClipCount();

		IEffectCollection GetClipEffects(uint index);
	}

	public interface ISequence
	{
		uint GetTrackCount();

		ITrack GetTrack(uint index);
	}

	public interface IBaseClip
	{
	}

	/// <summary>The export collection: the object holding the export's parameter set and mark in/out.</summary>
	public interface IExportCollection
	{
		IOperatorProperty ParameterSet { get; }

		ObjectId ObjectId { get; }

		MTime MarkIn { get; }

		MTime MarkOut { get; }
	}

	/// <summary>A document command, executed by an <see cref="ICommandSequence"/>.</summary>
	public interface IDocCommand
	{
	}

	public interface ICommandSequence
	{
		bool TryLockContext(IDocCommand command, int timeout);

		void Execute(IDocCommand command);
	}

	public interface ICommandSequenceManager
	{
		ICommandSequence CreateCommandSequence(object context, string name);
	}

	public interface ICommandRegistry
	{
		T CreateCommand<T>() where T : class;
	}
}
