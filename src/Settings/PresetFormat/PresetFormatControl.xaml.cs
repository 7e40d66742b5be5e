/*
 * Code-behind for a user control; its constructor only loads the content defined in its XAML
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.PresetFormat
{
    /// <summary>
    /// Interaction logic for PresetFormatControl.xaml
    /// </summary>
    public partial class PresetFormatControl : UserControl
    {
        public PresetFormatControl()
        {
            InitializeComponent();
        }
    }
}
