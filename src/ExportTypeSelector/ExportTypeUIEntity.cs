using System;
using Braveren.NGStudio.Api;

namespace Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector
{
    /// <summary>
    /// UI entity that contains an export type (target)
    /// </summary>
    public class ExportTypeUIEntity
    {
        /// <summary>
        /// Initializes a new instance of the ExportTypeUIEntity class
        /// </summary>
        /// <param name="exportType">export type to hold</param>
        /// <param name="toolTip">tool tip of the type</param>
        public ExportTypeUIEntity(ExportType exportType, string toolTip)
        {
            ExportType = exportType;
            ToolTip = toolTip;
        }

        /// <summary>
        /// Gets the export type
        /// </summary>
        public ExportType ExportType { get; private set; }

        /// <summary>
        /// Gets the target guid of the type
        /// </summary>
        public Guid Guid
        {
            get { return ExportType.TargetGuid; }
        }

        /// <summary>
        /// Gets the name of the type
        /// </summary>
        public string Name
        {
            get { return ExportType.Name; }
        }

        /// <summary>
        /// Gets the tool tip
        /// </summary>
        public string ToolTip { get; private set; }

        /// <summary>
        /// Gets the name of the type
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
