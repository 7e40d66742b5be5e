using System;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// UI entity that contains operator preset
    /// </summary>
    public class PresetUIEntity
    {
        #region Fields

        /// <summary>
        /// operator preset containing export file config
        /// </summary>
        private IOperatorPreset _preset;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the PresetUIEntity class
        /// with preset to hold.
        /// </summary>
        /// <param name="preset">preset to hold</param>
        /// <exception cref="InvalidOperationException">
        /// Thrown when preset is null
        /// </exception>
        public PresetUIEntity(IOperatorPreset preset)
        {
            // A null preset is rejected here so Name and ToString can use _preset without checks.
            if (preset == null)
            {
                throw new InvalidOperationException("Preset is null");
            }

            _preset = preset;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets operator preset property
        /// </summary>
        public IOperatorPreset OperatorPreset
        {
            get
            {
                return _preset;
            }
        }

        /// <summary>
        /// Gets name property
        /// </summary>
        public string Name
        {
            get
            {
                // Unlike ToString, this returns the preset name as it is, even when null or empty.
                return _preset.PresetName;
            }
        }

        #endregion

        #region Function

        /// <summary>
        /// Gets preset name
        /// </summary>
        /// <returns>preset name</returns>
        public override string ToString()
        {
            // A null or empty preset name falls back to the class name, so a displayed entry is
            // never blank.
            string name = _preset.PresetName;
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }
            return base.ToString();
        }
        #endregion
    }
}
