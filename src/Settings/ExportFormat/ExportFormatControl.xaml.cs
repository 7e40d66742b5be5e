/*
 * Code-behind for the export format control; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// Interaction logic for ExportFormatControl.xaml
    /// </summary>
    public partial class ExportFormatControl : UserControl
    {
        public ExportFormatControl()
        {
            InitializeComponent();
        }
    }
}
