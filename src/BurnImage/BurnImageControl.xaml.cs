/*
 * Code-behind of a WPF user control; its constructor only loads the control's XAML content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.BurnImage
{
    /// <summary>
    /// Interaction logic for BurnImageControl.xaml
    /// </summary>
    public partial class BurnImageControl : UserControl
    {
        public BurnImageControl()
        {
            InitializeComponent();
        }
    }
}
