/*
 * Code-behind for a WPF user control whose constructor only loads its XAML content; the view that
 * hosts it supplies the data context and event handlers.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.NGStudio.Api;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// Interaction logic for ExportDVDControl.xaml
    /// </summary>
    public partial class ExportDVDControl : UserControl
    {
        #region Constructors

        public ExportDVDControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
