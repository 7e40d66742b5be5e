/*
 * Presents the export targets a model supports as selectable entries and keeps the selection in
 * step with the model. Initialize builds one UI entity per supported export type with a localized
 * tooltip, picks a default selection, then subscribes to the model so a TargetType change
 * re-raises SelectedExportType. The selection itself lives only in the model's TargetType, and the
 * view derives SelectedExportType from it on each read. Two static fields, smartFlag and
 * selectedType, record whether the first entry is selected and the selection's name, and every
 * instance shares them.
 */
using System;
using System.ComponentModel;
using System.Windows;

using Braveren.AppFramework.WPF;
using Braveren.NGStudio.EditorComponents.Export.VideoPreview;
using Braveren.NGStudio.Api;
using Braveren.LocalizationTools;
using Braveren.PinnacleServices;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector
{
    public class ExportTypeSelectorView : View, IViewEnableState
    {
        public const string ViewId = "ExportTypeSelectorView";
        /// <summary>
        /// Updated as a side effect of every read of SelectedExportType, not only when the
        /// selection changes.
        /// </summary>
        public static bool smartFlag = false;
        /// <summary>
        /// Starts as "File" and is replaced only when the chosen entity is found in ExportTypes.
        /// </summary>
        public static string selectedType = "File";

        private ExportTypeSelectorControl _userControl;
        public override string ViewName
        {
            get { return ViewId; }
        }

        public IExportTypeSelectorModel TypeSelectorModel
        {
            get { return Model as IExportTypeSelectorModel; }
        }

        public ObservableCollection<ExportTypeUIEntity> ExportTypes
        {
            get { return _exportTypes; }
        }
        
        public ExportTypeUIEntity SelectedExportType
        {
            get { return GetExportType(); }
            // The name is copied only if the Guid matches an entry, but the model's TargetType is
            // set regardless; a null value throws on value.Guid.
            set
            {
                ExportTypeUIEntity exportTypeUIEntity = FindExportType(value.Guid);

                if (exportTypeUIEntity != null)
                {
                    selectedType = exportTypeUIEntity.Name;
                }
                TypeSelectorModel.TargetType = value.Guid;
            }
        }

        public string HeaderToolTip
        {
            get
            {
                return LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector.ExportHeaderToolTipProperty");
            }
        }

        #region IViewEnableState Members
        private bool _isViewEnabled = true;
        #endregion

        private ObservableCollection<ExportTypeUIEntity> _exportTypes = new ObservableCollection<ExportTypeUIEntity>();

        public ExportTypeSelectorView()
        {
            _userControl = new ExportTypeSelectorControl();
        }

        /// <summary>
        /// Linear scan that keeps the last match, so with duplicate Guids the later entry wins;
        /// returns null when none matches.
        /// </summary>
        private ExportTypeUIEntity FindExportType(Guid targetType)
        {
            ExportTypeUIEntity exportTypeUIEntity = null;

            foreach (ExportTypeUIEntity item in ExportTypes)
            {
                if (targetType == item.Guid)
                {
                    exportTypeUIEntity = item;
                }
            }

            return exportTypeUIEntity;
        }

        private ExportTypeUIEntity GetExportType()
        {
            ExportTypeUIEntity exportTypeUIEntity = null;

            foreach (ExportTypeUIEntity item in ExportTypes)
            {
                if (TypeSelectorModel.TargetType == item.Guid)
                {
                    exportTypeUIEntity = item;
                }
            }
            // Reading ExportTypes[0] needs at least one entry; with an empty list this throws
            // ArgumentOutOfRangeException before returning.
            if (TypeSelectorModel.TargetType == ExportTypes[0].Guid)
            {
                smartFlag = true;
            }
            else
            {
                smartFlag = false;
            }
            return exportTypeUIEntity;
        }
        
        private void SetDefaultSelection()
        {
            if (ExportTypes != null && ExportTypes.Count > 0)
            {
                // The model default is a nullable Guid; null skips the lookup and falls through to
                // the first-entry fallback.
                Guid? defaultType = TypeSelectorModel.GetExportType();
                // Applied only when the model's TargetType matches no entry yet, so an existing
                // selection is kept.
                if (SelectedExportType == null && defaultType != null)
                {
                    foreach (ExportTypeUIEntity exportType in ExportTypes)
                    {  
                        if (defaultType == exportType.Guid)
                        {
                            this.SelectedExportType = exportType;
                            selectedType = SelectedExportType.Name;
                        }
                    }
                }
                if (SelectedExportType == null)
                {
                    // Fallback to the first entry when neither the current TargetType nor the
                    // model default matched, which also makes smartFlag true below.
                    SelectedExportType = ExportTypes[0];
                }
                if (SelectedExportType == ExportTypes[0])
                {
                    smartFlag = true;
                }
                else
                {
                    smartFlag = false;
                }
            }
        }

        private void InitializeExportTypes()
        {
            // Appends to the existing collection without clearing it, in the order the model
            // returns the types.
            foreach (Api.ExportType exportType in TypeSelectorModel.GetSupportedExportTypes())
            {
                ExportTypeUIEntity exportTypeUIEntity = GetTypeUIEntity(exportType);
                
                ExportTypes.Add(exportTypeUIEntity);
            }
        }

        private ExportTypeUIEntity GetTypeUIEntity(Api.ExportType exportType)
        {
            string tooltip = string.Empty;

            Guid targetGuid = exportType.TargetGuid;

            // Each known target Guid gets its own localized tooltip key; an unknown Guid keeps an
            // empty tooltip.
            if (ExporterDefines.DvdTargetGuid.Equals(targetGuid))
            {
                tooltip = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector.ToolTip/DISC");
            }
            else if (ExporterDefines.FileTargetGuid.Equals(targetGuid))
            {
                tooltip = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector.ToolTip/FILE");
            }
            else if (ExporterDefines.WebTargetGuid.Equals(targetGuid))
            {
                tooltip = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector.ToolTip/WEB");
            }
            else if (ExporterDefines.DeviceTargetGuid.Equals(targetGuid))
            {
                tooltip = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector.ToolTip/DEVICE");
            }
            else if (ExporterDefines.MyDvdTargetGuid.Equals(targetGuid))
            {
                tooltip = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector.ToolTip/MYDVD");
            }

            return new ExportTypeUIEntity(exportType, tooltip);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a TargetType change matters here, since SelectedExportType is computed from it;
            // other model properties are ignored.
            if (e.PropertyName == "TargetType")
            {
                OnPropertyChanged("SelectedExportType");
            }
        }

        #region CompositeView Members
        
        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public override void Initialize(MVCInfo info)
        {
            // DataContext is set to the view first, so the control's bindings resolve against
            // these properties while the list is filled.
            this._userControl.DataContext = this;

            InitializeExportTypes();
            SetDefaultSelection();
            // Raised explicitly because SetDefaultSelection runs before the model subscription
            // below, so its change is not relayed by OnPropertyChanged.
            OnPropertyChanged("SelectedExportType");

            TypeSelectorModel.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);

            base.Initialize(info);
        }

        public override void Shutdown()
        {
            // Removing a freshly created delegate works because delegates compare equal by target
            // and method.
            TypeSelectorModel.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);

            base.Shutdown();
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }

        #endregion CompositeView Members

        #region IViewEnableState Members

        public bool IsViewEnabled
        {
            get { return _isViewEnabled; }
            set
            {
                // Raises a change notification only when the value actually differs.
                if (value != _isViewEnabled)
                {
                    _isViewEnabled = value;
                    OnPropertyChanged("IsViewEnabled");
                }
            }
        }
    #endregion
    }
}
