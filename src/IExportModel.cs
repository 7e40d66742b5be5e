/*
 * Declares the contracts of the export editor. The main model is initialized with a document, runs
 * preset, parameter-set, interpolation, transformer and mark-in/out commands, opens external
 * viewers and the burn step, and exposes its submodels and settings manager. A state manager
 * starts, stops and cancels an export and reports its state and success. A small interface toggles
 * a view's enabled state.
 */
using System;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.NGStudio.Api;
using Braveren.AppFramework.WPF;
using Braveren.PinnacleServices;
using Braveren.NGStudio.EditorComponents.Export.ExportDVD;
using Braveren.NGStudio.EditorComponents.Export.Settings;
using Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat;
using Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive;
using Braveren.NGStudio.EditorComponents.Export.ExportControlPanel;
using Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector;
using Braveren.NGStudio.EditorComponents.Export.ExportProgress;
using Braveren.NGStudio.EditorComponents.Export.VideoPreview;
using System.Windows.Threading;
using Braveren.NGStudio.Api.Export;

namespace Braveren.NGStudio.EditorComponents.Export
{
	#region Enums
	/// <summary>
	/// These are the values reported by IExportStateManager.State.
	/// </summary>
	public enum ExportState { Running, Stopped, Cancelling }
	public enum ExportFileStreams { VideoAndAudio, VideoOnly, AudioOnly, MyDVD }
	#endregion
	#region Model
        public interface IExportModel : IModel
		{
			
			#region Public Functions
            void InitializeDocument(IDocument source);
            void ExecuteApplyPresetCommand(IOperatorPreset preset);
            void ExecuteApplyParameterSetCommand(String parameterSet);
            /// <summary>
            /// ModifiedByValidation is passed by ref, so the implementation can write the result
            /// back into the caller's variable.
            /// </summary>
            void ExecuteInterpolationCommand(OperatorInterpolationAction[] actions, bool commit, ref bool ModifiedByValidation);
            void ExecuteSelectTransformerCommand(OperatorId operatorId);
            /// <summary>
            /// Takes the mark-in and mark-out positions as an MTime pair.
            /// </summary>
            void ExecuteSelectMarkInOutCommand(MTime markIn, MTime markOut);

			void OpenExplorer();
			void OpenMediaPlayer();
			void OpenQuickTimePlayer();
			void OpenWebBrowser();

			void BurnImage();
            #endregion
			#region Public Properties	
            Boolean IsDVDProject { get; }

			String ProjectName { get; }
            String ExportDirectory { get; }

			String DefaultProjectName { get; }
            String SourceName { get;}

            ExportDVD.IExportDVDModel ExportDVDModel { get; }
            IExportCollection ExportCollection { get; }
            VideoFormat ExportVideoFormat { get; }
            ExportFileStreams ExportFileStream { get; }
            Settings.TargetDrive.ITargetDriveModel TargetDriveModel{ get; }
            Settings.ExportFormat.IExportFormatModel ExportFormatModel { get; }
            /// <summary>
            /// Typed as the concrete ExportStateManager class rather than the IExportStateManager
            /// interface declared below.
            /// </summary>
            ExportStateManager ExportStateManager { get; }
            ExportControlPanel.IExportControlPanelModel ControlPanelModel { get; }
            ExportTypeSelector.IExportTypeSelectorModel ExportTypeSelectorModel { get; }
            ExportProgress.IExportProgressModel ProgressModel { get; }
            VideoPreview.IVideoPreviewModel VideoPreviewModel { get; }

            /// <summary>
            /// As a DispatcherOperation, it lets callers wait for a queued document update or check
            /// its status.
            /// </summary>
            DispatcherOperation DocumentUpdateOperation { get; }
            IExportSettingsManager ExportSettingsManager { get; }
			#endregion
			#region Events
            event EventHandler ExportDocumentChanged;
            event EventHandlerT<String> ShowMessage;
			#endregion
		}
		#endregion

		#region StateManager
    /// <summary>
    /// Extends INotifyPropertyChanged, so bindings can follow changes such as State.
    /// </summary>
    public interface IExportStateManager : INotifyPropertyChanged, IPublicInterface
		{
            void Start();
            void Stop();
            void Cancel();

            ExportState State { get; }

            bool IsExportSucceed { get; }

            event EventHandler ExportStarted;
		}
		#endregion

	/// <summary>
	/// Implemented by views whose enabled flag can be read and set from outside.
	/// </summary>
	public interface IViewEnableState
	{
		bool IsViewEnabled { get; set; }
	}
}
