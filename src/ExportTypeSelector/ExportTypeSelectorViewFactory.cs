/*
 * Supplies the export type selector's view: Create returns a new ExportTypeSelectorView whatever
 * model and hint it receives.
 */
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;
using Braveren.NGStudio.Api;
using Braveren.PinnacleServices;
using Braveren.NGStudio.JohanssonTools;
using Braveren.LocalizationTools;

namespace Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector
{
    public class ExportTypeSelectorViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new ExportTypeSelectorView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Ranks Highest for ExportTypeSelectorModel or any subclass and NotSupported
            // otherwise; model must be non-null because GetType is called on it.
            if (!(typeof(ExportTypeSelectorModel)).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.NotSupported;
            }

            return MvRanking.Highest;
        }
        #endregion
    }
}
