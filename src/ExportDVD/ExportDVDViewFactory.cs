/*
 * Offers ExportDVDView for ExportDVDModel and its subclasses, ranked Superior, and returns NA for
 * other models; Create ignores its arguments.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
	public class ExportDVDViewFactory : IViewFactory
	{
		public IView Create(IModel model, MvViewHint hint)
		{
			return new ExportDVDView();
		}

		public MvRanking GetRanking(IModel model, MvViewHint hint)
		{
			if (!typeof(ExportDVDModel).IsAssignableFrom(model.GetType()))
				return MvRanking.NA;

			return MvRanking.Superior;
		}
	}
}
