/*
 * Code-behind for a user control; its constructor only loads the content defined in its XAML
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportMode
{
    /// <summary>
    /// Interaction logic for ExportModeControl.xaml
    /// </summary>
    public partial class ExportModeControl : UserControl
    {
        public ExportModeControl()
        {
            InitializeComponent();
        }
    }
}
