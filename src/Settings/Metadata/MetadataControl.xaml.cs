/*
 * WPF code-behind for a user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.Metadata
{
  /// <summary>
  /// Interaction logic for MetadataControl.xaml
  /// </summary>
  public partial class MetadataControl : UserControl
  {
    public MetadataControl()
    {
      // Without this call, none of the markup-defined child elements are ever created.
      InitializeComponent();
    }
  }
}
