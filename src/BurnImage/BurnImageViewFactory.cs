using System;
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.BurnImage
{
    /// <summary>
    /// View factory class for BurnImageModel
    /// </summary>
    public class BurnImageViewFactory : IViewFactory
    {
        /// <summary>
        /// Create BurnImageModel view
        /// </summary>
        /// <param name="model">BurnImageModel</param>
        /// <param name="hint">view hint</param>
        /// <returns>BurnImageModel view</returns>
        public IView Create(IModel model, MvViewHint hint)
        {
            return new BurnImageView();
        }

        /// <summary>
        /// Get ranking of creating view
        /// </summary>
        /// <param name="model">BurnImageModel</param>
        /// <param name="hint">view hint</param>
        /// <returns>ranking of creating view</returns>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // A null model throws NullReferenceException at GetType.
            Type modelType = model.GetType();

            // Matches BurnImageModel and any subclass of it with the exact-type ranking; every
            // other model type gets CANNOT_CREATE.
            if (!typeof(BurnImageModel).IsAssignableFrom(modelType))
                return MvRanking.CANNOT_CREATE;

            return MvRanking.REAL_TYPED_MATCH;
        }
    }
}
