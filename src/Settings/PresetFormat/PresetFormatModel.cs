/*
 * Keeps an OperatorPropertyBag that pairs the root export model's parameter set with the editor
 * description of the transformer chosen in the export format model. Initialize finds the root
 * IExportModel, subscribes to the format model's PropertyChanged and the export model's
 * ExportDocumentChanged, and builds the first bag. Each later transformer, preset or document
 * change rebuilds the bag and raises PropertyChanged for PropertyBag. Parameter edits go back
 * through the export model's interpolation command. Shutdown removes both subscriptions, so
 * Initialize must have run before it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat;
using Braveren.NGStudio.EditorComponents.Util;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.PresetFormat
{
    /// <summary>
    /// Preset format model: the parameters of the chosen preset for the advanced settings
    /// </summary>
    public class PresetFormatModel : Model, IPresetFormatModel
    {
        #region Fields

        private IExportModel _exportModel;
        private IExportFormatModel _formatModel;
        /// <summary>
        /// Starts as a bag with no parameter set and no description, so PropertyBag is not null
        /// before Initialize builds the real one.
        /// </summary>
        private OperatorPropertyBag _propertyBag = new OperatorPropertyBag(null, null);

        #endregion

        #region IPresetFormatModel

        /// <summary>
        /// Gets the property bag of the export parameter set
        /// </summary>
        public OperatorPropertyBag PropertyBag
        {
            get { return _propertyBag; }
        }

        /// <summary>
        /// Gets the export parameter set
        /// </summary>
        public IOperatorProperty OperatorProperty
        {
            get
            {
                // When the export model has no collection yet, this returns null and the rebuilt
                // bag gets a null parameter set.
                IExportCollection collection = _exportModel.ExportCollection;
                return collection != null ? collection.ParameterSet : null;
            }
        }

        /// <summary>
        /// Gets the chosen preset
        /// </summary>
        public IOperatorPreset OperatorPreset
        {
            get { return _formatModel.GetPreset(); }
        }

        /// <summary>
        /// Gets the editor description of the chosen transformer
        /// </summary>
        public IOperatorEditorDescription OperatorEditorDescription
        {
            get
            {
                OperatorId transformer = _formatModel.GetTransformer();
                // Picks the first description whose ID equals the selected transformer, skipping
                // null entries; the result is null if none matches.
                return _formatModel.GetEditorDescriptions().FirstOrDefault(d => d != null && d.ID == transformer);
            }
        }

        /// <summary>
        /// Changes parameters of the export parameter set
        /// </summary>
        public void Interpolation(OperatorInterpolationAction[] actions, bool commit)
        {
            bool modifiedByValidation = false;
            _exportModel.ExecuteInterpolationCommand(actions, commit, ref modifiedByValidation);
        }

        #endregion

        #region Private methods

        private void UpdatePropertyBag()
        {
            // Replaces the bag rather than changing it in place, and the notification lets
            // bindings pick up the new instance.
            _propertyBag = new OperatorPropertyBag(OperatorProperty, OperatorEditorDescription);
            OnPropertyChanged("PropertyBag");
        }

        private void OnFormatModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other format model properties are ignored; only a transformer or preset change
            // rebuilds the bag.
            if (e.PropertyName == "SelectedTransformer" || e.PropertyName == "SelectedPreset")
            {
                UpdatePropertyBag();
            }
        }

        private void OnExportDocumentChanged(object sender, EventArgs e)
        {
            UpdatePropertyBag();
        }

        #endregion

        #region Model

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return "Preset format model"; }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="info">mvc information</param>
        public override void Initialize(MVCInfo info)
        {
            // Throws if the root model is not an IExportModel, because every other member reads
            // from it or from its format model.
            _exportModel = FindRootModel() as IExportModel;
            if (_exportModel == null)
            {
                throw new InvalidOperationException("Can't get ExportModel");
            }

            _formatModel = _exportModel.ExportFormatModel;
            _formatModel.PropertyChanged += OnFormatModelPropertyChanged;
            _exportModel.ExportDocumentChanged += OnExportDocumentChanged;

            // Builds the first bag after both subscriptions are in place, so a change raised after
            // this point still triggers a rebuild.
            UpdatePropertyBag();

            base.Initialize(info);
        }

        /// <summary>
        /// Shutdown
        /// </summary>
        /// <returns>whether shutdown is success</returns>
        public override bool Shutdown()
        {
            // Removes both handlers so the format model and the export model no longer call into
            // this model.
            _formatModel.PropertyChanged -= OnFormatModelPropertyChanged;
            _exportModel.ExportDocumentChanged -= OnExportDocumentChanged;

            return base.Shutdown();
        }

        #endregion
    }
}
