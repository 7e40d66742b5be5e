using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// UI entity that contains a pre-processing type
    /// </summary>
    public class PreProcessingUIEntity
    {
        /// <summary>
        /// Initializes a new instance of the PreProcessingUIEntity class
        /// </summary>
        /// <param name="type">pre-processing type</param>
        /// <param name="name">display name</param>
        public PreProcessingUIEntity(PreProcessingType type, string name)
        {
            PreProcessingType = type;
            Name = name;
        }

        /// <summary>
        /// Gets the pre-processing type
        /// </summary>
        public PreProcessingType PreProcessingType { get; private set; }

        /// <summary>
        /// Gets the display name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the display name
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
