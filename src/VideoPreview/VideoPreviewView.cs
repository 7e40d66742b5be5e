/*
 * Hosts the preview player's own view inside a VideoPreviewControl, whose data context is this
 * view. CreateChildViews asks the model-view manager for a view of the model's preview player,
 * nests it, and exposes its element through PlayerElement. Shutdown clears the data context before
 * the base shutdown.
 */
using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.VideoPreview
{
    /// <summary>
    /// Shows the view of the host's preview player
    /// </summary>
    public class VideoPreviewView : View
    {
        #region Constants

        public const string ViewId = "VideoPreviewView";

        #endregion

        #region Private Members

        private VideoPreviewControl _userControl;
        /// <summary>
        /// Stays null until CreateChildViews gets a player view from the manager.
        /// </summary>
        private IView _playerView;

        #endregion

        #region Constructor

        public VideoPreviewView()
        {
            _userControl = new VideoPreviewControl();
        }

        #endregion

        #region Properties

        public IVideoPreviewModel VideoPreviewModel
        {
            // Null when the assigned model is not an IVideoPreviewModel.
            get { return Model as IVideoPreviewModel; }
        }

        /// <summary>
        /// The player's own control
        /// </summary>
        public FrameworkElement PlayerElement
        {
            // Null until a player view has been created and nested.
            get { return _playerView != null ? _playerView.UIElement : null; }
        }

        #endregion

        #region View

        public override string ViewName
        {
            get { return ViewId; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public override void Initialize(MVCInfo info)
        {
            _userControl.DataContext = this;

            base.Initialize(info);
        }

        public override void Shutdown()
        {
            // Cleared before the base shutdown, so the control no longer binds to this view.
            _userControl.DataContext = null;

            base.Shutdown();
        }

        /// <summary>
        /// Creates the player's view
        /// </summary>
        public override void CreateChildViews()
        {
            // Skips creation when a player view already exists, so repeated calls add only one, or
            // when there is no suitable model.
            if (_playerView == null && VideoPreviewModel != null)
            {
                // Asks for the player's view at expert level with no config.
                _playerView = ModelViewManager.GetView(VideoPreviewModel.PreviewMediaPlayerModel, new MvViewHint(MvExpertLevel.Expert, null));
                if (_playerView != null)
                {
                    AddNestedView(_playerView);
                }
            }

            base.CreateChildViews();
        }

        #endregion
    }
}
