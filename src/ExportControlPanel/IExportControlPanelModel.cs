/*
 * Declares the export control panel settings: target folders for video, audio and DVD output,
 * target and temporary file paths, auto-naming, and on/off flags named for follow-up actions.
 */
using System;
using Braveren.AppFramework;
using Braveren.NGStudio.Api;
using Braveren.AppFramework.WPF;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.ExportControlPanel
{
    [Serializable]
    public enum ExportResult { File, Folder };

    #region IExportControlPanelModel
    public interface IExportControlPanelModel : IModel
    {
        #region Properties
        /// <summary>
        /// Uses ExportResult to record whether the last export produced a file or a folder.
        /// </summary>
        ExportResult LastExportResult { get; set;}
        String TargetVideoFolderPath { get; set; }
        String TargetAudioFolderPath { get; set; }
        String TargetFilePath { get; set; }
        String TempFilePath { get; set; }
        Boolean EnableAutonaming { get; set; }
        Boolean TriggerAddToDatabase { get; set; }
        Boolean TriggerOpenResultFolder { get; set; }
        Boolean TriggerPCShutdown { get; set; }
        Boolean TriggerAcousticNotification { get; set; }
        #endregion

        #region My DVD related
        String TargetMyDVDFolderPath { get; set; }
        #endregion
    }
    #endregion
}
