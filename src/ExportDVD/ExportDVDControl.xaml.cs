using System.Windows;
using System.Windows.Controls;
using Braveren.NGStudio.Api;
using Models2Png = Braveren.NGStudio.EditorComponents.Utilities.Models2Png;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// Interaction logic for ExportDVDControl.xaml
    /// </summary>
    public partial class ExportDVDControl
    {
        #region Constructors

        public ExportDVDControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
