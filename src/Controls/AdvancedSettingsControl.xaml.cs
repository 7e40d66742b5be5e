/*
 * Code-behind for a settings panel hosted in a dialog window: Cancel and Apply close that window
 * by setting its DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.Controls
{
    /// <summary>
    /// Interaction logic for AdvancedSettingsControl.xaml
    /// </summary>
    public partial class AdvancedSettingsControl : UserControl
    {
        public AdvancedSettingsControl()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Window w = Window.GetWindow(this);
            // Setting DialogResult closes the dialog, so ShowDialog returns false to the opener.
            w.DialogResult = false;
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            Window w = Window.GetWindow(this);
            // ShowDialog returns true here, signalling the caller to apply changes.
            w.DialogResult = true;
        }
    }
}
