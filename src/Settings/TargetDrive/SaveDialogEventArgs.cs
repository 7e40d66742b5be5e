using System;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive
{
    /// <summary>
    /// Holds the settings and result of a save dialog. Every property is settable, so a handler can
    /// write FileName and Success back.
    /// </summary>
    public class SaveDialogEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the default folder.
        /// </summary>
        /// <value>
        /// The default folder.
        /// </value>
        public string DefaultFolder { get; set; }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        public string Filter { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName { get; set; }

        /// <summary>
        /// Defaults to false, so if no handler sets it the result reads as not saved.
        /// </summary>
        private bool _success;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SaveDialogEventArgs"/> is success.
        /// </summary>
        /// <value>
        /// <c>true</c> if success; otherwise, <c>false</c>.
        /// </value>
        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }
    }
}
