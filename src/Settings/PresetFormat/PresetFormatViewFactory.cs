/*
 * View factory that creates a PresetFormatView and ranks itself highest for a PresetFormatModel or
 * any subclass, declining all other models.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.PresetFormat
{
    public class PresetFormatViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            // Ignores the model and the hint; GetRanking does the filtering.
            return new PresetFormatView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(PresetFormatModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.NotSupported;
            }

            return MvRanking.Highest;
        }

        #endregion
    }
}
