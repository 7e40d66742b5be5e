// Stand-in for the NGStudio host: chromeless window base whose header drags the window.
using System.Windows;
using System.Windows.Input;

namespace Braveren.NGStudio.EditorComponents.Util
{
	public class CustomWindowBase : Window
	{
		public void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ButtonState == MouseButtonState.Pressed)
				DragMove();
		}

		/// <summary>Nothing to do: DragMove ends when the button is released.</summary>
		public void Header_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
		}

		/// <summary>Nothing to do: DragMove moves the window.</summary>
		public void Header_MouseMove(object sender, MouseEventArgs e)
		{
		}
	}
}
