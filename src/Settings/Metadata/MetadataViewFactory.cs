/*
 * Supplies metadata views: GetRanking forbids models that are not MetadataModel or derived from it
 * and ranks the rest high, while Create ignores its arguments and returns a new MetadataView each
 * time.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.Metadata
{
    public class MetadataViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new MetadataView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (typeof(MetadataModel).IsAssignableFrom(model.GetType()) == false)
            {
                return MvRanking.Forbidden;
            }

            return MvRanking.High;
        }

        #endregion
    }
}
