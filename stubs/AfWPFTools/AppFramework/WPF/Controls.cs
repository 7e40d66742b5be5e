// Stand-in for the NGStudio host: WPF controls and UI helpers (buttons, text box, menu item, tool tips, message box, help).
using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
	/// <summary>A button with an integer state (e.g. 1 = maximized) that styles can use.</summary>
	public class StateButton : Button
	{
		public static readonly DependencyProperty StateProperty =
			DependencyProperty.Register("State", typeof(int), typeof(StateButton), new PropertyMetadata(0));

		public int State
		{
			get { return (int)GetValue(StateProperty); }
			set { SetValue(StateProperty, value); }
		}
	}

	public class BraverenTextBox : TextBox
	{
	}

	/// <summary>Menu item showing a view command.</summary>
	public class ViewCommandMenuItem : MenuItem
	{
	}

	public static class Help
	{
		/// <summary>The host's help window is not rebuilt by the stand-in, so it is never visible.</summary>
		public static bool HelpWindowVisible
		{
			get { return false; }
		}

		/// <summary>The host's help system is not rebuilt by the stand-in: nothing is shown.</summary>
		public static void ShowF1Help(FrameworkElement element)
		{
		}
	}

	public static class CustomToolTipService
	{
		public static void SetContent(DependencyObject element, object content)
		{
			FrameworkElement fe = element as FrameworkElement;
			if (fe != null)
				fe.ToolTip = content;
		}
	}

	public static class CustomToolTipExtension
	{
		/// <summary>Lets the element's tool tip show while the element is disabled too.</summary>
		public static void AttachToolTip(FrameworkElement element)
		{
			ToolTipService.SetShowOnDisabled(element, true);
		}
	}

	public static class BraverenMessageBox
	{
		public static MessageBoxResult Show(string text, string caption, MessageBoxButton b, MessageBoxImage i)
		{
			return MessageBox.Show(text, caption, b, i);
		}
	}
}
