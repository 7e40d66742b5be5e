using System;
using Braveren.AppFramework;

namespace Braveren.NGStudio.EditorComponents.Export
{
    /// <summary>
    /// Export settings that are kept across export dialogs
    /// </summary>
    public interface IExportSettingsManager : IPublicInterface
    {
        /// <summary>
        /// Gets the last selected export type, null if none was selected
        /// </summary>
        Guid? GetExportType();

        /// <summary>
        /// Remembers the selected export type
        /// </summary>
        void SelectExportType(Guid exportType);

        /// <summary>
        /// Gets the whole stored state as text
        /// </summary>
        string GetMetadata();

        /// <summary>
        /// Restores the state from the text given by GetMetadata
        /// </summary>
        void ReInitialize(string metadata);
    }
}
