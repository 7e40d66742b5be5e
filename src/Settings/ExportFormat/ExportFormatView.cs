/*
 * Presents the export format settings (transformer, preset, pre-processing mode and stereoscopic
 * type) as bindable WPF properties over an IExportFormatModel, and serves either the main export
 * panel or the advanced panel depending on the view id. Initialize fills the option collections
 * from the model and subscribes to its PropertyChanged event. OnPropertyChanged turns those model
 * events into rebuilt collections and re-raised view notifications, and Shutdown removes the
 * subscriptions. Selections made in the UI are queued on the dispatcher before being written to
 * the model, so the model changes after the binding update returns. The main view also answers the
 * model's QuerySettings event with a modal advanced settings dialog, and a snapshot restores the
 * prior state if that dialog is cancelled.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.Api;
using Braveren.NGStudio.EditorComponents.Export.Controls;
using Braveren.NGStudio.EditorComponents.Export.Settings.TriggerAction;
using Braveren.NGStudio.HelpTools;
using Braveren.NGStudio.JohanssonTools;
using Braveren.PinnacleServices;

#endregion

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// A single class serves both the main and the advanced format panels; the behaviour that
    /// differs is chosen in Initialize and Shutdown by comparing the view id with ViewId and
    /// AdvancedViewId.
    /// </summary>
    public class ExportFormatView : View, IViewEnableState
    {
        #region Constants and Fields
        /// <summary>
        /// Static, so one value is shared by every instance. When false, UpdateTransformers leaves
        /// out the transformer whose operator id matches nullGuid; when true, it keeps every
        /// enabled transformer.
        /// </summary>
        public static bool isSmartFlag = false;
        /// <summary>
        /// Static and shared by all instances like isSmartFlag.
        /// </summary>
        public static bool isGetSmartInfoFlag = false;
        
        /// <summary>
        /// Static and overwritten with the display name of each non-null transformer that the
        /// SelectedTransformer setter accepts, so it holds the name of the most recent accepted
        /// selection across all instances.
        /// </summary>
        public static string selectCloudType = "Facebook";
        
        
        /// <summary>
        /// The view id value
        /// </summary>
        public const string ViewId = "ExportFormatView";

        /// <summary>
        /// The advanced view id value
        /// </summary>
        public const string AdvancedViewId = "AdvancedExportFormatView";

        /// <summary>
        /// Set once in the constructor and never empty. It is returned as ViewName, and it decides
        /// whether this instance handles QuerySettings (ViewId) or uses the advanced styling
        /// (AdvancedViewId).
        /// </summary>
        private string _viewId;

        /// <summary>
        /// The pixie helper
        /// </summary>
        private IPixieHandler _pixieHandler;

        /// <summary>
        /// The user interface
        /// </summary>
        private ExportFormatControl _userControl;

        /// <summary>
        /// The isFeatureEnabled
        /// </summary>
        private IPixieHelper _isFeatureEnabled;

        /// <summary>
        /// Backing field for IsViewEnabled; the view starts enabled.
        /// </summary>
        private bool _isViewEnabled = true;

        /// <summary>
        /// The pending deferred write of the S3D type to the model. While its status is not
        /// Completed, no further write is queued.
        /// </summary>
        private DispatcherOperation _selectedS3DTypeDispatcherOperation;

        /// <summary>
        /// Kept separately from the model, because the setter only queues the model write and
        /// OnPropertyChanged re-resolves this field when the model reports "SelectedS3DType".
        /// </summary>
        private S3DTypeUIEntity _selectedS3DType;

        /// <summary>
        /// The pending deferred preset write. While it has not completed, any new preset selections
        /// are dropped.
        /// </summary>
        private DispatcherOperation _selectedPresetDispatcherOperation;

        /// <summary>
        /// The pending deferred transformer write. While it has not completed, the
        /// SelectedTransformer setter ignores new values entirely.
        /// </summary>
        private DispatcherOperation _selectedTransformerDispatcherOperation;

        /// <summary>
        /// The transformers
        /// </summary>
        private ObservableCollection<TransformerUIEntity> _transformers =
            new ObservableCollection<TransformerUIEntity>();

        /// <summary>
        /// The selected transformer
        /// </summary>
        private TransformerUIEntity _selectedTransformer;

        /// <summary>
        /// Holds only the presets whose conditions evaluate to Enable (see UpdatePresets). It is
        /// cleared and refilled in place, so bound controls keep the same collection instance.
        /// </summary>
        private ObservableCollection<PresetUIEntity> _presets = new ObservableCollection<PresetUIEntity>();

        /// <summary>
        /// Filled by UpdatePreProcessingTypes with a fixed list of three entries.
        /// </summary>
        private ObservableCollection<PreProcessingUIEntity> _preProcessingTypes =
            new ObservableCollection<PreProcessingUIEntity>();

        /// <summary>
        /// Rebuilt from the model each time the model reports a transformer change, because the
        /// visibility of the stereoscopic controls depends on its count.
        /// </summary>
        private ObservableCollection<S3DTypeUIEntity> _S3DTypes = new ObservableCollection<S3DTypeUIEntity>();

        /// <summary>
        /// The advanced settings command
        /// </summary>
        private ICommand _advancedSettingsCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ExportFormatView(string viewId)
        {
            // An empty or null id would match neither ViewId nor AdvancedViewId and would give the
            // view no name, so it is rejected at construction.
            if (string.IsNullOrEmpty(viewId))
            {
                throw new InvalidOperationException("View id is null");
            }

            _viewId = viewId;
            // The control is created here, but it only gets this view as its DataContext in
            // Initialize.
            _userControl = new ExportFormatControl();

            // Opens the advanced dialog with trigger actions shown. The result of the dialog is
            // discarded because the command has no caller to report it to.
            _advancedSettingsCommand = new ModelCommand(ExecuteAdvancedSettingsCommand, null);
        }

        #endregion

        /// <summary>
        /// Gets ExportFormatModel
        /// </summary>
        private IExportFormatModel ExportFormatModel 
        { 
            // Uses "as", so this returns null when the assigned model is not an
            // IExportFormatModel; every member below dereferences it without a null check.
            get { return this.Model as IExportFormatModel; }
        }
        
        public IPixieHelper IsFeatureEnabled
        {
            // Fetched lazily on first read and then cached. If the lookup returns null, nothing is
            // cached and the next read tries again.
            get { return this._isFeatureEnabled ?? (_isFeatureEnabled = PublicInterface.Get<IPixieHelper>()); }
        }

        public ObservableCollection<PreProcessingUIEntity> PreProcessingTypes
        {
            get { return _preProcessingTypes; }
        }

        public ObservableCollection<S3DTypeUIEntity> S3DTypes
        {
            get { return _S3DTypes; }
        }

        /// <summary>
        /// Mirrors the model's S3D types into the bound collection. If the model returns null, the
        /// list stays empty, and IsS3DVisible is then false.
        /// </summary>
        private void UpdateS3DTypes()
        {
            _S3DTypes.Clear();

            var s3dTypes = this.ExportFormatModel.GetS3DTypes();

            if (s3dTypes != null)
            {
                foreach (S3DType type in s3dTypes)
                {
                    _S3DTypes.Add(new S3DTypeUIEntity(type));
                }
            }

            // The count of S3D types decides IsS3DVisible, so bindings must re-read it after every
            // rebuild.
            OnPropertyChanged("IsS3DVisible");
        }

        /// <summary>
        /// The choices do not come from the model: the list is always Automatic, AlwaysEnable and
        /// AlwaysDisable, in that order, each with a localized label.
        /// </summary>
        private void UpdatePreProcessingTypes()
        {
            _preProcessingTypes.Clear();

            _preProcessingTypes.Add(
                new PreProcessingUIEntity(
                    PreProcessingType.Automatic,
                    LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat.PreProcessingType.Automatic")));

            _preProcessingTypes.Add(
                new PreProcessingUIEntity(
                    PreProcessingType.AlwaysEnable,
                    LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat.PreProcessingType.RenderBeforeExport")));

            _preProcessingTypes.Add(
                new PreProcessingUIEntity(
                    PreProcessingType.AlwaysDisable,
                    LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat.PreProcessingType.Off")));
        }

        public PreProcessingUIEntity SelectedPreProcessingType
        {
            get
            {
                // The model is the source of truth; the bound entry is looked up on every read
                // instead of being stored.
                var selectedType = this.ExportFormatModel.GetPreProcessingType();

                // Returns null when the model's value is not one of the three listed types, which
                // leaves the combo box with no selection.
                return _preProcessingTypes.FirstOrDefault(uiEntry => uiEntry.PreProcessingType == selectedType);
            }
            set
            {
                // Written straight to the model without dispatching. The change becomes visible
                // when the model raises "SelectedPreProcessingType", which OnPropertyChanged
                // re-raises.
                this.ExportFormatModel.SetPreProcessingType(value.PreProcessingType);
            }
        }

        public S3DTypeUIEntity SelectedS3DType
        {
            get
            {
                return _selectedS3DType;
            }
            set
            {
                // Setting the same entry again does nothing, which stops a binding echo from
                // queueing a model write.
                if (_selectedS3DType != value)
                {
                    _selectedS3DType = value;

                    var currentS3DType = this.ExportFormatModel.GetS3DType();

                    var newS3DType = value == null
                                         ? null
                                         : value.Type;

                    // Clearing the selection or re-selecting the model's current type changes only
                    // the local field; the model is not touched.
                    if (newS3DType != null && currentS3DType != newS3DType)
                    {
                        // While a write is pending no second one is queued. The pending lambda
                        // reads _selectedS3DType when it runs, so the latest selection still
                        // reaches the model. For example, choosing type A and then B before the
                        // dispatcher runs results in a single SetS3DType(B).
                        if (_selectedS3DTypeDispatcherOperation == null ||
                            _selectedS3DTypeDispatcherOperation.Status == DispatcherOperationStatus.Completed)
                        {
                            _selectedS3DTypeDispatcherOperation = _userControl.Dispatcher.BeginInvoke((Action)(() => { if (_selectedS3DType != null) this.ExportFormatModel.SetS3DType(_selectedS3DType.Type); }));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Uses the same condition check as IsTransformerEnabled: no target, time zero and the
        /// model's ConditionEnvironment. Only presets that evaluate to Enable are offered, so a
        /// model with five presets of which two are disabled shows three.
        /// </summary>
        private void UpdatePresets()
        {
            _presets.Clear();

            foreach (var preset in this.ExportFormatModel.GetPresets())
            {
                if (preset.CheckConditions(null, MTime.Zero, this.ExportFormatModel.ConditionEnvironment) == ConditionAction.Enable)
                {
                    _presets.Add(new PresetUIEntity(preset));
                }
            }
        }

        /// <summary>
        /// Gets the presets
        /// </summary>
        public ObservableCollection<PresetUIEntity> Presets
        {
            get { return _presets; }
        }

        /// <summary>
        /// Gets the preset caption
        /// </summary>
        public string PresetCaption
        {
            get
            {
                // Cloud exports reuse the preset slot for an action choice, so the label switches
                // resource keys. OnPropertyChanged re-raises this property when IsCloudExport
                // changes.
                if (this.ExportFormatModel.IsCloudExport)
                {
                    return LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat.ActionCaption");
                }
                else
                {
                    return LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat.PresetCaption");
                }
            }
        }

        /// <summary>
        /// Gets the preset tool tip
        /// </summary>
        public string PresetToolTip
        {
            get
            {
                // Switches between the cloud and non-cloud tooltip in the same way as
                // PresetCaption.
                if (this.ExportFormatModel.IsCloudExport)
                {
                    return LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat.ActionToolTip");
                }
                else
                {
                    return LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat.PresetToolTip");
                }
            }
        }

        /// <summary>
        /// Gets the transformer caption
        /// </summary>
        public string TransformerCaption
        {
            get
            {
                // Cloud exports present the transformer list as a list of destinations, so the
                // caption switches resource keys.
                if (this.ExportFormatModel.IsCloudExport)
                {
                    return LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat.DestinationCaption");
                }
                else
                {
                    return LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat.TransformerCaption");
                }
            }
        }

        /// <summary>
        /// Gets the transformer tool tip
        /// </summary>
        public string TransformerToolTip
        {
            get
            {
                // Switches between the destination and transformer tooltip in the same way as
                // TransformerCaption.
                if (this.ExportFormatModel.IsCloudExport)
                {
                    return LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat.DestinationToolTip");
                }
                else
                {
                    return LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat.TransformerToolTip");
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected preset
        /// </summary>
        public PresetUIEntity SelectedPreset
        {
            get
            {
                // Resolved from the model on every read, so the UI always reflects the model
                // rather than the last value the user picked.
                return GetCurrentPreset();
            }

            set
            {
                // While an earlier write is still queued, this value is dropped: it is captured in
                // the lambda only when a new operation is started.
                if (_selectedPresetDispatcherOperation == null ||
                    _selectedPresetDispatcherOperation.Status == DispatcherOperationStatus.Completed)
                {
                    _selectedPresetDispatcherOperation = _userControl.Dispatcher.BeginInvoke(
                        (Action)(() =>
                        {
                            // A null selection clears the model's preset.
                            this.ExportFormatModel.SetPreset(
                                value == null ? null : value.OperatorPreset);

                            // Raised after the model write so the binding re-reads the getter and
                            // snaps to the preset the model actually holds.
                            OnPropertyChanged("SelectedPreset");
                        }));
                }
            }
        }

        /// <summary>
        /// Matches the model's preset to an entry in the filtered list by PresetID. Returns null
        /// when the list is empty, when the model has no preset, or when that preset was filtered
        /// out by its conditions.
        /// </summary>
        private PresetUIEntity GetCurrentPreset()
        {
            PresetUIEntity result = null;

            IOperatorPreset selectedPreset = this.ExportFormatModel.GetPreset();

            if (_presets != null && _presets.Count > 0 && selectedPreset != null)
            {
                foreach (PresetUIEntity presetUIEntity in _presets)
                {
                    if (presetUIEntity.OperatorPreset.PresetID == selectedPreset.PresetID)
                    {
                        result = presetUIEntity;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Decides whether a transformer may appear in the list. A few transformers, matched by
        /// name, also require a specific Pixie feature. _pixieHandler must already be set, which
        /// Initialize does before the first UpdateTransformers.
        /// </summary>
        private bool IsTransformerEnabled(IOperatorTypeDescription transformer, IOperatorEditorDescription editorDescription)
        {
            if (transformer.name == "Image")
            {
                if (! this._pixieHandler.IsFeatureEnabled(PixieFeatureenum.GF90))
                {
                    return false;
                }
            }

            if (transformer.name == "BD")
            {
                if (! this._pixieHandler.IsFeatureEnabled(PixieFeatureenum.GF110))
                {
                    return false;
                }
            }

            if (transformer.name == "XAVC S")
            {
                if (! this._pixieHandler.IsFeatureEnabled(PixieFeatureenum.GF100))
                {
                    return false;
                }
            }

            // Check if at least one preset is enabled
            if (editorDescription != null)
            {
                // With no editor description, or with a null preset list, the preset check is
                // skipped and the transformer stays enabled.
                var presets = editorDescription.Presets;

                if (presets != null)
                {
                    int enabledPresetCount = 0;
                    foreach (var preset in presets)
                    {
                        if (preset.CheckConditions(null, MTime.Zero, this.ExportFormatModel.ConditionEnvironment) == ConditionAction.Enable)
                        {
                            enabledPresetCount++;
                        }
                    }

                    // A non-null but empty preset list also counts zero, so its transformer is
                    // hidden just like one whose presets are all disabled. For example, three
                    // presets that all evaluate to Disable give a count of 0, and the method
                    // returns false.
                    if (enabledPresetCount == 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds Transformers in four stages: pair each transformer with its editor description,
        /// keep the enabled ones, sort them by display name, then drop the entries excluded outside
        /// isBluRayMode.
        /// </summary>
        private void UpdateTransformers()
        {
            // Cleared first so repeated "UpdateTransformers" notifications replace the list
            // instead of appending to it.
            Transformers.Clear();

            var editorDescriptions = this.ExportFormatModel.GetEditorDescriptions();
            var transformers = this.ExportFormatModel.GetTransformers();

            var transformersFiltered = new List<TransformerUIEntity>();

            foreach (var transformer in transformers)
            {
                // Find the editors description with transformerIDs
                IOperatorEditorDescription editorDescription = null;
                // Linear search for the editor description with the same ID. The first match wins,
                // and null entries on either side are skipped.
                foreach (var editorDesc in editorDescriptions)
                {
                    if (editorDesc != null && transformer != null && editorDesc.ID == transformer.ID)
                    {
                        editorDescription = editorDesc;
                        break;
                    }
                }

                if (IsTransformerEnabled(transformer, editorDescription) == true)
                {
                    // The editor description's name takes precedence over the transformer's own
                    // name as the label shown to the user.
                    string displayName = editorDescription != null ? editorDescription.name : transformer.name;
                  
                    string nullGuid = "a2aec445-36c2-46d2-b1e3-d993f77bb6c3";
                   
                    // Guid.ToString yields lowercase hex, which matches the lowercase literal in
                    // nullGuid. When isSmartFlag is false the matching transformer is left out;
                    // when it is true the next branch keeps it.
                    if (!isSmartFlag && transformer.ID.Operator.ToString().CompareTo(nullGuid) != 0)
                    {
                        TransformerUIEntity transformerEntity = new TransformerUIEntity(displayName, transformer.ID, transformer.Presets);
                        transformersFiltered.Add(transformerEntity);
                    }
                    else if (isSmartFlag)
                    {
                        TransformerUIEntity transformerEntity = new TransformerUIEntity(displayName, transformer.ID, transformer.Presets);
                        transformersFiltered.Add(transformerEntity);
                    }
                }
            }

            // Sort the entries based on the display name
            transformersFiltered.Sort(
                    (entry1, entry2) => System.Collections.Comparer.DefaultInvariant.Compare(entry1.Name, entry2.Name));

            string youtubeGuid = "30440c65-0b8e-4848-9b0a-b683f62cb4bc";

            string aliCloudGuid = "6F65D1B6-D9FC-4CFF-A05D-E1DAABC9DA29";
            
            // Remove YouTube and Alibaba items from list.
            foreach (TransformerUIEntity transformer in transformersFiltered)
            {
                
                // isBluRayMode keeps every entry. Otherwise entries without a name are dropped,
                // and so are entries whose UI id equals youtubeGuid (compared as lowercase text)
                // or whose operator id equals aliCloudGuid (compared as a parsed Guid, so letter
                // case does not matter).
                if (HelpTools.HelpToolsCommands.isBluRayMode)
                {
                    Transformers.Add(transformer);
                }
                else if (transformer.Name != null && 
                    (transformer.OperatorId.UI.ToString().CompareTo(youtubeGuid) != 0) && 
                    (transformer.OperatorId.Operator.CompareTo(new Guid(aliCloudGuid)) != 0))
                {
                    Transformers.Add(transformer);
                }
            }
        }

        /// <summary>
        /// Gets the transformers
        /// </summary>
        public ObservableCollection<TransformerUIEntity> Transformers
        {
            get { return _transformers; }
        }

        /// <summary>
        /// Gets or sets the selected transformer
        /// </summary>
        public TransformerUIEntity SelectedTransformer
        {
            get 
            {
                return _selectedTransformer;
            }
            set
            {
                // Re-assigning the current entry does nothing, so the re-raise in
                // OnPropertyChanged cannot loop back into a model write.
                if (_selectedTransformer != value)
                {
                    // If a write is pending, the new value is ignored completely: the field,
                    // selectCloudType and the model all keep their earlier state.
                    if (_selectedTransformerDispatcherOperation == null ||
                        _selectedTransformerDispatcherOperation.Status == DispatcherOperationStatus.Completed)
                    {
                        _selectedTransformer = value;
                        if (value != null)
                        {
                            selectCloudType = value.Name;
                        }

                        _selectedTransformerDispatcherOperation = _userControl.Dispatcher.BeginInvoke(
                            (Action)(() =>
                            {
                                // A null selection is stored as OperatorId.Empty. The notification
                                // raised after the write lets bindings re-read the field, which
                                // OnPropertyChanged will also reset from the model.
                                this.ExportFormatModel.SetTransformer(value == null ? OperatorId.Empty : value.OperatorId);

                                OnPropertyChanged("SelectedTransformer");
                            }));
                    }
                }
            }
        }

        /// <summary>
        /// Maps the model's transformer to an entry by operator Guid only, ignoring the UI part of
        /// the id. Returns null if the list is empty or nothing matches, except in the fallback
        /// case below.
        /// </summary>
        private TransformerUIEntity GetTransformer()
        {
            TransformerUIEntity result = null;

            if (_transformers != null && _transformers.Count > 0)
            {
                Guid selectedTransformer = this.ExportFormatModel.GetTransformer().Operator;

                foreach (TransformerUIEntity transformerUIEntity in _transformers)
                {
                    if (selectedTransformer == transformerUIEntity.OperatorId.Operator)
                    {
                        result = transformerUIEntity;
                        break;
                    }
                }
                string smartGuid = "d997cd13-5e33-45c2-abcb-b0ad9bc463e8";
                string aliCloudGuid = "6F65D1B6-D9FC-4CFF-A05D-E1DAABC9DA29";
                // When the model's transformer is not in the list and its id is smartGuid or
                // aliCloudGuid, the first listed entry is chosen instead and written back to the
                // model. The model then no longer points at an entry missing from the list.
                if (result == null &&
                    (selectedTransformer.ToString().CompareTo(smartGuid) == 0 || selectedTransformer.CompareTo(new Guid(aliCloudGuid)) == 0))
                {
                    result = _transformers[0];
                    this.ExportFormatModel.SetTransformer(result.OperatorId);
                }
            }

            return result;
        }

        #region IView Implementation

        /// <summary>
        /// View name
        /// </summary>
        public override string ViewName
        {
            get { return _viewId; }
        }

        /// <summary>
        /// Returns the WindowsPresentation FrameworkElement for the View
        /// </summary>
        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public string HeaderToolTip
        {
            // Always empty, so the header shows no tooltip.
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets a bool if the user interface shows the view for the Advanced export settings or not
        /// </summary>
        public bool IsAdvancedView
        {
            // Only the exact AdvancedViewId counts; any other id, ViewId included, is treated as
            // the main view.
            get { return _viewId == AdvancedViewId; }
        }

        public bool IsSecondType
        {
            get
            {
                // Simply the inverse of the static chooseSmartFlag on the model class. It is
                // re-raised together with the other smart properties whenever the preset,
                // pre-processing type or cloud state changes.
                if (Settings.ExportFormat.ExportFormatModel.chooseSmartFlag == true)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool IsSmartVisible
        {
            get
            {
                bool smartFlag = true;

                bool isS3DVisible = true;

                bool isStereoscopic = false;

                VideoFormat videoformat = this.ExportFormatModel.ExportVideoFormat;

                // StereoscopicType is nullable; both null and None count as not stereoscopic, and
                // cloud exports never count.
                if (videoformat.StereoscopicType != null && videoformat.StereoscopicType.Value != StereoscopicType.None
                    && !this.ExportFormatModel.IsCloudExport)
                {
                    isStereoscopic = true;
                }

                // Duplicates the IsS3DVisible test without its side effect.
                isS3DVisible = (S3DTypes.Count > 0) ? (isStereoscopic) : (false);

                // All five conditions must hold: the selector's static smartFlag, a non-cloud
                // export, the main view, chooseSmartFlag and judgeSmartFlag. For example, with all
                // five true but a stereoscopic format and two S3D types, isS3DVisible is true and
                // the result is false, so the smart section and the S3D section are never visible
                // together.
                smartFlag = ((ExportTypeSelector.ExportTypeSelectorView.smartFlag) && (!this.ExportFormatModel.IsCloudExport) && (!IsAdvancedView)
                        && (Settings.ExportFormat.ExportFormatModel.chooseSmartFlag) && (ExportModel.judgeSmartFlag));

                return (smartFlag && !isS3DVisible);
            }
        }

        public bool IsSmartLoading
        {
            get
            {
                // True while smart mode is chosen but judgeSmartFlag has not yet been set.
                return ((Settings.ExportFormat.ExportFormatModel.chooseSmartFlag) && (!ExportModel.judgeSmartFlag));
            }
        }

        public bool ShowAdvancedButton
        {
            get
            {
                // Don't show the advanced button for MyDVD exports, since the settings are ignored anyway
                if (this.ExportFormatModel.IsMyDVDExport)
                {
                    return false;
                }

                // Also hidden for cloud exports, inside the advanced panel itself, and whenever
                // smart mode is chosen.
                return !this.ExportFormatModel.IsCloudExport && !IsAdvancedView && (!Settings.ExportFormat.ExportFormatModel.chooseSmartFlag);
            }
        }

        public bool IsS3DVisible
        {
            get
            {   
                bool isStereoscopic = false;
                bool isVisible = false;

                // The panel is visible only for a non-cloud export with a stereoscopic format and
                // at least one S3D type for the current transformer.
                VideoFormat videoformat = this.ExportFormatModel.ExportVideoFormat;

                if (videoformat.StereoscopicType != null && videoformat.StereoscopicType.Value != StereoscopicType.None
                    && !this.ExportFormatModel.IsCloudExport)
                {
                    isStereoscopic = true;
                }

                isVisible = (S3DTypes.Count > 0) ? (isStereoscopic) : (false);
                
                if (isVisible == true)
                {
                    // Every read that finds the panel visible also calls
                    // BufferQueDll.SetCheckStatus(false), so each binding re-evaluation repeats
                    // this call.
                    BufferQueDll.SetCheckStatus(false);
                }
                return isVisible;
            }

        }

        /// <summary>
        /// Initializes this view
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            // Set first so the control can bind to the collections that are filled below.
            _userControl.DataContext = this;
            // Must precede UpdateTransformers, because IsTransformerEnabled calls the handler for
            // several transformers.
            _pixieHandler = PublicInterface.Get<IPixieHandler>();

            if (_pixieHandler == null)
            {
                throw new InvalidOperationException("Cannot get pixie handler");
            }

            // The collections are filled before the model subscription below, so a model event
            // cannot arrive while they are still empty.
            UpdateTransformers();
            UpdatePresets();
            UpdatePreProcessingTypes();
            UpdateS3DTypes();

            this.ExportFormatModel.PropertyChanged += OnPropertyChanged;


            // Only the main view answers QuerySettings, so the dialog opens once per query even
            // though both views share this class. The advanced view instead restyles its own
            // control as a group inside the dialog.
            if (_viewId == ViewId)
            {
                this.ExportFormatModel.QuerySettings += OnExportFormatModelQuerySettings;
            }
            else if (IsAdvancedView)
            {
                _userControl.Margin = new Thickness(0, 5, 0, 5);
                _userControl.Caption.Header =
                    Braveren.LocalizationTools.LocalizationHelper.GetString(
                        "Braveren.NGStudio.EditorComponents.Export.AdvancedSettings.ExportFormatControl.Header");
                _userControl.Caption.SetResourceReference(FrameworkElement.StyleProperty,
                    "AdvancedPanelGroupBoxStyle");
            }



            base.Initialize(info);
        }

        /// <summary>
        /// Called when the associated Document has been closed and the view is about to be removed.
        /// </summary>
        public override void Shutdown()
        {
            // Mirrors Initialize: QuerySettings is unsubscribed only by the main view, while both
            // views unsubscribe PropertyChanged.
            if (_viewId == ViewId)
            {
                this.ExportFormatModel.QuerySettings -= OnExportFormatModelQuerySettings;
            }

            this.ExportFormatModel.PropertyChanged -= OnPropertyChanged;

            base.Shutdown();
        }



        /// <summary>
        /// Translates model notifications into view work. Some events rebuild collections, some
        /// re-resolve cached selections, and most re-raise the view properties derived from the
        /// changed model value. Unknown names are ignored.
        /// </summary>
        public void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsCloudExport":
                    OnPropertyChanged("PresetCaption");
                    OnPropertyChanged("PresetToolTip");
                    OnPropertyChanged("TransformerCaption");
                    OnPropertyChanged("TransformerToolTip");
                    OnPropertyChanged("ShowAdvancedButton");
                    OnPropertyChanged("IsSmartVisible");
                    OnPropertyChanged("IsSecondType");
                    OnPropertyChanged("IsSmartLoading");

                    break;
                
                case "UpdateTransformers":
                    UpdateTransformers();
                    break;

                case "UpdatePresets":
                    UpdatePresets();
                    break;

                case "SelectedTransformer":
                    UpdateS3DTypes();

                    // Writes the field directly instead of going through the setter, so syncing
                    // from the model does not queue another model write. It may still trigger the
                    // fallback write inside GetTransformer.
                    _selectedTransformer = GetTransformer();

                    OnPropertyChanged("SelectedTransformer");

                    break;

                case "SelectedS3DType":
                    S3DTypeUIEntity s3dType = null;

                    if (_S3DTypes != null && _S3DTypes.Count > 0)
                    {
                        var selectedType = this.ExportFormatModel.GetS3DType();

                        if (selectedType != null)
                        {
                            // Matched by Name against the rebuilt S3D list. If the model has no
                            // type, or no entry has that name, the selection becomes null.
                            s3dType = _S3DTypes.FirstOrDefault(uiEntry => uiEntry.Name == selectedType.Name);
                        }
                    }

                    _selectedS3DType = s3dType;

                    OnPropertyChanged("SelectedS3DType");

                    break;

                case "SelectedPreset":
                    OnPropertyChanged("SelectedPreset");
                    OnPropertyChanged("IsSmartVisible");
                    OnPropertyChanged("ShowAdvancedButton");
                    OnPropertyChanged("IsSecondType");
                    OnPropertyChanged("IsSmartLoading");
                    break;

                case "SelectedPreProcessingType":
                    OnPropertyChanged("SelectedPreProcessingType");
                    OnPropertyChanged("IsSmartVisible");
                    OnPropertyChanged("ShowAdvancedButton");
                    OnPropertyChanged("IsSecondType");
                    OnPropertyChanged("IsSmartLoading");
                    break;

            }
        }


        #endregion

        /// <summary>
        /// Can be used to create child views which will be also be managed automatically
        /// by this class (e.g. Initialize, ApplyPersistentViewProperties, Shutdown).
        /// </summary>
        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }


        /// <summary>
        /// The event may be raised off the UI thread. Invoke runs the dialog synchronously on the
        /// control's dispatcher, so UserCancelled is set before the model's event call returns.
        /// </summary>
        private void OnExportFormatModelQuerySettings(object sender, QuerySettingsEventArgs e)
        {
            _userControl.Dispatcher.Invoke((Action)(() =>
            {
                if (!OpenAdvancedSettingsWindow(e.ShowAfterExportSettings))
                {
                    e.UserCancelled = true;
                }
            }));
        }


        /// <summary>
        /// Gets AdvancedSettingsCommand
        /// </summary>
        public ICommand AdvancedSettingsCommand
        {
            get
            {
                return _advancedSettingsCommand;
            }
        }

        /// <summary>
        /// OpenAdvancedSettingsWindow
        /// </summary>
        /// <returns>true if the dialog was accepted</returns>
        private bool OpenAdvancedSettingsWindow(bool showTriggerActions)
        {
            bool result = true;

            // Finds the views whose existing controls are shown inside the dialog. The trigger
            // action view is needed even when its panel is hidden, because its model is
            // snapshotted.
            var presetFormatView = this.FindRootView().FindView("PresetFormatView", false);
            var triggerActionView = this.FindRootView().FindView("TriggerActionView", false);
            var advancedFormatView = this.FindRootView().FindView(ExportFormatView.AdvancedViewId, false);

            // The snapshot is taken before the dialog opens, so Reset can restore exactly what the
            // user saw. ParentModel is cast with "as", so a parent that is not an ExportModel
            // gives a null export model and skips the metadata step.
            var settingsManager = new AdvancedSettingsManager(this.ExportFormatModel, (ITriggerActionModel)triggerActionView.Model, this.Model.ParentModel as ExportModel);

            var exportWindow = new ExportWindow();
            exportWindow.Owner = Window.GetWindow(this.UIElement);
            exportWindow.Width = 500;
            exportWindow.Height = 600;
            exportWindow.ResizeMode = ResizeMode.NoResize;
            exportWindow.ShowInTaskbar = false;
            exportWindow.Title = Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.AdvancedSettingsDialog/Header");
            exportWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var advancedSettingsControl = new AdvancedSettingsControl();

            // The finally block always runs, even if hosting the controls or showing the dialog
            // throws.
            try
            {
                advancedSettingsControl.ExportFormatPresenter.Content = advancedFormatView.UIElement;
                advancedSettingsControl.PresetFormatPresenter.Content = presetFormatView.UIElement;

                if (showTriggerActions)
                {
                    advancedSettingsControl.TriggerActionPresenter.Content = triggerActionView.UIElement;
                }

                exportWindow.MainPresenter.Content = advancedSettingsControl;

                var showDialogResult = exportWindow.ShowDialog();
                // Only an explicit false (cancel) restores the snapshot. A null result counts as
                // accepted and keeps the user's changes.
                if (showDialogResult.HasValue && !showDialogResult.Value)
                {
                    settingsManager.Reset();
                    result = false;
                }
            }
            finally
            {
                // Detaching the hosted view controls lets them be placed in a parent again: a WPF
                // element can have only one logical parent, and the next dialog will host the same
                // controls.
                advancedSettingsControl.ExportFormatPresenter.Content = null;
                advancedSettingsControl.PresetFormatPresenter.Content = null;
                advancedSettingsControl.TriggerActionPresenter.Content = null;
                exportWindow.Content = null;
                exportWindow = null;
            }
            
            return result;
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="parameter">The command parameter</param>
        private void ExecuteAdvancedSettingsCommand(object parameter)
        {
            OpenAdvancedSettingsWindow(true);
        }


        /// <summary>
        /// Raises a notification only when the value actually changes.
        /// </summary>
        public bool IsViewEnabled
        {
            get { return _isViewEnabled; }
            set
            {
                if (value != _isViewEnabled)
                {
                    _isViewEnabled = value;

                    OnPropertyChanged("IsViewEnabled");
                }
            }
        }

        /// <summary>
        /// Snapshot of the settings the advanced dialog can change: four trigger flags, the
        /// transformer, the preset, the pre-processing type and the export metadata. Reset writes
        /// them back when the dialog is cancelled.
        /// </summary>
        private class AdvancedSettingsManager
        {
            private bool _shutdownPC;
            private bool _openFolder;
            private bool _acousticNotification;
            private bool _addObjectIntoDatabase;

            private OperatorId _transformer;
            private IOperatorPreset _preset;
            private IExportFormatModel _formatModel;

            private ITriggerActionModel _triggerModel;

            private Braveren.PinnacleServices.PreProcessingType _preProcessingType;
            private IExportModel _exportModel;
            private string _metadata;

            public AdvancedSettingsManager(IExportFormatModel formatModel, ITriggerActionModel triggerModel, IExportModel exportModel)
            {
                _formatModel = formatModel;
                _triggerModel = triggerModel;
                _exportModel = exportModel;

                _shutdownPC = triggerModel.EnableShutdownPC;
                _openFolder = triggerModel.EnableOpenFolder;
                _acousticNotification = triggerModel.EnableAcousticNotification;
                _addObjectIntoDatabase = triggerModel.EnableAddObjectIntoDatabase;

                _transformer = formatModel.GetTransformer();
                _preset = formatModel.GetPreset();
                _preProcessingType = formatModel.GetPreProcessingType();

                // Without an export model or settings manager, no metadata is captured, and Reset
                // skips the metadata step accordingly.
                if (_exportModel != null && _exportModel.ExportSettingsManager != null)
                {
                    _metadata = _exportModel.ExportSettingsManager.GetMetadata();
                }
            }

            public void Reset()
            {
                // The trigger flags are restored first, then the export metadata is
                // re-initialized, then the format model's transformer, preset and pre-processing
                // type are set in that order.
                _triggerModel.EnableShutdownPC = _shutdownPC;
                _triggerModel.EnableOpenFolder = _openFolder;
                _triggerModel.EnableAcousticNotification = _acousticNotification;
                _triggerModel.EnableAddObjectIntoDatabase = _addObjectIntoDatabase;

                if (_exportModel != null && _exportModel.ExportSettingsManager != null)
                {
                    _exportModel.ExportSettingsManager.ReInitialize(_metadata);
                }
                
                _formatModel.SetTransformer(_transformer);
                _formatModel.SetPreset(_preset);
                _formatModel.SetPreProcessingType(_preProcessingType);
            }
        }
    }
}
