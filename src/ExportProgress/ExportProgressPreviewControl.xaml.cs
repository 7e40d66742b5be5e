/*
 * Code-behind for a progress preview panel whose content and behaviour come entirely from its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Braveren.NGStudio.EditorComponents.Export.ExportProgress
{
    /// <summary>
    /// Interaction logic for ExportProgressPreviewControl.xaml
    /// </summary>
    public partial class ExportProgressPreviewControl : UserControl
    {
        public ExportProgressPreviewControl()
        {
            // Builds the XAML-declared visual tree.
            InitializeComponent();
        }


    }
}
