/*
 * View factory that creates a TriggerActionView and ranks itself highest for a TriggerActionModel
 * or any subclass, declining all other models.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TriggerAction
{
    public class TriggerActionViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new TriggerActionView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // IsAssignableFrom accepts TriggerActionModel itself as well as any type derived from
            // it.
            if (!typeof(TriggerActionModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.NotSupported;
            }

            return MvRanking.Highest;
        }

        #endregion
    }
}
