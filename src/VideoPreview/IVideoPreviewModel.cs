/*
 * Declares a video preview model that exposes a preview media player model and has calls to unload
 * and reload the player and to force the mark in/out.
 */
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.Api;

namespace Braveren.NGStudio.EditorComponents.Export.VideoPreview {

   public interface IVideoPreviewModel :
      IModel
   {
      #region Properties

      IPreviewMediaPlayerModel PreviewMediaPlayerModel { get; }

      #endregion

      #region Public Methods

      void UnloadPlayer();

      void ReloadPlayer();

      void ForceSetMarkInOut();

      #endregion
}
}
