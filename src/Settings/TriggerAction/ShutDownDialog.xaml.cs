using System.Windows;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TriggerAction
{
    /// <summary>
    /// Asks whether the computer shuts down after the export
    /// </summary>
    public partial class ShutDownDialog : Window
    {
        public ShutDownDialog()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
