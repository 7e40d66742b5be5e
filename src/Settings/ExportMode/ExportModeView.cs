/*
 * Hosts an ExportModeControl as this view's UI element and makes the view itself the control's
 * data context, so bindings reach the model through ExportModeModel.
 */
using System.Windows;
using System.Windows.Diagnostics;

using Braveren.AppFramework.WPF;

using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportMode
{
    public class ExportModeView : View
    {
        public const string ViewId = "ExportModeView";

        private ExportModeControl _userControl;
        private StateItemConvertorAutonamingMode _autonamingModeConverter = new StateItemConvertorAutonamingMode();

        public ExportModeView()
        {
            _userControl = new ExportModeControl();
        }

        public IExportModeModel ExportModeModel
        {
            get
            {
                // Null when the attached model is not an IExportModeModel.
                return Model as IExportModeModel;
            }
        }

        public override string ViewName
        {
            get { return ViewId; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public override void Initialize(MVCInfo info)
        {
            // The data context is set before base initialization, so bindings resolve against this
            // view.
            _userControl.DataContext = this;

            base.Initialize(info);
        }


        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }
    }
}
