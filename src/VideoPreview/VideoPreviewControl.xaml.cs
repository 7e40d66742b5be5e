/*
 * Code-behind for the video preview user control; the constructor only loads its XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.VideoPreview
{
    /// <summary>
    /// Interaction logic for VideoPreviewControl.xaml
    /// </summary>
    public partial class VideoPreviewControl : UserControl
    {
        public VideoPreviewControl()
        {
            InitializeComponent();
        }
    }
}
