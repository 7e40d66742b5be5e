/*
 * Presents the export format model's preset details in a WPF user control: the view makes itself
 * the control's data context and exposes the preset text and visibility flags as change-notifying
 * properties. Initialize subscribes to the model's property changes and Shutdown removes that
 * subscription, so the two must be paired, and Model must already be an IExportFormatModel when
 * Initialize runs. Each "PresetDetailsSettings" change rebuilds the video and audio detail strings
 * and the caption, hides them for cloud exports, and copies the parameter media details into the
 * shared BraverenStudio.ParameterExportDescription.
 */
using System;
using Braveren.PinnacleServices;
using Braveren.NGStudio.Api;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using Braveren.NGStudio.EditorComponents.Export;
using Braveren.AppFramework;
using Braveren.NGStudio.EditorComponents.Export.Dialogs;
using Braveren.PinnacleServices.AssetDb;
using Braveren.NGStudio.JohanssonTools;
using Braveren.LocalizationTools;
using Braveren.NGStudio.EditorComponents.Export.Settings;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat
{
    public class ExportFormatDetailsView : Braveren.AppFramework.WPF.View
    {
        /// <summary>
        /// Two ids defined for this view; the constructor accepts any non-empty id and ViewName
        /// returns it.
        /// </summary>
        public const string ViewId = "ExportFormatDetailsView";
        public const string AdvancedViewId = "AdvancedExportFormatDetailsView";

        private string _viewId;
        private ExportFormatDetailsControl _userControl;
        private string _videoPresetDetails;
        private string _audioPresetDetails;
        private string _presetDescription;
        /// <summary>
        /// All three visibility flags start true and are recomputed on every preset update.
        /// </summary>
        private bool _videoPresetDetailsVisible = true;
        private bool _audioPresetDetailsVisible = true;
        private bool _descriptionCaptionVisible = true;

        /// <summary>
        /// A null or empty id throws InvalidOperationException; the control is created here but
        /// bound to this view only in Initialize.
        /// </summary>
        public ExportFormatDetailsView(string viewId)
        {
            if (String.IsNullOrEmpty(viewId))
            {
                throw new InvalidOperationException("View id is null");
            }

            _viewId = viewId;
            _userControl = new ExportFormatDetailsControl();
        }


        public string PresetDescription
        {
            get { return _presetDescription; }
            // This setter and the ones below raise PropertyChanged only when the value actually
            // changes, so bindings are not refreshed for equal values.
            set { if (_presetDescription != value) { _presetDescription = value; OnPropertyChanged("PresetDescription"); } }
        }

        public bool VideoPresetDetailsVisible
        {
            get
            {
                return _videoPresetDetailsVisible;
            }
            set
            {
                if (_videoPresetDetailsVisible != value)
                {
                    _videoPresetDetailsVisible = value;
                    OnPropertyChanged("VideoPresetDetailsVisible");
                }
            }
        }

        public string VideoPresetDetails 
        {
            get
            {
                return _videoPresetDetails;
            }
            set
            {
                if (_videoPresetDetails != value)
                {
                    _videoPresetDetails = value;
                    OnPropertyChanged("VideoPresetDetails");
                }
            }
        }

        public bool AudioPresetDetailsVisible
        {
            get
            {
                return _audioPresetDetailsVisible;
            }
            set
            {
                if (_audioPresetDetailsVisible != value)
                {
                    _audioPresetDetailsVisible = value;
                    OnPropertyChanged("AudioPresetDetailsVisible");
                }
            }
        }

        public string AudioPresetDetails
        {
            get
            {
                return _audioPresetDetails;
            }
            set
            {
                if (_audioPresetDetails != value)
                {
                    _audioPresetDetails = value;
                    OnPropertyChanged("AudioPresetDetails");
                }
            }
        }
        public bool DescriptionCaptionVisible
        {
            get
            {
                return _descriptionCaptionVisible;
            }
            set
            {
                if (_descriptionCaptionVisible != value)
                {
                    _descriptionCaptionVisible = value;
                    OnPropertyChanged("DescriptionCaptionVisible");
                }
            }
        }

        /// <summary>
        /// Null when the model is not an IExportFormatModel; Initialize, Shutdown and
        /// UpdatePresetDetails use it without a check.
        /// </summary>
        private IExportFormatModel ExportFormatModel
        {
            get
            {
                return Model as IExportFormatModel;
            }
        }

        public override string ViewName
        {
            get { return _viewId; }
        }

        public override System.Windows.FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public override void Initialize(MVCInfo info)
        {
            // The control binds to this view's properties, not directly to the model.
            _userControl.DataContext = this;

            ExportFormatModel.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);

            base.Initialize(info);
        }

        public override void Shutdown()
        {
            // Removal with a new delegate works because delegates for the same method and target
            // compare equal.
            ExportFormatModel.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);


            base.Shutdown();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the preset details triggers a rebuild.
            if (e.PropertyName == "PresetDetailsSettings")
                UpdatePresetDetails();
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }
        /// <summary>
        /// Clears the shared export description, then fills it only when the media details list has
        /// at least seven entries, read by position: 0 video codec, 1 audio codec, 2 width, 3
        /// height, 4 bitrate, 5 frame rate, 6 scan type. With six or fewer entries it stays
        /// cleared.
        /// </summary>
        private void GetMediaDetail()
        {
            IOperatorPropertyDescription description = ExportFormatModel.GetParameterMediaDetails();
            BraverenStudio.ParameterExportDescription.Clear();
            if (description != null && description.Details != null && description.Details.Count > 6)
            {
                BraverenStudio.ParameterExportDescription.ExportVideoCodec = description.Details[0];
                BraverenStudio.ParameterExportDescription.ExportAudioCodec = description.Details[1];

                BraverenStudio.ParameterExportDescription.ExportWidth = description.Details[2];
                BraverenStudio.ParameterExportDescription.ExportHeight = description.Details[3];
                BraverenStudio.ParameterExportDescription.ExportBitrate = description.Details[4];
                BraverenStudio.ParameterExportDescription.ExportFramerate = description.Details[5];

                BraverenStudio.ParameterExportDescription.ExportScanType = description.Details[6];
            }
        }
        
        /// <summary>
        /// Both detail strings are cleared first, so a missing description leaves them empty while
        /// the caption keeps its previous value. Details ["v", "a"] set both texts; details ["v"]
        /// set the video text and leave audio empty and hidden.
        /// </summary>
        private void UpdatePresetDetails()
        {
            VideoPresetDetails = String.Empty;
            AudioPresetDetails = String.Empty;

            IOperatorPropertyDescription description = ExportFormatModel.GetParameterSetDetails();
            GetMediaDetail();

            if (description != null && description.Details.Count > 0)
            {
                VideoPresetDetails = description.Details[0];
                AudioPresetDetails = description.Details.Count > 1 ? description.Details[1] : String.Empty;
                PresetDescription = description.Caption;
            }
            // Cloud exports hide the video details, audio details and caption whatever their
            // content.
            VideoPresetDetailsVisible = !String.IsNullOrEmpty(VideoPresetDetails) && !ExportFormatModel.IsCloudExport;
            AudioPresetDetailsVisible = !String.IsNullOrEmpty(AudioPresetDetails) && !ExportFormatModel.IsCloudExport;
            DescriptionCaptionVisible = !ExportFormatModel.IsCloudExport;
        }
    }
}
