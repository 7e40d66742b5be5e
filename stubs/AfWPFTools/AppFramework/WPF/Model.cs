// Stand-in for the NGStudio host: model base of the model/view framework (no WPF UI types).
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Braveren.AppFramework.WPF
{
	/// <summary>Information passed through Initialize to models and views.</summary>
	public class MVCInfo
	{
	}

	public interface IModel : INotifyPropertyChanged
	{
		IModel ParentModel { get; }

		/// <summary>Finds a nested model of the given type (searching nested models of nested models when recursive).</summary>
		IModel FindModel(Type type, bool recursive);
	}

	public class ModelShuttingDownEventArgs : EventArgs
	{
	}

	public delegate void ModelShuttingDownEventHandler(object sender, ModelShuttingDownEventArgs e);

	/// <summary>Base of the models: a tree of nested models that are initialized and shut down with their parent.</summary>
	public abstract class Model : IModel
	{
		private readonly List<IModel> _nestedModels = new List<IModel>();

		protected Model()
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public IModel ParentModel { get; private set; }

		public void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}

		internal IList<IModel> NestedModels
		{
			get { return _nestedModels; }
		}

		public void AddNestedModel(IModel m)
		{
			_nestedModels.Add(m);
			Model model = m as Model;
			if (model != null)
				model.ParentModel = this;
		}

		public IModel FindRootModel()
		{
			IModel root = this;
			while (root.ParentModel != null)
				root = root.ParentModel;
			return root;
		}

		public IModel FindModel(Type type, bool recursive)
		{
			foreach (IModel m in _nestedModels)
			{
				if (type.IsInstanceOfType(m))
					return m;
			}
			if (recursive)
			{
				foreach (IModel m in _nestedModels)
				{
					IModel found = m.FindModel(type, true);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		/// <summary>Initializes the nested models.</summary>
		public virtual void Initialize(MVCInfo info)
		{
			foreach (IModel m in _nestedModels.ToArray())
			{
				Model model = m as Model;
				if (model != null)
					model.Initialize(info);
			}
		}

		/// <summary>Shuts the nested models down.</summary>
		public virtual bool Shutdown()
		{
			foreach (IModel m in _nestedModels.ToArray())
			{
				Model model = m as Model;
				if (model != null)
					model.Shutdown();
			}
			return true;
		}
	}
}
