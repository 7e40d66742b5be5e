using System;
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.FileUpload
{
    /// <summary>
    /// View factory class for FileUploadModel
    /// </summary>
    public class FileUploadViewFactory : IViewFactory
    {
        /// <summary>
        /// Create FileUploadModel view
        /// </summary>
        /// <param name="model">FileUploadModel</param>
        /// <param name="hint">view hint</param>
        /// <returns>FileUploadModel view</returns>
        public IView Create(IModel model, MvViewHint hint)
        {
            return new FileUploadView();
        }

        /// <summary>
        /// Get ranking of creating view
        /// </summary>
        /// <param name="model">FileUploadModel</param>
        /// <param name="hint">view hint</param>
        /// <returns>ranking of creating view</returns>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            Type modelType = model.GetType();

            if (!typeof(FileUploadModel).IsAssignableFrom(modelType))
                return MvRanking.CANNOT_CREATE;

            return MvRanking.REAL_TYPED_MATCH;
        }
    }
}
