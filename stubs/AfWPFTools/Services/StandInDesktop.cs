// Stand-in for the NGStudio host: desktop, movie editor, media library, asset types and the preview player model.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.Api;
using Braveren.PinnacleServices;
using Braveren.PinnacleServices.AssetDb;

namespace Braveren.AppFramework.StandIn
{
	/// <summary>The desktop: the host (or a test) sets the current editor.</summary>
	public class StandInDesktop : IDesktop, INotifyPropertyChanged
	{
		private IEditorModel _currentEditor;

		public IEditorModel CurrentEditor
		{
			get { return _currentEditor; }
			set
			{
				if (_currentEditor == value)
					return;
				_currentEditor = value;
				PropertyChangedEventHandler handler = PropertyChanged;
				if (handler != null)
					handler(this, new PropertyChangedEventArgs("CurrentEditor"));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}

	/// <summary>A movie editor whose current object is a document (or a library selection).</summary>
	public class StandInMovieEditorModel : Model, IMovieEditorModel
	{
		private object _currentObject;
		private bool _isActive = true;

		public StandInMovieEditorModel(object currentObject)
		{
			_currentObject = currentObject;
		}

		public object CurrentObject
		{
			get { return _currentObject; }
			set
			{
				_currentObject = value;
				OnPropertyChanged("CurrentObject");
			}
		}

		/// <summary>The root sequence of the current document, if it is a movie.</summary>
		public ISequence Sequence
		{
			get
			{
				IDocument document = _currentObject as IDocument;
				IObjectSnapshot root = document != null ? document.GetObject(document.RootObjectId) : null;
				return root != null ? root.As<ISequence>() : null;
			}
		}

		public bool Dirty { get; set; }

		public bool IsActive
		{
			get { return _isActive; }
			set
			{
				_isActive = value;
				OnPropertyChanged("IsActive");
			}
		}

		public void Deactivate()
		{
			IsActive = false;
		}

		public event ModelShuttingDownEventHandler ShuttingDown;

		public override bool Shutdown()
		{
			ModelShuttingDownEventHandler handler = ShuttingDown;
			if (handler != null)
				handler(this, new ModelShuttingDownEventArgs());
			return base.Shutdown();
		}
	}

	/// <summary>Asset type ids by name; a name gets the next id when first asked for.</summary>
	public class StandInAssetTypeRegistry : IAssetTypeRegistry
	{
		private readonly Dictionary<string, uint> _ids = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);

		public uint GetTypeIdByName(string name)
		{
			lock (_ids)
			{
				uint id;
				if (!_ids.TryGetValue(name, out id))
					_ids[name] = id = (uint)_ids.Count + 1;
				return id;
			}
		}
	}

	public class StandInDbObject : IDbObject
	{
		public StandInDbObject(DbRecord record)
		{
			Record = record;
		}

		public DbRecord Record { get; private set; }
	}

	/// <summary>An item action or (without callback) a separator registered with the library.</summary>
	public class StandInItemAction
	{
		public string Id { get; set; }

		public string Label { get; set; }

		/// <summary>An ItemActionCallback, a CreateItemActionsCallback (returns the actions to offer) or null.</summary>
		public Delegate Callback { get; set; }

		public int Order { get; set; }
	}

	/// <summary>The media library: keeps the registered item actions for the host to list; the host or a test sets the selection.</summary>
	public class StandInLibraryModel : IRichLibraryModel, IMediaLibraryModel
	{
		private readonly List<StandInItemAction> _actions = new List<StandInItemAction>();

		public StandInLibraryModel(IAssetTypeRegistry registry)
		{
			FileAssetTypes = new AssetTypeSet(new[] { registry.GetTypeIdByName("Video"), registry.GetTypeIdByName("Audio"), registry.GetTypeIdByName("Picture") });
			SelectedDbObjects = new List<IDbObject>();
		}

		public IMediaLibraryModel LibraryModel
		{
			get { return this; }
		}

		public AssetTypeSet FileAssetTypes { get; private set; }

		public IList<IDbObject> SelectedDbObjects { get; set; }

		/// <summary>The registered item actions and separators, by order.</summary>
		public IList<StandInItemAction> ItemActions
		{
			get { return _actions.OrderBy(a => a.Order).ToList(); }
		}

		public void RegisterSeparatorAction(AssetTypeSet types, int order, ItemActionOptions options)
		{
			_actions.Add(new StandInItemAction { Order = order });
		}

		public void RegisterItemAction(AssetTypeSet types, string id, string label, ItemActionCallback callback, int order, ItemActionOptions options)
		{
			_actions.Add(new StandInItemAction { Id = id, Label = label, Callback = callback, Order = order });
		}

		public void RegisterItemAction(AssetTypeSet types, string id, string label, CreateItemActionsCallback callback, int order, ItemActionOptions options)
		{
			_actions.Add(new StandInItemAction { Id = id, Label = label, Callback = callback, Order = order });
		}

		public void UnregisterSeparatorAction(int order)
		{
			_actions.RemoveAll(a => a.Callback == null && a.Order == order);
		}

		public void UnregisterItemAction(ItemActionCallback callback)
		{
			_actions.RemoveAll(a => Equals(a.Callback, callback));
		}

		public void UnregisterItemAction(CreateItemActionsCallback callback)
		{
			_actions.RemoveAll(a => Equals(a.Callback, callback));
		}
	}

	/// <summary>The preview player: Load shows a document (its duration, and an export collection's mark in/out); Unload releases it and keeps what it showed. The host's player and its view (video rendering) are not rebuilt: no view factory is registered for it.</summary>
	public class StandInPreviewMediaPlayerModel : Model, IPreviewMediaPlayerModel
	{
		private readonly StandInTransport _transport = new StandInTransport();
		private bool _enableMarkInOut;
		private IDocument _document;

		public bool EnableMarkInOut
		{
			get { return _enableMarkInOut; }
			set
			{
				_enableMarkInOut = value;
				OnPropertyChanged("EnableMarkInOut");
			}
		}

		public ITransport M_Transport
		{
			get { return _transport; }
		}

		public MTime MarkIn { get; private set; }

		public MTime MarkOut { get; private set; }

		public void Load(IDocument document)
		{
			_document = document;
			IObjectSnapshot root = document.GetObject(document.RootObjectId);
			IExportCollection collection = root != null ? root.As<IExportCollection>() : null;
			StandInMediaObject media = root != null ? root.As<StandInMediaObject>() : null;
			Show(collection != null ? collection.ParameterSet.Duration : media != null ? media.Duration : MTime.Zero,
				collection != null ? collection.MarkIn : MTime.Zero, collection != null ? (MTime?)collection.MarkOut : null);
		}

		/// <summary>Releases the document; the duration and marks it showed stay (the plug-in reads them again while it exports).</summary>
		public void Unload()
		{
			_document = null;
		}

		private void Show(MTime duration, MTime markIn, MTime? markOut)
		{
			_transport.Duration = duration;
			MarkIn = markIn;
			MarkOut = markOut ?? duration;
			OnPropertyChanged("M_Transport");
			OnPropertyChanged("MarkIn");
			OnPropertyChanged("MarkOut");
		}

		private class StandInTransport : ITransport
		{
			public MTime Duration { get; set; }
		}
	}
}
