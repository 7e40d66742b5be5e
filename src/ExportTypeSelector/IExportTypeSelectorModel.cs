/*
 * Lists supported export types and holds the chosen target as a Guid; GetExportType returns a
 * nullable Guid.
 */
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.Api;
using System;
using System.Collections.Generic;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector
{
    public interface IExportTypeSelectorModel : IModel
    {
        IEnumerable<ExportType> GetSupportedExportTypes();

        Guid? GetExportType ();
		Guid TargetType { get; set; }
    }
}
