/*
 * Wraps a MetadataControl as a framework view named by ViewId. The control is built in the
 * constructor, and Initialize sets this view as the control's data context before the base
 * initialization runs.
 */
using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.Metadata
{
    public class MetadataView : View
    {
        public const string ViewId = "MetadataView";

        private MetadataControl _userControl;

        public MetadataView()
        {
            _userControl = new MetadataControl();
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
            // Set before base.Initialize, so the control's bindings resolve against this view.
            _userControl.DataContext = this;

            base.Initialize(info);
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }
    }
}
