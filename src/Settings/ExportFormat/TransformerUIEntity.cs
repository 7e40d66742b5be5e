using System.Collections.Generic;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// UI entity that contains a transformer (output format)
    /// </summary>
    public class TransformerUIEntity
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the TransformerUIEntity class
        /// </summary>
        /// <param name="name">display name</param>
        /// <param name="operatorId">transformer id</param>
        /// <param name="presets">presets of the transformer</param>
        public TransformerUIEntity(string name, OperatorId operatorId, IEnumerable<IOperatorPreset> presets)
        {
            Name = name;
            OperatorId = operatorId;
            Presets = presets;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the display name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the transformer id
        /// </summary>
        public OperatorId OperatorId { get; private set; }

        /// <summary>
        /// Gets the presets of the transformer
        /// </summary>
        public IEnumerable<IOperatorPreset> Presets { get; private set; }

        #endregion

        /// <summary>
        /// Gets the display name
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
