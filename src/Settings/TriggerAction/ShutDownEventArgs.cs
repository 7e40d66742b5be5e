using System;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TriggerAction
{
	/// <summary>
	/// Event arguments for shut down event.
	/// </summary>
	public class ShutDownEventArgs: EventArgs
	{
		#region Private Fields

		/// <summary>
		/// If true, shut down PC.
		/// View can set this field.
		/// </summary>
		private bool _needShutDown;

		#endregion

		#region Public Properties

		/// <summary>
		/// Set this to true to indicate that shut down is needed. 
		/// </summary>
		public bool NeedShutDown
		{
			// Defaults to false, so the PC is shut down only if a handler sets it to true.
			get
			{
				return _needShutDown;
			}
			set
			{
				_needShutDown = value;
			}
		}

		#endregion
	}
}
