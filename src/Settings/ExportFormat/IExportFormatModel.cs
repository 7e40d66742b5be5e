/*
 * Declares what an export format settings model offers: two events, paired get/set members for the
 * preset, transformer operator, S3D type and pre-processing type, and lists of the available
 * presets, transformers and S3D types. It also gives read-only access to the export video format,
 * parameter and editor descriptions, and the condition environment.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework.WPF;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat {

   public interface IExportFormatModel :
      IModel
   {
      #region Events

      event EventHandler DeviceAccessChanged;
      event EventHandler<QuerySettingsEventArgs> QuerySettings;

      #endregion

      #region Methods
      IOperatorPreset GetPreset();

      void SetPreset(IOperatorPreset preset);

      /// <summary>
      /// This overload picks a preset by numeric ID rather than by preset object, and implementers
      /// must provide both overloads.
      /// </summary>
      void SetPreset(int presetID);

      IEnumerable<IOperatorPreset> GetPresets();

      void SetTransformer(OperatorId transformer);

      OperatorId GetTransformer();

      IList<IOperatorTypeDescription> GetTransformers();

      VideoFormat ExportVideoFormat { get; }

      S3DType GetS3DType();

      void SetS3DType(S3DType type);

      IEnumerable<S3DType> GetS3DTypes();

      void SetPreProcessingType(PreProcessingType type);

      PreProcessingType GetPreProcessingType();

      IOperatorPropertyDescription GetParameterSetDetails();

      IOperatorPropertyDescription GetParameterMediaDetails();

      IList<IOperatorEditorDescription> GetEditorDescriptions();

      IConditionEnvironment ConditionEnvironment { get; }

      /// <summary>
      /// This flag can be set, unlike IsMyDVDExport, which callers can only read.
      /// </summary>
      bool IsCloudExport { get; set; }

      bool IsMyDVDExport { get; }

      #endregion
    }
}
