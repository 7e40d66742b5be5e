/*
 * Hosts a user control whose code-behind only loads its markup through InitializeComponent when
 * the control is constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector
{
	/// <summary>
	/// Interaction logic for ExportTypeSelectorControl.xaml
	/// </summary>
	public partial class ExportTypeSelectorControl : UserControl
	{
		public ExportTypeSelectorControl()
		{
			this.InitializeComponent();
		}

	}
}
