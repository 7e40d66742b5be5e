/*
 * Hosts a user control whose code-behind only loads its markup through InitializeComponent, called
 * once from the constructor.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Threading;

namespace Braveren.NGStudio.EditorComponents.Export.SourceSelector
{
	/// <summary>
	/// Interaction logic for SourceSelectorControl.xaml
	/// </summary>
	public partial class SourceSelectorControl : UserControl
	{
		public SourceSelectorControl()
		{
			this.InitializeComponent();
		}

	}

}
