using System;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.EditorComponents.Export.ExportControlPanel;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportMode
{
    /// <summary>
    /// Export mode model
    /// </summary>
    public class ExportModeModel : Model, IExportModeModel
    {
        #region Fields

        // The fields contain default model state
        private IExportControlPanelModel _controlPanel;

        #endregion

        #region Model

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get
            {
                return "Export mode model";
            }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="info">mvc information</param>
        public override void Initialize(MVCInfo info)
        {
			// Can't access parent model because we don't have parent-child relationship here.
			// Finds the Root Model instead.
			_controlPanel = FindRootModel().FindModel(typeof(ExportControlPanelModel), false) as IExportControlPanelModel;
			// When no control panel model is found under the root, initialization stops here and
			// the base Initialize never runs.
			if (_controlPanel == null)
			{
				throw new System.InvalidOperationException("Can not get Control Panel");
			}

            base.Initialize(info);
        }

        /// <summary>
        /// Shutdown
        /// </summary>
        /// <returns>whether shutdown is success</returns>
        public override bool Shutdown()
        {
            return base.Shutdown();
        }

        #endregion
    }
}
