/*
 * Wraps a SourceSelectorControl as a framework view named by ViewId. The control is created in the
 * constructor, and Initialize sets this view as its data context before the base initialization.
 */
using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.SourceSelector
{
    public class SourceSelectorView : View
    {
        public const string ViewId = "SourceSelectorView";

        private SourceSelectorControl _userControl;

        public SourceSelectorView()
        {
            _userControl = new SourceSelectorControl();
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
