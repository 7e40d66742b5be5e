/*
 * Lists the export targets a user can pick and keeps the transformer service's target type in step
 * with the export settings. The constructor fetches the transformer service and the pixie handler
 * through PublicInterface and throws InvalidOperationException if either is missing. Initialize
 * does the same for the root export model and the settings manager, so GetExportType and the
 * TargetType setter need Initialize to have run. Changing TargetType updates the service, records
 * the choice in settings and clears the current transformer. GetSupportedExportTypes builds a
 * fresh localized list each call, gating the disc entry on a feature flag and the XML entry on
 * developer mode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.Api;
using Braveren.PinnacleServices;
using LocalizationHelper = Braveren.LocalizationTools.LocalizationHelper;
using Braveren.NGStudio.JohanssonTools;

namespace Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector
{
    public class ExportTypeSelectorModel : Model, IExportTypeSelectorModel
    {
        #region Constructors

        public ExportTypeSelectorModel()
        {
            ITransformerService transformerService = PublicInterface.Get<ITransformerService>();

            if (transformerService == null)
            {
                throw new InvalidOperationException("Can not find transformer service");
            }
            _transformerService = transformerService;

            // get the pixie handler
            _pixieHandler = PublicInterface.Get<IPixieHandler>();
            if (_pixieHandler == null)
            {
                throw new InvalidOperationException("Cannot get Pixie Handler");
            }
        }

        #endregion

        public Guid TargetType
        {
            get
            {
                return _transformerService.TargetType;
            }
            // Setting the value the service already holds writes nothing and raises no
            // notification. Otherwise the service and the settings manager both receive the new
            // target, and the current transformer is reset to OperatorId.Empty, which clears
            // whatever was chosen for the previous target.
            set
            {
                if (value != _transformerService.TargetType)
                {
                    _transformerService.TargetType = value;
                    _exportSettingsManager.SelectExportType(value);

                    // reset the current transformer
                    _transformerService.CurrentTransformer = OperatorId.Empty;
                    OnPropertyChanged("TargetType");
                }
            }
        }

        public string Description
        {
            get { return "Export type selector model"; }
        }

        #region IModel Members

        public override void Initialize(MVCInfo info)
        {
            _exportModel = FindRootModel() as IExportModel;
            if (_exportModel == null)
            {
                throw new InvalidOperationException("Can not get export model");
            }

            _exportSettingsManager = PublicInterface.Get<IExportSettingsManager>();
            if (_exportSettingsManager == null)
            {
                throw new InvalidOperationException("Can't get Settings");
            }

            base.Initialize(info);
        }

        public override bool Shutdown()
        {

            return base.Shutdown();
        }
        #endregion

        #region IExportTypeSelectorModel members
        /// <summary>
        /// A DVD project reports the DVD target regardless of stored settings; otherwise the
        /// settings manager's value is returned, which the nullable return type allows to be null.
        /// </summary>
        public Guid? GetExportType()
        {
            if (_exportModel.IsDVDProject)
            {
                return ExporterDefines.DvdTargetGuid;
            }

            return _exportSettingsManager.GetExportType();
        }

        /// <summary>
        /// Entries come in the order File, Disc, Web, Device, MyDvd, then XML. Disc appears only
        /// when the DVD export feature is enabled, and XML only when developer tools exist with
        /// developer mode on. For example, with the feature off and no developer tools the list has
        /// four entries.
        /// </summary>
        public IEnumerable<ExportType> GetSupportedExportTypes()
        {
            List<ExportType> l = new List<ExportType>();
            l.Add(new ExportType(LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector/FILE"), ExporterDefines.FileTargetGuid));
            if (_pixieHandler.IsFeatureEnabled(PixieFeatureenum.kExport_DVD) == true)
            {
                l.Add(new ExportType(LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector/DISC"), ExporterDefines.DvdTargetGuid));
            }

            l.Add(new ExportType(LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector/WEB"), ExporterDefines.WebTargetGuid));
            l.Add(new ExportType(LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector/DEVICE"), ExporterDefines.DeviceTargetGuid));
            l.Add(new ExportType(LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector/MYDVD"), ExporterDefines.MyDvdTargetGuid));

            IDeveloperTools developerTools = PublicInterface.Get<IDeveloperTools>();
            if (developerTools != null)
            {
                if (developerTools.Developermode == true)
                {
                    l.Add(new ExportType(LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector/XML"), ExporterDefines.XMLTargetGuid));
                }
            }
            
            return l;
        }
        #endregion

        #region Privates

        /// <summary>
        /// Temporarily points the service at the candidate target, checks whether it has any
        /// transformers, then restores the saved target. It sets the service directly rather than
        /// the TargetType property, so no settings are written and no change notification is
        /// raised.
        /// </summary>
        private bool IsExportTypeSupported(Guid exportTypeGuid)
        {
            bool exportTypeSupported = false;

            // store the target type
            Guid savedTargetType = _transformerService.TargetType;

            // set the export type to be checked
            _transformerService.TargetType = exportTypeGuid;

            // check if the target type has transformer
            if (_transformerService.Transformers.Count > 0)
            {
                exportTypeSupported = true;
            }

            // restore the target type
            _transformerService.TargetType = savedTargetType;

            return exportTypeSupported;
        }

        private ITransformerService _transformerService;
        private IExportModel _exportModel;
        private IExportSettingsManager _exportSettingsManager;
        /// <summary>
        /// Holds the dispatcher of the thread that constructs this model.
        /// </summary>
        private Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        private IPixieHandler _pixieHandler;
        #endregion
    }
}
