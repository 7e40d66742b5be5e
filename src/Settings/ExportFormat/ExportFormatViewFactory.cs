/*
 * Builds export format views chosen by the hint's config string. Two names produce an
 * ExportFormatView and two produce an ExportFormatDetailsView, each constructed with the matching
 * name. GetRanking looks only at the model type, so the hint affects creation alone.
 */
using System;
using Braveren.AppFramework.WPF;
using AppFramework = Braveren.AppFramework;
using Braveren.LocalizationTools;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat
{
    public class ExportFormatViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            IView createdView = null;
            // Convert.ToString turns a null config into an empty string, which matches none of the
            // four names, so a null or unrecognized config makes Create return null.
            if (Convert.ToString(hint.config) == "ExportFormatView")
            {
                createdView = new ExportFormatView("ExportFormatView");
            }
            else if(Convert.ToString(hint.config) == "AdvancedExportFormatView")
            {
                createdView = new ExportFormatView("AdvancedExportFormatView");
            }
            else if (Convert.ToString(hint.config) == "ExportFormatDetailsView")
            {
                createdView = new ExportFormatDetailsView("ExportFormatDetailsView");
            }
            else if (Convert.ToString(hint.config) == "AdvancedExportFormatDetailsView")
            {
                createdView = new ExportFormatDetailsView("AdvancedExportFormatDetailsView");
            }
            return createdView;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Highest for ExportFormatModel or any subclass, NotSupported otherwise, whatever the
            // hint says.
            if (!(typeof(ExportFormatModel)).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.NotSupported;
            }

            return MvRanking.Highest;
        }

        #endregion
    }
}
