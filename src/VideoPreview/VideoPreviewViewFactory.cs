/*
 * Creates the video preview view only when the hint's config names VideoPreviewView.ViewId, and
 * forbids itself for any model that is not a VideoPreviewModel.
 */
using System;
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.VideoPreview
{
    /// <summary>
    /// Creates the video preview view when it is asked for by name
    /// </summary>
    public class VideoPreviewViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            IView view = null;

            // Any other config, including null, leaves view null, and the factory then returns
            // null.
            if (Convert.ToString(hint.config) == VideoPreviewView.ViewId)
            {
                view = new VideoPreviewView();
            }

            return view;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (typeof(VideoPreviewModel).IsAssignableFrom(model.GetType()) == false)
            {
                // A non-matching model is ranked Forbidden; a matching one is ranked only High.
                return MvRanking.Forbidden;
            }

            return MvRanking.High;
        }

        #endregion
    }
}
