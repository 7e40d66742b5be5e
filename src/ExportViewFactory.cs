/*
 * Lets the view framework build the export dialog view. Any model assignable to ExportModel ranks
 * as a typed match; every other model cannot be created.
 */
using System;
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export
{
    /// <summary>
    /// Creates the export dialog view for the export model
    /// </summary>
    public class ExportViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new ExportView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            Type type = model.GetType();

            // IsAssignableFrom also accepts types derived from ExportModel, so their models match
            // too.
            if (!typeof(ExportModel).IsAssignableFrom(type))
                return MvRanking.CANNOT_CREATE;

            return MvRanking.REAL_TYPED_MATCH;
        }

        #endregion
    }
}
