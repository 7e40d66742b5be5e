/*
 * Holds a disc name tied to a preset ID and a transformer name; only DiscName can change after
 * construction.
 */
using System;

using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
	public class SavedDiscName
	{
		public int PresetID
		{
			get { return _presetID; }
		}

		public string TransformerName
		{
			get { return _transformerName; }
		}

		public string DiscName
		{
			get { return _discName; }
			set { _discName = value; }
		}

		public SavedDiscName(int presetID, string transformerName, string discName)
		{
			// Both strings must be non-null; otherwise an InvalidOperationException is thrown and
			// no field is set.
			if (
				transformerName != null
				&&	discName != null
				)
			{
				_presetID = presetID;
				_transformerName = transformerName;
				_discName = discName;
			}
			else
				throw new InvalidOperationException("Parameter cannot be null");
		}

		private int _presetID;
		private string	_transformerName;
		private string _discName;
	}
}
