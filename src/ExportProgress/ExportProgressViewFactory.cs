/*
 * Builds views for export progress models: GetRanking forbids any model that is not an
 * ExportProgressModel or a subclass and ranks the rest high, and Create picks the view class from
 * the hint's config string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.EditorComponents.Export.ExportProgress;
using Braveren.LocalizationTools;

namespace Braveren.NGStudio.EditorComponents.Export.ExportProgress
{
    public class ExportProgressViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            IView view = null;

            // The config is compared as text, so "ExportProgressView" yields the progress preview
            // view, "ExportPreviewView" the preview view, and any other value returns null.
            if (Convert.ToString(hint.config) == "ExportProgressView")
            {
                view = new ExportProgressPreviewView();
            }
            else if (Convert.ToString(hint.config) == "ExportPreviewView")
            {
                view = new ExportPreviewView();
            }
                return view;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (typeof(ExportProgressModel).IsAssignableFrom(model.GetType()) == false)
            {
                return MvRanking.Forbidden;
            }

            return MvRanking.High;
        }

        #endregion
    }
}
