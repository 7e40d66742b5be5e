/*
 * Declares a user control with three long dependency properties for used, exported and total size,
 * and loads its visuals from markup through InitializeComponent. The CLR wrappers only call
 * GetValue and SetValue, so bindings, styles and code all read and write the same stored value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.Controls
{
	/// <summary>
	/// Interaction logic for DriveProgressBarControl.xaml
	/// </summary>
	public partial class DriveProgressBarControl : UserControl
	{
		/// <summary>
		/// All three properties default to zero and register no change callback or coercion, so
		/// each value is kept exactly as set.
		/// </summary>
		static public DependencyProperty UsedSizeProperty = DependencyProperty.
			Register("UsedSize", typeof(long), typeof(DriveProgressBarControl), new FrameworkPropertyMetadata(default(long)));

		static public DependencyProperty ExportedSizeProperty = DependencyProperty.Register("ExportedSize", typeof(long),
			typeof(DriveProgressBarControl), new FrameworkPropertyMetadata(default(long)));

		static public DependencyProperty TotalSizeProperty = DependencyProperty.Register("TotalSize", typeof(long),
			typeof(DriveProgressBarControl), new FrameworkPropertyMetadata(default(long)));

		public long UsedSize
		{
			get { return (long)GetValue(UsedSizeProperty); }
			set { SetValue(UsedSizeProperty, value); }
		}

		public long ExportedSize
		{
			get { return (long)GetValue(ExportedSizeProperty); }
			set { SetValue(ExportedSizeProperty, value); }
		}

		public long TotalSize
		{
			get { return (long)GetValue(TotalSizeProperty); }
			set { SetValue(TotalSizeProperty, value); }
		}

		public DriveProgressBarControl()
		{
			this.InitializeComponent();
		}

	}
}
