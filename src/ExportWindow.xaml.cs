using Braveren.NGStudio.EditorComponents.Util;

namespace Braveren.NGStudio.EditorComponents.Export
{
    /// <summary>
    /// Window that hosts the export dialog and the advanced settings dialog in its MainPresenter
    /// </summary>
    public partial class ExportWindow : CustomWindowBase
    {
        public ExportWindow()
        {
            InitializeComponent();
        }
    }
}
