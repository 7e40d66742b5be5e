using System;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive
{
    public class FolderRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the folder the dialog starts in.
        /// </summary>
        public string DefaultFolder { get; set; }

        /// <summary>
        /// Gets or sets the folder the user selected.
        /// </summary>
        public string SelectedFolder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user selected a folder.
        /// </summary>
        public bool Success { get; set; }
    }
}
