using System;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.Api;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.VideoPreview
{
    /// <summary>
    /// Preview of the exported movie in the host's preview player; its mark in/out
    /// select the exported range
    /// </summary>
    public class VideoPreviewModel : Model, IVideoPreviewModel
    {
        #region Private Members

        private IExportModel _exportModel;
        private IPreviewMediaPlayerModel _previewMediaPlayerModel;
        private IDocument _source;

        #endregion

        #region Properties

        public string Description
        {
            get { return "Video preview model"; }
        }

        /// <summary>
        /// The host's preview player, created in Initialize
        /// </summary>
        public IPreviewMediaPlayerModel PreviewMediaPlayerModel
        {
            get { return _previewMediaPlayerModel; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the document to export into the player
        /// </summary>
        /// <param name="source">document to export</param>
        public void Load(IDocument source)
        {
            _source = source;
            _previewMediaPlayerModel.Load(source);
        }

        /// <summary>
        /// Releases the player's document (before the export starts)
        /// </summary>
        public void UnloadPlayer()
        {
            _previewMediaPlayerModel.Unload();
        }

        /// <summary>
        /// Loads the document into the player again (after the export)
        /// </summary>
        public void ReloadPlayer()
        {
            if (_source != null)
            {
                _previewMediaPlayerModel.Load(_source);
            }
        }

        /// <summary>
        /// Sets the player's mark in/out as the exported range
        /// </summary>
        public void ForceSetMarkInOut()
        {
            _exportModel.ExecuteSelectMarkInOutCommand(_previewMediaPlayerModel.MarkIn, _previewMediaPlayerModel.MarkOut);
        }

        #endregion

        #region Model

        public override void Initialize(MVCInfo info)
        {
            _exportModel = FindRootModel() as IExportModel;
            if (_exportModel == null)
            {
                throw new InvalidOperationException("Can not get export model");
            }

            _previewMediaPlayerModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
            if (_previewMediaPlayerModel == null)
            {
                throw new InvalidOperationException("Can not get preview media player model");
            }
            AddNestedModel(_previewMediaPlayerModel);

            base.Initialize(info);
        }

        public override bool Shutdown()
        {
            return base.Shutdown();
        }

        #endregion
    }
}
