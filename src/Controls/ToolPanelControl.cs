/*
 * WPF control that exposes one Content dependency property of type object, registered with empty
 * metadata, so the content can be set, bound or styled like any dependency property.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.Controls
{
    public class ToolPanelControl : Control
    {
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(ToolPanelControl), new UIPropertyMetadata());
    }
}
