/*
 * Tracks an export run driven by the transformer service and exposes its progress, status text and
 * preview bitmap as bindable properties. The constructor obtains the service and the current
 * thread's dispatcher. Initialize finds the root export model and subscribes to five service
 * events, and Shutdown removes those subscriptions. Service updates set the properties, while
 * errors and the finish notice are forwarded to views through the dispatcher. On finish, the
 * temporary file is moved onto the target for ordinary exporters, or deleted after a failed run.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework.WPF.Shell;
using Braveren.LocalizationTools;
using Braveren.NGStudio.EditorComponents.Export.Settings.PropertyGrid;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.ExportProgress
{
    public class ExportProgressModel : Model, IExportProgressModel
    {
        private string _progressStatus = string.Empty;

        private double _progressValue;

        private BitmapData _bitmapData;

        private IExportModel _exportModel;

        private ITransformerService _transformerService;

        /// <summary>
        /// Dispatcher of the thread that constructed the model; error and finish notifications are
        /// marshalled through it.
        /// </summary>
        private Dispatcher _dispatcher;

        public event EventHandler<QueryLoginEventArgs> QueryLogin;

        public event EventHandler<DisplayErrorEventArgs> DisplayError;

        public event EventHandler<TransformationFinishedEventArgs> TransformationFinished;

        public event EventHandler<QueryBitmapBufferEventArgs> QueryBitmapBuffer;

        /// <summary>
        /// Filled only by Update events at the UploadLink stage; stays empty until one arrives.
        /// </summary>
        private string _linkToUploadedFile = string.Empty;

        private string _settingsTagPath = "WebExport";

        private string _settingsUserName = "UserName";

        private string _settingsPassword = "Password";

        private string _settingsShowRememberMe = "ShowRememberMe";

        private string _settingsShowKeepMeSignedIn = "ShowKeepMeSignedIn";

        public ExportProgressModel()
        {
            // Throws when no transformer service is registered, so a constructed model always
            // holds one.
            ITransformerService transformerService = PublicInterface.Get<ITransformerService>();
            if (transformerService == null)
            {
                throw new InvalidOperationException("Can not find transformer service");
            }

            _transformerService = transformerService;
            // Captured at construction so later service callbacks can hand view notifications to
            // this thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public string Description
        {
            get { return "Export progress model"; }
        }

        public string ProgressStatus
        {
            get
            {
                return _progressStatus;
            }
            set
            {
                // PropertyChanged is raised only on an actual change, so repeated identical
                // updates do not refresh bindings.
                if (value != _progressStatus)
                {
                    _progressStatus = value;
                    OnPropertyChanged("ProgressStatus");
                }
            }
        }

        public double ProgressValue
        {
            get
            {
                return _progressValue;
            }

            set
            {
                if (value != _progressValue)
                {
                    _progressValue = value;
                    OnPropertyChanged("ProgressValue");
                }
            }
        }

        public BitmapData BitmapData
        {
            get
            {
                return _bitmapData;
            }

            set
            {
                if (_bitmapData != value)
                {
                    _bitmapData = value;
                    OnPropertyChanged("BitmapData");
                }
            }
        }


        public string LinkToUploadedFile
        {
            get { return _linkToUploadedFile; }
        }


        /// <summary>
        /// Removes any file at destinationPath, first through the shell and, if that reports
        /// failure, with File.Delete, then moves the source there. A move error is shown through
        /// DisplayError and yields false, which the finish handler turns into a failed export.
        /// </summary>
        private bool ReplaceFile(string sourcePath, string destinationPath)
        {
            if (File.Exists(destinationPath))
            {
                if (!ShellAPI.DeleteFileOperation(destinationPath))
                {
                    // Fallback just in case
                    File.Delete(destinationPath);
                }
            }

            try
            {
                File.Move(sourcePath, destinationPath);
            }
            catch (Exception ex)
            {
                OnTransformerServiceDisplayError(this, new DisplayErrorEventArgs(ex.Message, ErrorHandlerConstants.MB_ICONERROR));
                return false;
            }
            return true;
        }

        private void OnTransformerServiceTransformationFinished(object sender,
                                                                TransformationFinishedEventArgs e)
        {
            // Progress and preview are cleared first, whatever the outcome of the run.
            ProgressStatus = string.Empty;
            ProgressValue = 0;

            BitmapData = null;

            Guid targetType = _exportModel.ExportTypeSelectorModel.TargetType;

            // For the web target the file at TargetFilePath is treated as a preview and removed
            // whether or not the run succeeded; delete errors are ignored.
            if (targetType == ExporterDefines.WebTargetGuid)
            {
                string previewFileName = _exportModel.ControlPanelModel.TargetFilePath;

                if (File.Exists(previewFileName))
                {
                    try
                    {
                        File.Delete(previewFileName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Now handle the actual exported file
            //
            if (e.IsSucceed)
            {
                string finalTargetFileName = _exportModel.ControlPanelModel.TargetFilePath;

                // DVD and web exporters write directly into the provided contents,
                // so the file move is skipped for them.
                bool isSpecialExporter = ((targetType == ExporterDefines.DvdTargetGuid) ||
                                          (targetType == ExporterDefines.WebTargetGuid));

                // For standard exporters - move the temporary file to the final target.
                //
                if (!isSpecialExporter && !ReplaceFile(_exportModel.ControlPanelModel.TempFilePath, finalTargetFileName))
                {
                    // A failed move turns a successful run into a failure, so views receive
                    // IsSucceed false.
                    e = new TransformationFinishedEventArgs(false);
                }
            }
            else
            {
                // After a failed run the temporary file is removed; delete errors are ignored and
                // the target path is not touched.
                string tempFileName = _exportModel.ControlPanelModel.TempFilePath;
                if (File.Exists(tempFileName))
                {
                    try
                    {
                        File.Delete(tempFileName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            ThreadStart notifyViewsHandler = () =>
                {
                    // Notify Views

                    EventHandler<TransformationFinishedEventArgs> handler = TransformationFinished;
                    if (handler != null)
                    {
                        handler(this, e);
                    }
                };

            // BeginInvoke queues the notification and returns at once, so views are told only
            // after the file work above is complete, without this handler waiting for them.
            _dispatcher.BeginInvoke(notifyViewsHandler);
        }

        private void OnTransformerServiceUpdate(object sender, UpdateEventArgs e)
        {
            // A Permille of uint.MaxValue leaves ProgressValue unchanged; other values become a
            // percentage by integer division, e.g. 537 gives 53.
            if (e.Permille != uint.MaxValue)
            {
                ProgressValue = e.Permille / 10;
            }

            // With autonaming on and a file target, the status shows the target's file name plus
            // the update text, and UploadLink text is not stored as the link in this branch.
            if (_exportModel.ControlPanelModel.EnableAutonaming &&
                _transformerService.TargetType == ExporterDefines.FileTargetGuid)
            {
                ProgressStatus = string.Format(
                    LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportProgress.TextBlock.Status/Autonaming"),
                    Path.GetFileName(_exportModel.ControlPanelModel.TargetFilePath), e.Text);
            }
            else
            {
                // An UploadLink update records its text as the link and leaves the status text as
                // it was.
                if (e.Stage == UpdateEventArgs.UpdateEventArgsStage.UploadLink)
                {
                    _linkToUploadedFile = e.Text;
                }
                else
                {
                    ProgressStatus = string.Format(LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportProgress.TextBlock.Status"), e.Text);
                }
            }

            // A null bitmap keeps the previous preview in place.
            if (e.BitmapData != null)
            {
                BitmapData = e.BitmapData;
            }
        }

        private void OnTransformerServiceDisplayError(object sender, DisplayErrorEventArgs e)
        {
            ThreadStart delegateErrorMessage =
                () =>
                    {
                        // Notify Views

                        EventHandler<DisplayErrorEventArgs> handler = DisplayError;
                        if (handler != null)
                        {
                            handler(this, e);
                        }
                    };

            // Invoke blocks the calling thread until views have handled the error; ReplaceFile
            // also reports through this method.
            _dispatcher.Invoke(delegateErrorMessage);
        }

        /// <summary>
        /// Pass QueryLogin events to the ui
        /// </summary>
        private void OnTransformerServiceQueryLogin(object sender, QueryLoginEventArgs e)
        {
            // Notify UI
            QueryLogin(this, e);
        }

        /// <summary>
        /// Requests are forwarded only when they carry bitmap data and a view has subscribed.
        /// </summary>
        private void OnTransformerServiceQueryBitmapBuffer(object sender, QueryBitmapBufferEventArgs e)
        {
            if (e.BitmapData != null)
            {
                if (QueryBitmapBuffer != null)
                {
                    QueryBitmapBuffer(this, e);
                }
            }
        }

        public override void Initialize(MVCInfo info)
        {
            // The finish and update handlers read the control panel and type selector of this root
            // model, so it must be an IExportModel.
            _exportModel = FindRootModel() as IExportModel;
            if (_exportModel == null)
            {
                throw new InvalidOperationException("Can not get export model");
            }

            // Subscriptions are made before base initialization; Shutdown removes the same five.
            _transformerService.TransformationFinished += OnTransformerServiceTransformationFinished;
            _transformerService.Update += OnTransformerServiceUpdate;
            _transformerService.DisplayError += OnTransformerServiceDisplayError;
            _transformerService.QueryLogin += OnTransformerServiceQueryLogin;
            _transformerService.QueryBitmapBuffer += OnTransformerServiceQueryBitmapBuffer;

            base.Initialize(info);
        }

        public override bool Shutdown()
        {
            // Unsubscribing stops the service from calling into this model after shutdown.
            _transformerService.TransformationFinished -= OnTransformerServiceTransformationFinished;
            _transformerService.Update -= OnTransformerServiceUpdate;
            _transformerService.DisplayError -= OnTransformerServiceDisplayError;
            _transformerService.QueryLogin -= OnTransformerServiceQueryLogin;
            _transformerService.QueryBitmapBuffer -= OnTransformerServiceQueryBitmapBuffer;

            return base.Shutdown();
        }
    }
}
