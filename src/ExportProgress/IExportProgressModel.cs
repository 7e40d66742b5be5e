/*
 * Declares the export progress model: a preview bitmap, status text and value, and a link to an
 * uploaded file. Its events request a login, report an error, signal completion or request a
 * bitmap buffer.
 */
using System;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.Api;
using Braveren.PinnacleServices;
using Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat;
using Braveren.NGStudio.EditorComponents.Export.ExportControlPanel;
using System.Windows.Threading;


namespace Braveren.NGStudio.EditorComponents.Export.ExportProgress
{
    public interface IExportProgressModel : IModel
    {
        BitmapData BitmapData { get; }
        String ProgressStatus { get; }
        Double ProgressValue { get; }
        string LinkToUploadedFile { get; }

        event EventHandler<QueryLoginEventArgs> QueryLogin;
        event EventHandler<DisplayErrorEventArgs> DisplayError;
        event EventHandler<TransformationFinishedEventArgs> TransformationFinished;
        event EventHandler<QueryBitmapBufferEventArgs> QueryBitmapBuffer;
    }
}
