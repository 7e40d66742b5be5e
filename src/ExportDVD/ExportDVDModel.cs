/*
 * Works out how much of a chosen disc size the export would fill and which drive would write it,
 * and hands these values to bindings through property-change notifications. Initialize finds the
 * root export model, gets device access, subscribes to device, document and format events and
 * computes once; Shutdown removes those subscriptions and disposes the device access, so
 * Initialize must run first. Each document change reads target size and device id back from the
 * export collection's parameter set and recalculates, while choices made here go to the document
 * as interpolation commands on the root model. Disc names are kept in a static list keyed by
 * preset id and transformer name, which every instance of the model shares.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.ElromexTools;
using Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat;
using Braveren.NGStudio.EditorComponents.Export.Settings.PresetFormat;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// Disc export model: target disc size, space and play time, disc name and device writers
    /// </summary>
    public class ExportDVDModel : Model, IExportDVDModel
    {
        #region Fields

        /// <summary>
        /// Decimal megabytes: the first size type's 4700 becomes 4,700,000,000 bytes in
        /// Recalculate.
        /// </summary>
        private const ulong BytesPerMegabyte = 1000000;
        private const string StringPrefix = "Braveren.NGStudio.EditorComponents.Export.ExportDVD.ExportDVDModel.";

        // Disc names given per preset and transformer, kept for the session
        private static readonly List<SavedDiscName> _savedDiscNames = new List<SavedDiscName>();

        /// <summary>
        /// Dispatcher of the constructing thread; device events and deferred sends are posted to
        /// it, so they run on that thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private IExportModel _rootModel;
        private IPresetFormatModel _presetFormatModel;
        /// <summary>
        /// Comes from the module manager or, if that call throws, is a FakeDeviceAccess; Shutdown
        /// disposes it through an IDisposable cast.
        /// </summary>
        private IExportDeviceAccess _deviceAccess;

        private readonly ObservableCollection<ExportParameterValue> _targetSizeTypes;
        private ExportParameterValue _selectedTargetSizeType;
        /// <summary>
        /// A single instance that is changed in place, so bound views keep the same collection.
        /// </summary>
        private readonly ObservableCollection<IExportDeviceWriter> _exportDeviceWriters = new ObservableCollection<IExportDeviceWriter>();
        private IExportDeviceWriter _selectedExportDeviceWriter;

        private readonly string _defaultDiscName;
        private string _discName;

        /// <summary>
        /// Set only by Recalculate; space values are bytes and play times use the unit of the
        /// PlayTime parameter.
        /// </summary>
        private ulong _freeSpace;
        private ulong _usedSpace;
        private ulong _mediaSize;
        private uint _freePlayTime;
        private uint _usedPlayTime;
        private uint _mediaPlayTime;
        private uint _videoQuality;
        /// <summary>
        /// Starts true, so a model that has not calculated yet reports no shortage.
        /// </summary>
        private bool _isEnoughSpace = true;
        /// <summary>
        /// Only ever set to true, so each instance posts the default target size at most once.
        /// </summary>
        private bool _isTargetSizeSent;

        #endregion

        public ExportDVDModel()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            _defaultDiscName = LocalizationHelper.GetString(StringPrefix + "DefaultDiscName");
            _discName = _defaultDiscName;

            // Value is the nominal capacity in MB
            _targetSizeTypes = new ObservableCollection<ExportParameterValue>
            {
                new ExportParameterValue(LocalizationHelper.GetString(StringPrefix + "TargetSizeDVD5"), 4700),
                new ExportParameterValue(LocalizationHelper.GetString(StringPrefix + "TargetSizeDVD9"), 8500),
                new ExportParameterValue(LocalizationHelper.GetString(StringPrefix + "TargetSizeBD25"), 25000),
                new ExportParameterValue(LocalizationHelper.GetString(StringPrefix + "TargetSizeBD50"), 50000)
            };
            // The first entry is selected until the document reports a matching target size.
            _selectedTargetSizeType = _targetSizeTypes[0];
        }

        #region Properties

        public string Description
        {
            get { return "Export DVD model"; }
        }

        public ExportParameterValue SelectedTargetSizeType
        {
            get { return _selectedTargetSizeType; }
            // Changes only the local selection and recomputes; sending the size to the document is
            // done by SelectTargetSizeType.
            set
            {
                // WPF pushes null while the list is rebuilt
                if (value != null && !value.Equals(_selectedTargetSizeType))
                {
                    _selectedTargetSizeType = value;
                    OnPropertyChanged("SelectedTargetSizeType");
                    Recalculate();
                }
            }
        }

        public ObservableCollection<ExportParameterValue> TargetSizeTypes
        {
            get { return _targetSizeTypes; }
        }

        public bool IsEnoughSpace
        {
            get { return _isEnoughSpace; }
        }

        public ulong FreeSpace
        {
            get { return _freeSpace; }
        }

        public ulong UsedSpace
        {
            get { return _usedSpace; }
        }

        public uint FreePlayTime
        {
            get { return _freePlayTime; }
        }

        public uint UsedPlayTime
        {
            get { return _usedPlayTime; }
        }

        public ulong MediaSize
        {
            get { return _mediaSize; }
        }

        public uint MediaPlayTime
        {
            get { return _mediaPlayTime; }
        }

        public uint VideoQuality
        {
            get { return _videoQuality; }
        }

        public IPresetFormatModel PresetFormatModel
        {
            get
            {
                if (_presetFormatModel == null)
                {
                    // When no model is found the field stays null and the lookup runs again on the
                    // next get.
                    _presetFormatModel = FindRootModel().FindModel(typeof(PresetFormatModel), false) as IPresetFormatModel;
                }
                return _presetFormatModel;
            }
        }

        public ObservableCollection<IExportDeviceWriter> ExportDeviceWriters
        {
            get { return _exportDeviceWriters; }
        }

        public IExportDeviceWriter SelectedExportDeviceWriter
        {
            get { return _selectedExportDeviceWriter; }
        }

        public string SelectedDeviceWriterDescription
        {
            get
            {
                if (_selectedExportDeviceWriter == null)
                {
                    return LocalizationHelper.GetString(StringPrefix + "NoDevice");
                }

                // Media info is fetched on every get; a null result or zero capacity counts as no
                // disc.
                DriveMediaInfo mediaInfo = _selectedExportDeviceWriter.GetMediaInfo();
                if (mediaInfo == null || mediaInfo.Capacity == 0)
                {
                    return LocalizationHelper.GetString(StringPrefix + "NoMedia");
                }

                return String.Format(LocalizationHelper.GetString(StringPrefix + "MediaDescription"),
                    mediaInfo.TypeName, DescriptionHelper.GetSizeDescription((ulong)mediaInfo.FreeSpace, false));
            }
        }

        public string DefaultDiscName
        {
            get { return _defaultDiscName; }
        }

        public string DiscName
        {
            get { return _discName; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Order matters: the writer list is filled before the document events are hooked, so the
        /// first writer's DeviceId is sent straight away, and OnExportDocumentChanged sends it
        /// again if the document later reports another id.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            _rootModel = FindRootModel() as IExportModel;
            if (_rootModel == null)
            {
                throw new InvalidOperationException("Can not get export model");
            }

            IExportModuleManager expModuleManager = PublicInterface.Get<IExportModuleManager>();
            if (expModuleManager == null)
            {
                throw new InvalidOperationException("Cannot get implementation of IExportModuleManager");
            }

            // Any exception from GetDeviceAccess falls back to a FakeDeviceAccess, but a null
            // return still fails at the check below.
            try
            {
                _deviceAccess = expModuleManager.GetDeviceAccess();
            }
            catch (Exception)
            {
                _deviceAccess = new FakeDeviceAccess();
            }

            if (_deviceAccess == null)
            {
                throw new InvalidOperationException("Cannot get implementation of IExportDeviceAccess");
            }

            _deviceAccess.StateChanged += OnDeviceAccessStateChanged;
            UpdateExportDeviceWriters();

            _rootModel.ExportDocumentChanged += OnExportDocumentChanged;
            _rootModel.ExportFormatModel.PropertyChanged += OnExportFormatModelPropertyChanged;

            Recalculate();

            base.Initialize(info);
        }

        /// <summary>
        /// The selection is cleared before disposal so the writer's StateChanged handler is
        /// removed; with a null writer no interpolation is sent.
        /// </summary>
        public override bool Shutdown()
        {
            _rootModel.ExportDocumentChanged -= OnExportDocumentChanged;
            _rootModel.ExportFormatModel.PropertyChanged -= OnExportFormatModelPropertyChanged;

            SetSelectedExportDeviceWriter(null);
            _deviceAccess.StateChanged -= OnDeviceAccessStateChanged;
            ((IDisposable)_deviceAccess).Dispose();
            _deviceAccess = null;

            return base.Shutdown();
        }

        /// <summary>
        /// An empty or null name becomes the default; the name is stored under the current preset
        /// and transformer and is not sent to the document.
        /// </summary>
        public void SelectDiscName(string discName)
        {
            if (String.IsNullOrEmpty(discName))
            {
                discName = DefaultDiscName;
            }

            int presetId;
            string transformerName;
            GetDiscNameKey(out presetId, out transformerName);

            SavedDiscName savedDiscName = FindSavedDiscName(presetId, transformerName);
            if (savedDiscName != null)
            {
                savedDiscName.DiscName = discName;
            }
            else
            {
                _savedDiscNames.Add(new SavedDiscName(presetId, transformerName, discName));
            }

            _discName = discName;
            OnPropertyChanged("DiscName");
        }

        /// <summary>
        /// A null writer is taken only when the list is empty, which clears the selection.
        /// </summary>
        public void SelectDeviceWriter(IExportDeviceWriter deviceWriter)
        {
            // WPF pushes null while the list changes
            if (deviceWriter == null && _exportDeviceWriters.Count > 0)
            {
                return;
            }

            SetSelectedExportDeviceWriter(deviceWriter);
        }

        public void SelectTargetSizeType(ExportParameterValue targetSizeType)
        {
            if (targetSizeType != null)
            {
                // The local selection follows once OnExportDocumentChanged reads a matching
                // TargetSize back from the parameter set.
                ExecuteInterpolation(ExportParameterIds.TargetSize, targetSizeType.Value);
            }
        }

        #endregion

        #region Internal functions

        private IOperatorProperty GetParameterSet()
        {
            IExportCollection collection = _rootModel.ExportCollection;
            // A null set is still passed to ReadParameter, whose catch turns any failure into
            // default(T).
            return collection != null ? collection.ParameterSet : null;
        }

        /// <summary>
        /// Any exception yields default(T), so a missing or unreadable parameter reads as 0 for
        /// numeric types.
        /// </summary>
        private static T ReadParameter<T>(IOperatorProperty parameterSet, int parameterId)
        {
            try
            {
                return ExportUtils.GetParameterValue<T>(parameterSet, parameterId);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        private void ExecuteInterpolation<T>(int parameterId, T value)
        {
            var actions = new OperatorInterpolationAction[] { ExportUtils.GetInterpolationAction(parameterId, value) };
            bool modifiedByValidation = false;
            // Sends a single action; the validation flag is discarded.
            _rootModel.ExecuteInterpolationCommand(actions, false, ref modifiedByValidation);
        }

        /// <summary>
        /// Computes space, play time and quality from the export collection and the target size
        /// </summary>
        private void Recalculate()
        {
            // Example: DVD5, 2,350,000,000 bytes used and 3600 play time give enough space,
            // 2,350,000,000 free, 7200 media play time and 3600 free play time.
            IOperatorProperty parameterSet = GetParameterSet();
            long usedSpace = ReadParameter<long>(parameterSet, ExportParameterIds.EstimatedSize);
            int playTime = ReadParameter<int>(parameterSet, ExportParameterIds.PlayTime);
            int quality = ReadParameter<int>(parameterSet, ExportParameterIds.VideoQuality);
            ulong capacity = _selectedTargetSizeType != null ? (ulong)_selectedTargetSizeType.Value * BytesPerMegabyte : 0;

            // Negative or missing readings are clamped to 0.
            _usedSpace = usedSpace > 0 ? (ulong)usedSpace : 0;
            _usedPlayTime = playTime > 0 ? (uint)playTime : 0;
            _videoQuality = quality > 0 ? (uint)quality : 0;
            _mediaSize = capacity;
            // A capacity of zero counts as enough space; if usage is above capacity, free space is
            // 0.
            _isEnoughSpace = capacity == 0 || _usedSpace <= capacity;
            _freeSpace = capacity > _usedSpace ? capacity - _usedSpace : 0;
            // Scales used time by capacity over used bytes in double, so the product cannot
            // overflow ulong, and caps the result at uint.MaxValue; with nothing used it is 0.
            _mediaPlayTime = _usedSpace > 0 ? (uint)Math.Min(uint.MaxValue, _usedPlayTime * (double)capacity / _usedSpace) : 0;
            // When the disc is overfull, media play time is below used time, so free play time is
            // 0.
            _freePlayTime = _mediaPlayTime > _usedPlayTime ? _mediaPlayTime - _usedPlayTime : 0;

            // Raised only after every field is set, so each handler sees a consistent set of
            // values.
            OnPropertyChanged("UsedSpace");
            OnPropertyChanged("UsedPlayTime");
            OnPropertyChanged("VideoQuality");
            OnPropertyChanged("MediaSize");
            OnPropertyChanged("IsEnoughSpace");
            OnPropertyChanged("FreeSpace");
            OnPropertyChanged("MediaPlayTime");
            OnPropertyChanged("FreePlayTime");
        }

        private void OnExportDocumentChanged(object sender, EventArgs e)
        {
            int targetSize = ReadParameter<int>(GetParameterSet(), ExportParameterIds.TargetSize);
            // TargetSize is compared with the megabyte values of the list; a failed read gives 0,
            // which matches no entry.
            ExportParameterValue targetSizeType = _targetSizeTypes.FirstOrDefault(t => t.Value == targetSize);
            if (targetSizeType == null && !_isTargetSizeSent)
            {
                // The document has no disc size yet: send the selected one, after this update
                _isTargetSizeSent = true;
                // The flag is set before posting, so a document change raised during this handler
                // cannot queue a second send; BeginInvoke lets the command run after the current
                // update ends.
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => SelectTargetSizeType(_selectedTargetSizeType)));
            }
            else if (targetSizeType != null && !targetSizeType.Equals(_selectedTargetSizeType))
            {
                // Sets the field directly, without the setter, because Recalculate runs at the end
                // anyway.
                _selectedTargetSizeType = targetSizeType;
                OnPropertyChanged("SelectedTargetSizeType");
            }

            IExportDeviceWriter writer = _selectedExportDeviceWriter;
            // The writer is captured in a local, so the posted send uses the writer seen now even
            // if the selection changes before it runs.
            if (writer != null && ReadParameter<int>(GetParameterSet(), ExportParameterIds.DeviceId) != (int)writer.GetId())
            {
                // The writer was selected before the document came: send it, after this update
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => ExecuteInterpolation(ExportParameterIds.DeviceId, (int)writer.GetId())));
            }

            Recalculate();
        }

        private void OnExportFormatModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two properties change the disc name key, so only they reload the stored
            // name.
            if (e.PropertyName == "SelectedPreset" || e.PropertyName == "SelectedTransformer")
            {
                int presetId;
                string transformerName;
                GetDiscNameKey(out presetId, out transformerName);

                SavedDiscName savedDiscName = FindSavedDiscName(presetId, transformerName);
                _discName = savedDiscName != null ? savedDiscName.DiscName : DefaultDiscName;
                OnPropertyChanged("DiscName");
            }
        }

        /// <summary>
        /// The key is the preset id, or -1 without a preset, plus the transformer's name, or an
        /// empty string when the transformer is not in the list or has no name.
        /// </summary>
        private void GetDiscNameKey(out int presetId, out string transformerName)
        {
            IExportFormatModel formatModel = _rootModel.ExportFormatModel;

            IOperatorPreset preset = formatModel.GetPreset();
            presetId = preset != null ? preset.PresetID : -1;

            OperatorId transformerId = formatModel.GetTransformer();
            IList<IOperatorTypeDescription> transformers = formatModel.GetTransformers();
            IOperatorTypeDescription transformer = transformers != null ? transformers.FirstOrDefault(t => t != null && t.ID == transformerId) : null;
            transformerName = transformer != null && transformer.name != null ? transformer.name : String.Empty;
        }

        private static SavedDiscName FindSavedDiscName(int presetId, string transformerName)
        {
            // A linear search of the shared static list; both parts of the key must match.
            return _savedDiscNames.FirstOrDefault(s => s.PresetID == presetId && s.TransformerName == transformerName);
        }

        private void OnDeviceAccessStateChanged(object sender, EventArgs e)
        {
            // Posted so the list is rebuilt on the dispatcher thread, after the event handler has
            // returned.
            _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(UpdateExportDeviceWriters));
        }

        private void OnDeviceWriterStateChanged(object sender, EventArgs e)
        {
            _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => OnPropertyChanged("SelectedDeviceWriterDescription")));
        }

        /// <summary>
        /// Brings the writer list in line with the device access, keeping the selected device
        /// </summary>
        private void UpdateExportDeviceWriters()
        {
            // Skips rebuilds queued before Shutdown set the access to null.
            if (_deviceAccess == null)
            {
                return;
            }

            List<IExportDeviceWriter> writers = _deviceAccess.DeviceWriters.ToList();
            IExportDeviceWriter selected = _selectedExportDeviceWriter;

            // Removes entries from the back so the remaining indexes stay valid; entries that are
            // still present stay in place.
            for (int i = _exportDeviceWriters.Count - 1; i >= 0; i--)
            {
                if (!writers.Contains(_exportDeviceWriters[i]))
                {
                    _exportDeviceWriters.RemoveAt(i);
                }
            }
            foreach (IExportDeviceWriter writer in writers)
            {
                if (!_exportDeviceWriters.Contains(writer))
                {
                    _exportDeviceWriters.Add(writer);
                }
            }

            // The old selection is found again by id, since the list may now hold another object
            // with that id: if A(1) and B(2) are shown and B is selected, and the access then
            // reports A and B'(2), B is replaced and B' is selected; otherwise the first writer,
            // or null when the list is empty.
            IExportDeviceWriter newSelected = selected == null ? null :
                _exportDeviceWriters.FirstOrDefault(w => w.GetId() == selected.GetId());
            SetSelectedExportDeviceWriter(newSelected ?? _exportDeviceWriters.FirstOrDefault());
        }

        private void SetSelectedExportDeviceWriter(IExportDeviceWriter deviceWriter)
        {
            // Selecting the same reference again does nothing, so neither the subscription nor the
            // DeviceId send is repeated.
            if (_selectedExportDeviceWriter == deviceWriter)
            {
                return;
            }

            if (_selectedExportDeviceWriter != null)
            {
                _selectedExportDeviceWriter.StateChanged -= OnDeviceWriterStateChanged;
            }

            _selectedExportDeviceWriter = deviceWriter;

            if (_selectedExportDeviceWriter != null)
            {
                _selectedExportDeviceWriter.StateChanged += OnDeviceWriterStateChanged;
                // Every non-null selection sends its id to the document as an int.
                ExecuteInterpolation(ExportParameterIds.DeviceId, (int)_selectedExportDeviceWriter.GetId());
            }

            OnPropertyChanged("SelectedExportDeviceWriter");
            OnPropertyChanged("SelectedDeviceWriterDescription");
        }

        #endregion
    }
}
