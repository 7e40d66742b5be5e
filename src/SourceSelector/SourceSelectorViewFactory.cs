using System;
using Braveren.AppFramework.WPF;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.SourceSelector
{
    /// <summary>
    /// Create a SourceSelectorView view.
    /// </summary>
    public class SourceSelectorViewFactory : IViewFactory
    {
        #region IViewFactory members

        /// <summary>
        /// Create a new SourceSelectorView instance.
        /// </summary>
        /// <param name="model">The model to be attached to the view that Create the new instance.</param>
        /// <param name="hint">The hint for the view creation.</param>
        /// <returns>A newly-created SourceSelectorView instance.</returns>
        public IView Create(IModel model, MvViewHint hint)
        {
            // The model and hint are ignored; every call returns a new view.
            return new SourceSelectorView();
        }

        /// <summary>
        /// Returns the ranking of this factory for the given model and creation hint.
        /// </summary>
        /// <param name="model">The model to be attached to the view that will be created.</param>
        /// <param name="hint">The hint for the view creation.</param>
        /// <returns>An <see cref="MvRanking"/> value.</returns>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            Type type = model.GetType();

            // Matches SourceSelectorModel and any subclass of it; every other model type gets
            // CANNOT_CREATE, and a null model throws at GetType.
            if (!typeof(SourceSelectorModel).IsAssignableFrom(type))
                return MvRanking.CANNOT_CREATE;

            return MvRanking.REAL_TYPED_MATCH;
        }

        #endregion
    }
}
