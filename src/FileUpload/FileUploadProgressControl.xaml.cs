/*
 * Code-behind for an upload progress control whose cancel button forwards the click to the
 * FileUploadView in its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.FileUpload
{
    /// <summary>
    /// Interaction logic for FileUploadProgressControl.xaml
    /// </summary>
    public partial class FileUploadProgressControl : UserControl
    {
        public FileUploadProgressControl()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // A missing or other-typed DataContext gives null, so the click does nothing.
            FileUploadView view = DataContext as FileUploadView;
            if (view != null)
                view.Cancel();
        }
    }
}
