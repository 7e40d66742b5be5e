/*
 * Supplies views for export mode models: GetRanking rates an ExportModeModel or subclass Fair and
 * any other model Undesirable, and Create always returns a new ExportModeView.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportMode
{
    public class ExportModeViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new ExportModeView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if( !typeof(ExportModeModel).IsAssignableFrom(model.GetType()) )
                return MvRanking.Undesirable;

            return MvRanking.Fair;
        }

        #endregion
    }
}
