/*
 * Code-behind for the export format details control; its constructor only builds the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// Interaction logic for ExportFormatDetailsControl.xaml
    /// </summary>
    public partial class ExportFormatDetailsControl : UserControl
    {
        public ExportFormatDetailsControl()
        {
            InitializeComponent();
        }
    }
}
