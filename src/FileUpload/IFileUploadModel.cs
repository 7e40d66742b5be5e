using Braveren.AppFramework.WPF;
using System.Collections.Generic;
using Braveren.PinnacleServices.AssetDb;

namespace Braveren.NGStudio.EditorComponents.Export.FileUpload
{
    public interface IFileUploadModel : IModel
    {
        /// <summary>
        /// List of assets to be uploaded
        /// </summary>
        IList<IDbObject> Assets { get; set; }

        /// <summary>
        /// Provider that should be used for upload.
        /// If an empty string is passed phe preferred provider should be used
        /// </summary>
        string UploadProviderName { get; set; }

        /// <summary>
        /// The URL of the provider the service creates for the user session.
        /// String.Empty if the model is not in a state where a provider exists
        /// </summary>
        string UploadProviderUrl { get;}

        /// <summary>
        /// Indicates the current state of the model.
        /// </summary>
        FileUploadModelState State { get; set; }

        /// <summary>
        /// Creates a local message string that informs the user about the current state.
        /// The message might be empty
        /// </summary>
        string GetStateMessage();

        /// <summary>
        /// Call after Initialize has built the job. On false, State is UploadError and
        /// GetStateMessage gives the reason.
        /// </summary>
        bool InitUpload();
        bool EndUpload();

        /// <summary>
        /// Status updates are raised only while State is Uploading. Stop polling before the model
        /// is shut down.
        /// </summary>
        void StartUploadStatePolling();
        void StopUploadStatePolling();

        /// <summary>
        /// FilesTotal is set by InitUpload and FilesDone by each polling tick.
        /// </summary>
        int FilesTotal { get;}
        int FilesDone { get;}
    }
}
