/*
 * Declares the DVD export model: target size choices, free and used space and play time, media
 * figures, video quality, the preset format submodel, device writers and the disc name.
 */
using System;
using Braveren.AppFramework.WPF;
using Braveren.PinnacleServices;
using System.Collections.ObjectModel;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
    public interface IExportDVDModel : IModel
    {
        #region Properties

        ExportParameterValue SelectedTargetSizeType { get; set; }
        ObservableCollection<ExportParameterValue> TargetSizeTypes { get; }
        /// <summary>
        /// Read-only flag; callers cannot set it and only read the model's own result.
        /// </summary>
        bool IsEnoughSpace { get; }
        UInt64 FreeSpace { get; }   // in Bytes
        UInt64 UsedSpace { get; }   // in Bytes
        UInt32 FreePlayTime { get; }// in second
        UInt32 UsedPlayTime { get; }// in second

        UInt64 MediaSize { get; }	// in Bytes
        UInt32 MediaPlayTime { get; }// in second
        UInt32 VideoQuality { get; }

        NGStudio.EditorComponents.Export.Settings.PresetFormat.IPresetFormatModel PresetFormatModel { get; }
        ObservableCollection<IExportDeviceWriter> ExportDeviceWriters { get; }
        IExportDeviceWriter SelectedExportDeviceWriter { get; }
        string SelectedDeviceWriterDescription { get; }

        string DefaultDiscName { get; }
        string DiscName { get; }

        #endregion
        /// <summary>
        /// Writer and disc name are read-only properties and change only through these Select
        /// methods; the target size type has both a setter and a Select method.
        /// </summary>
        void SelectDiscName(String discName);
        void SelectDeviceWriter(IExportDeviceWriter deviceWriter);
        void SelectTargetSizeType(ExportParameterValue targetSizeType);
    }
}
