// Stand-in for the NGStudio host: view base of the model/view framework.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Braveren.AppFramework.WPF
{
	public interface IView
	{
		FrameworkElement UIElement { get; }

		IModel Model { get; }

		IView FindView(string name, bool recursive);
	}

	/// <summary>
	/// Base of the views: a tree of nested views. A view gets its model from <see cref="ModelViewManager.GetView"/>,
	/// which then calls <see cref="CreateChildViews"/>; Initialize and Shutdown go down the tree.
	/// </summary>
	public abstract class View : IView, INotifyPropertyChanged, IModelView
	{
		private readonly List<IView> _nestedViews = new List<IView>();
		private View _parentView;

		protected View()
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}

		public abstract string ViewName { get; }

		public abstract FrameworkElement UIElement { get; }

		public IModel Model { get; private set; }

		void IModelView.Attach(IModel model)
		{
			Model = model;
			CreateChildViews();
		}

		public void AddNestedView(IView v)
		{
			_nestedViews.Add(v);
			View view = v as View;
			if (view != null)
				view._parentView = this;
		}

		public IView FindView(string name, bool recursive)
		{
			foreach (IView v in _nestedViews)
			{
				View view = v as View;
				if (view != null && view.ViewName == name)
					return v;
			}
			if (recursive)
			{
				foreach (IView v in _nestedViews)
				{
					IView found = v.FindView(name, true);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		public IView FindRootView()
		{
			View root = this;
			while (root._parentView != null)
				root = root._parentView;
			return root;
		}

		/// <summary>Creates and adds a view for each nested model of the model that has none yet.</summary>
		public virtual void CreateChildViews()
		{
			Model model = Model as Model;
			if (model == null)
				return;
			foreach (IModel nested in model.NestedModels)
			{
				if (_nestedViews.Exists(v => v.Model == nested))
					continue;
				IView view = ModelViewManager.GetView(nested, new MvViewHint(MvExpertLevel.Expert, null));
				if (view != null)
					AddNestedView(view);
			}
		}

		/// <summary>Initializes the nested views.</summary>
		public virtual void Initialize(MVCInfo info)
		{
			foreach (IView v in _nestedViews.ToArray())
			{
				View view = v as View;
				if (view != null)
					view.Initialize(info);
			}
		}

		/// <summary>Shuts the nested views down (the model stays attached).</summary>
		public virtual void Shutdown()
		{
			foreach (IView v in _nestedViews.ToArray())
			{
				View view = v as View;
				if (view != null)
					view.Shutdown();
			}
		}
	}
}
