using System;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// Arguments of the query for the export settings (the advanced settings dialog)
    /// </summary>
    public class QuerySettingsEventArgs : EventArgs
    {
        public QuerySettingsEventArgs()
        {
        }

        public QuerySettingsEventArgs(bool showAfterExportSettings)
        {
            ShowAfterExportSettings = showAfterExportSettings;
        }

        /// <summary>
        /// Gets or sets whether the actions after the export are shown too
        /// </summary>
        public bool ShowAfterExportSettings { get; set; }

        /// <summary>
        /// Gets or sets whether the user cancelled the settings
        /// </summary>
        public bool UserCancelled { get; set; }
    }
}
