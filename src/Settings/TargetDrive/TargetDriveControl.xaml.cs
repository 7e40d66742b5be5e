/*
 * Code-behind for the target drive user control; the constructor only loads its XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive
{
    /// <summary>
    /// Interaction logic for TargetDriveControl.xaml
    /// </summary>
    public partial class TargetDriveControl : UserControl
    {
        public TargetDriveControl()
        {
            InitializeComponent();
        }
    }
}
