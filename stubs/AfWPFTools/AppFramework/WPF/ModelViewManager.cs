// Stand-in for the NGStudio host: view factories and the view lookup of the model/view framework (no WPF UI types).
using System.Collections.Generic;

namespace Braveren.AppFramework.WPF
{
	public enum MvExpertLevel
	{
		Expert
	}

	/// <summary>How well a factory can create a view for a model; higher is better.</summary>
	public enum MvRanking
	{
		NA,
		CANNOT_CREATE,
		Forbidden,
		NotSupported,
		Undesirable,
		Fair,
		High,
		Highest,
		Superior,
		REAL_TYPED_MATCH
	}

	public class MvViewHint
	{
		public MvViewHint(MvExpertLevel level, object config)
		{
			this.level = level;
			this.config = config;
		}

		public MvExpertLevel level;

		/// <summary>Which view is wanted (a view name).</summary>
		public object config;
	}

	public interface IViewFactory
	{
		IView Create(IModel model, MvViewHint hint);

		MvRanking GetRanking(IModel model, MvViewHint hint);
	}

	/// <summary>Implemented by views that take their model from the framework.</summary>
	internal interface IModelView
	{
		void Attach(IModel model);
	}

	public static class ModelViewManager
	{
		private static readonly List<IViewFactory> _factories = new List<IViewFactory>();

		public static void RegisterView(IViewFactory f)
		{
			lock (_factories)
				_factories.Add(f);
		}

		/// <summary>
		/// Creates a view for the model with the best-ranked factory (above Undesirable).
		/// The view gets the model and creates its child views; the caller initializes it.
		/// </summary>
		public static IView GetView(IModel model, MvViewHint hint)
		{
			if (model == null)
				return null;
			IViewFactory best = null;
			MvRanking bestRanking = MvRanking.Undesirable;
			IViewFactory[] factories;
			lock (_factories)
				factories = _factories.ToArray();
			foreach (IViewFactory f in factories)
			{
				MvRanking ranking = f.GetRanking(model, hint);
				if (ranking > bestRanking)
				{
					best = f;
					bestRanking = ranking;
				}
			}
			IView view = best != null ? best.Create(model, hint) : null;
			IModelView modelView = view as IModelView;
			if (modelView != null)
				modelView.Attach(model);
			return view;
		}
	}
}
