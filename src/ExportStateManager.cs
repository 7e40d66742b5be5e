using System;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export
{
    /// <summary>
    /// State machine of the export: starts the render through the transformer service,
    /// stops and cancels it, and always ends in Stopped
    /// </summary>
    public class ExportStateManager : IExportStateManager
    {
        #region Private Members

        private readonly object _lock = new object();
        private ITransformerService _transformerService;
        private ExportState _state = ExportState.Stopped;
        private bool _isExportSucceed;

        /// <summary>
        /// A started transformation has not finished yet
        /// </summary>
        private bool _finishPending;

        /// <summary>
        /// The running transformation is asked to stop
        /// </summary>
        private volatile bool _cancelRequested;

        /// <summary>
        /// DeInitialization was called while a transformation was pending
        /// </summary>
        private bool _deinitialized;

        #endregion

        #region Properties

        /// <summary>
        /// Current export state; "State" is raised on every change, from any thread
        /// </summary>
        public ExportState State
        {
            get { return _state; }
        }

        /// <summary>
        /// Result of the last export, set before the state returns to Stopped
        /// </summary>
        public bool IsExportSucceed
        {
            get { return _isExportSucceed; }
        }

        /// <summary>
        /// File the transformer renders into; set by the ExportStarted handlers
        /// </summary>
        public string OutputFilePath { get; set; }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised by Start on the calling thread before the transformation starts;
        /// a handler may veto the export with Stop
        /// </summary>
        public event EventHandler ExportStarted;

        #endregion

        #region Initialization

        public void Initialization()
        {
            _transformerService = PublicInterface.Get<ITransformerService>();
            if (_transformerService == null)
            {
                throw new InvalidOperationException("Can not find transformer service");
            }

            _transformerService.TransformationFinished += OnTransformationFinished;
            _transformerService.Update += OnTransformerUpdate;
            _isExportSucceed = false;
        }

        public void DeInitialization()
        {
            bool stopped;
            lock (_lock)
            {
                _deinitialized = true;
                stopped = _state == ExportState.Stopped;
            }

            if (stopped)
            {
                DetachTransformer();
            }
            else
            {
                // the handlers stay attached until the cancelled transformation finishes
                Stop();
            }
        }

        #endregion

        #region IExportStateManager Members

        public void Start()
        {
            lock (_lock)
            {
                if (_state != ExportState.Stopped)
                {
                    return;
                }
                _isExportSucceed = false;
                _cancelRequested = false;
                OutputFilePath = null;
                _state = ExportState.Running;
            }
            OnPropertyChanged("State");

            EventHandler handler = ExportStarted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }

            lock (_lock)
            {
                if (_state != ExportState.Running)
                {
                    return;
                }
                _finishPending = true;
            }

            bool started = false;
            try
            {
                started = _transformerService.Transform(OutputFilePath);
            }
            catch (Exception ex)
            {
                ExportDebug.Write(ExportDebugLevel.Error, "ExportStateManager", "Transformation failed to start: " + ex.Message);
            }

            if (!started)
            {
                lock (_lock)
                {
                    _finishPending = false;
                }
                Finish(false);
            }
        }

        public void Stop()
        {
            bool finishNow = false;
            bool changed = false;
            lock (_lock)
            {
                if (_state == ExportState.Stopped)
                {
                    return;
                }

                _cancelRequested = true;
                if (!_finishPending)
                {
                    finishNow = true;
                }
                else if (_state == ExportState.Running)
                {
                    _state = ExportState.Cancelling;
                    changed = true;
                }
            }

            if (changed)
            {
                OnPropertyChanged("State");
            }
            if (finishNow)
            {
                Finish(false);
            }
        }

        /// <summary>
        /// Requests the cancel again (pressed while Cancelling)
        /// </summary>
        public void Cancel()
        {
            Stop();
        }

        #endregion

        #region Private Methods

        private void Finish(bool succeed)
        {
            bool detach;
            lock (_lock)
            {
                _isExportSucceed = succeed;
                _cancelRequested = false;
                _state = ExportState.Stopped;
                detach = _deinitialized;
            }
            OnPropertyChanged("State");

            if (detach)
            {
                DetachTransformer();
            }
        }

        private void DetachTransformer()
        {
            _transformerService.TransformationFinished -= OnTransformationFinished;
            _transformerService.Update -= OnTransformerUpdate;
        }

        private void OnTransformerUpdate(object sender, UpdateEventArgs e)
        {
            if (_cancelRequested)
            {
                e.CancelTransform = true;
            }
        }

        private void OnTransformationFinished(object sender, TransformationFinishedEventArgs e)
        {
            lock (_lock)
            {
                if (!_finishPending)
                {
                    return;
                }
                _finishPending = false;
            }
            Finish(e.IsSucceed);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
