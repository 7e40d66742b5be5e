/*
 * Code-behind for the trigger action user control; the constructor only loads its markup content
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TriggerAction
{
    /// <summary>
    /// Interaction logic for TriggerActionControl.xaml
    /// </summary>
    public partial class TriggerActionControl : UserControl
    {
        public TriggerActionControl()
        {
            InitializeComponent();
        }
    }
}
