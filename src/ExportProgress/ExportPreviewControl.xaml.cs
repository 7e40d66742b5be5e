/*
 * Code-behind of the preview user control; its constructor only loads the XAML content, and the
 * owning view supplies the data context.
 */
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.ExportProgress
{
    /// <summary>
    /// Interaction logic for ExportPreviewControl.xaml
    /// </summary>
    public partial class ExportPreviewControl : UserControl
    {
        public ExportPreviewControl()
        {
            InitializeComponent();
        }
    }
}
