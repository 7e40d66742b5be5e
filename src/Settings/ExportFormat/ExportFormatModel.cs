using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// Export format model: the transformer (output format), its preset and the format options
    /// </summary>
    public class ExportFormatModel : Model, IExportFormatModel
    {
        #region Fields

        /// <summary>
        /// True while the chosen preset is the "smart" one (its XML holds a Preset named NULL)
        /// </summary>
        public static bool chooseSmartFlag = false;

        /// <summary>
        /// The NULL (smart) transformer, hidden by the views
        /// </summary>
        private static readonly Guid _nullTransformerGuid = new Guid("a2aec445-36c2-46d2-b1e3-d993f77bb6c3");

        private ITransformerService _transformerService;
        private Dispatcher _dispatcher;
        private IExportModel _exportModel;
        private bool _isCloudExport;
        private IOperatorPreset _preset;
        private S3DType _s3dType = S3DType.Default;
        private PreProcessingType _preProcessingType = PreProcessingType.Automatic;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ExportFormatModel()
        {
            ITransformerService transformerService = PublicInterface.Get<ITransformerService>();
            if (transformerService == null)
            {
                throw new InvalidOperationException("Can not find transformer service");
            }

            _transformerService = transformerService;
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        #endregion

        #region Events

        /// <summary>
        /// Device access changed
        /// </summary>
        public event EventHandler DeviceAccessChanged;

        /// <summary>
        /// Asks the view for the export settings (advanced settings dialog)
        /// </summary>
        public event EventHandler<QuerySettingsEventArgs> QuerySettings;

        #endregion

        #region IExportFormatModel

        /// <summary>
        /// Gets the transformers of the current export type
        /// </summary>
        public IList<IOperatorTypeDescription> GetTransformers()
        {
            return new List<IOperatorTypeDescription>(_transformerService.Transformers);
        }

        /// <summary>
        /// Gets the editor descriptions of the transformers
        /// </summary>
        public IList<IOperatorEditorDescription> GetEditorDescriptions()
        {
            return new List<IOperatorEditorDescription>(_transformerService.EditorDescriptions);
        }

        /// <summary>
        /// Gets the current transformer
        /// </summary>
        public OperatorId GetTransformer()
        {
            return _transformerService.CurrentTransformer;
        }

        /// <summary>
        /// Selects a transformer and applies its default preset
        /// </summary>
        public void SetTransformer(OperatorId transformer)
        {
            if (transformer.Operator == Guid.Empty)
            {
                OnPropertyChanged("SelectedTransformer");
                return;
            }

            if (transformer == _transformerService.CurrentTransformer)
            {
                return;
            }

            _transformerService.CurrentTransformer = transformer;
            if (_exportModel.ExportCollection != null)
            {
                _exportModel.ExecuteSelectTransformerCommand(transformer);
            }

            OnPropertyChanged("SelectedTransformer");
            OnPropertyChanged("UpdatePresets");
            OnPropertyChanged("SelectedS3DType");

            ApplyDefaultPreset();
        }

        /// <summary>
        /// Gets the presets of the current transformer
        /// </summary>
        public IEnumerable<IOperatorPreset> GetPresets()
        {
            OperatorId current = GetTransformer();
            IOperatorTypeDescription transformer = GetTransformers().FirstOrDefault(t => t != null && t.ID == current);

            return transformer != null ? transformer.Presets : new List<IOperatorPreset>();
        }

        /// <summary>
        /// Gets the current preset
        /// </summary>
        public IOperatorPreset GetPreset()
        {
            return _preset;
        }

        /// <summary>
        /// Applies a preset to the export collection
        /// </summary>
        public void SetPreset(IOperatorPreset preset)
        {
            if (preset == null)
            {
                return;
            }

            _preset = preset;
            chooseSmartFlag = IsSmartPreset(preset);

            if (_exportModel.ExportCollection != null)
            {
                _exportModel.ExecuteApplyPresetCommand(preset);
            }

            OnPropertyChanged("SelectedPreset");
            OnPropertyChanged("PresetDetailsSettings");
        }

        /// <summary>
        /// Applies the preset of the current transformer with the given id
        /// </summary>
        public void SetPreset(int presetID)
        {
            IOperatorPreset preset = GetPresets().FirstOrDefault(p => p.PresetID == presetID);
            if (preset != null)
            {
                SetPreset(preset);
            }
        }

        /// <summary>
        /// Gets the condition environment of the presets
        /// </summary>
        public IConditionEnvironment ConditionEnvironment
        {
            get { return _transformerService.Get(typeof(IConditionEnvironment)) as IConditionEnvironment; }
        }

        /// <summary>
        /// Gets the description of the export parameter set (caption, video and audio line)
        /// </summary>
        public IOperatorPropertyDescription GetParameterSetDetails()
        {
            IExportCollection collection = _exportModel.ExportCollection;
            return collection != null && collection.ParameterSet != null ? collection.ParameterSet.GetDescription() : null;
        }

        /// <summary>
        /// Gets the media details of the export parameter set
        /// </summary>
        public IOperatorPropertyDescription GetParameterMediaDetails()
        {
            IExportCollection collection = _exportModel.ExportCollection;
            return collection != null && collection.ParameterSet != null ? collection.ParameterSet.GetMediaDescription() : null;
        }

        /// <summary>
        /// Gets the video format of the exported movie
        /// </summary>
        public VideoFormat ExportVideoFormat
        {
            get { return _exportModel.ExportVideoFormat; }
        }

        /// <summary>
        /// Gets the S3D types the current transformer offers
        /// </summary>
        public IEnumerable<S3DType> GetS3DTypes()
        {
            if (GetTransformer().Operator == Guid.Empty)
            {
                return new S3DType[0];
            }

            return new[] { S3DType.Default, S3DType.Anaglyph };
        }

        public S3DType GetS3DType()
        {
            return _s3dType;
        }

        public void SetS3DType(S3DType type)
        {
            if (type != _s3dType)
            {
                _s3dType = type;
                OnPropertyChanged("SelectedS3DType");
                OnPropertyChanged("PresetDetailsSettings");
            }
        }

        public PreProcessingType GetPreProcessingType()
        {
            return _preProcessingType;
        }

        public void SetPreProcessingType(PreProcessingType type)
        {
            if (type != _preProcessingType)
            {
                _preProcessingType = type;
                OnPropertyChanged("SelectedPreProcessingType");
            }
        }

        /// <summary>
        /// Gets or sets whether the export goes to the web (cloud)
        /// </summary>
        public bool IsCloudExport
        {
            get { return _isCloudExport; }
            set
            {
                if (value != _isCloudExport)
                {
                    _isCloudExport = value;
                    OnPropertyChanged("IsCloudExport");
                    OnPropertyChanged("PresetDetailsSettings");
                }
            }
        }

        /// <summary>
        /// Gets whether the export goes to MyDVD
        /// </summary>
        public bool IsMyDVDExport
        {
            get { return _transformerService.TargetType == ExporterDefines.MyDvdTargetGuid; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Applies the first enabled preset of the current transformer
        /// </summary>
        private void ApplyDefaultPreset()
        {
            List<IOperatorPreset> presets = GetPresets().ToList();
            IOperatorPreset preset =
                presets.FirstOrDefault(p => p.CheckConditions(null, MTime.Zero, ConditionEnvironment) == ConditionAction.Enable)
                ?? presets.FirstOrDefault();

            if (preset != null)
            {
                SetPreset(preset);
            }
            else
            {
                _preset = null;
                chooseSmartFlag = false;
                OnPropertyChanged("SelectedPreset");
                OnPropertyChanged("PresetDetailsSettings");
            }
        }

        /// <summary>
        /// Whether the preset is the smart one
        /// </summary>
        private static bool IsSmartPreset(IOperatorPreset preset)
        {
            foreach (XmlElement node in preset.XML.GetElementsByTagName("Preset"))
            {
                if (node.GetAttribute("name") == "NULL")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Selects the first transformer of a new export type, or lets the views resync
        /// </summary>
        private void SelectDefaultTransformer()
        {
            IOperatorTypeDescription first = null;
            if (GetTransformer() == OperatorId.Empty)
            {
                first = GetTransformers().FirstOrDefault(t => t != null && t.ID.Operator != _nullTransformerGuid);
            }

            if (first != null)
            {
                SetTransformer(first.ID);
            }
            else
            {
                if (GetTransformer() == OperatorId.Empty)
                {
                    _preset = null;
                    chooseSmartFlag = false;
                }

                OnPropertyChanged("UpdatePresets");
                OnPropertyChanged("SelectedTransformer");
                OnPropertyChanged("SelectedPreset");
                OnPropertyChanged("PresetDetailsSettings");
            }
        }

        private void OnExportTypeSelectorModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TargetType")
            {
                OnTargetTypeChanged();
            }
        }

        private void OnTargetTypeChanged()
        {
            OnPropertyChanged("UpdateTransformers");

            // The views select their items after this turn: select the default then
            _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(SelectDefaultTransformer));
        }

        private void OnExportDocumentChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("SelectedPreset");
            OnPropertyChanged("SelectedS3DType");
            OnPropertyChanged("PresetDetailsSettings");
        }

        #endregion

        #region Model

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return "Export format model"; }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="info">mvc information</param>
        public override void Initialize(MVCInfo info)
        {
            _exportModel = FindRootModel() as IExportModel;
            if (_exportModel == null)
            {
                throw new InvalidOperationException("Can't get ExportModel");
            }

            _exportModel.ExportTypeSelectorModel.PropertyChanged += OnExportTypeSelectorModelPropertyChanged;
            _exportModel.ExportDocumentChanged += OnExportDocumentChanged;

            if (_exportModel.ExportTypeSelectorModel.TargetType != Guid.Empty)
            {
                OnTargetTypeChanged();
            }

            base.Initialize(info);
        }

        /// <summary>
        /// Shutdown
        /// </summary>
        /// <returns>whether shutdown is success</returns>
        public override bool Shutdown()
        {
            _exportModel.ExportTypeSelectorModel.PropertyChanged -= OnExportTypeSelectorModelPropertyChanged;
            _exportModel.ExportDocumentChanged -= OnExportDocumentChanged;

            return base.Shutdown();
        }

        #endregion
    }
}
