using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
    public partial class ExportDVDControl : UserControl
    {
        public ExportDVDControl()
        {
            InitializeComponent();
        }
    }
}
