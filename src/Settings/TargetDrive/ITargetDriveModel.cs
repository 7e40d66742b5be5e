/*
 * Declares a target drive model with three events typed by delegates nested in TargetDriveModel,
 * for folder, save-dialog and file-exists requests, plus flags and sizes that describe the export
 * destination.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive {
   public interface ITargetDriveModel :
      IModel
   {
      #region Events
      event TargetDriveModel.FolderRequestEventHandler QueryFolder;
      event TargetDriveModel.SaveDialogEventHandler QuerySaveDialog;
      event TargetDriveModel.FileAlreadyExistEventHandler FileAlreadyExist;
      #endregion

      #region Properties
      bool LowDiscSpace { get; }
      bool AllowAutonaming { get; set; }
      bool EnableAutonaming { get; set; }
      bool ShowEstimatedSize { get; set; }
      string CurrentDirectory { get; set; }
      /// <summary>
      /// The sizes are long, so they can hold values beyond the int range.
      /// </summary>
      long UsedSize { get; }
      long ExportedSize { get; }
      long TotalSize { get; }
      string DestinationCaption { get; set; }
      bool IsCloudExport { get; set; }
      #endregion
   }
}
