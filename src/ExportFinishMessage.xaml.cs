/*
 * Modal message whose four action buttons each set one Run flag and close the window with a true
 * result, while Close returns false with no flag set. Because every action button ends the dialog
 * at once, at most one flag is true afterwards, and the caller reads it after ShowDialog.
 */
using System.Windows;

namespace Braveren.NGStudio.EditorComponents.Export
{
    /// <summary>
    /// Tells that the export has finished and offers to open the result
    /// </summary>
    public partial class ExportFinishMessage : Window
    {
        public ExportFinishMessage()
        {
            InitializeComponent();
        }

        public bool RunExplorer { get; private set; }

        public bool RunMediaPlayer { get; private set; }

        public bool RunQuickTime { get; private set; }

        public bool RunWebBrowser { get; private set; }

        private void OnExplorerClick(object sender, RoutedEventArgs e)
        {
            RunExplorer = true;
            // Setting DialogResult on a window shown with ShowDialog closes it, so no later click
            // can set a second flag.
            DialogResult = true;
        }

        private void OnMediaPlayerClick(object sender, RoutedEventArgs e)
        {
            RunMediaPlayer = true;
            DialogResult = true;
        }

        private void OnQuickTimeClick(object sender, RoutedEventArgs e)
        {
            RunQuickTime = true;
            DialogResult = true;
        }

        private void OnWebBrowserClick(object sender, RoutedEventArgs e)
        {
            RunWebBrowser = true;
            DialogResult = true;
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
