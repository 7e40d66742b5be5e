/*
 * Holds one ExportControl in a public static field, so any code in the process reads and replaces
 * the same shared instance.
 */
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.EditorComponents.Export.ExportControlPanel;
using Braveren.NGStudio.EditorComponents.Export.Settings.ExportMode;
using Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive;
using Braveren.PinnacleServices;


namespace Braveren.NGStudio.EditorComponents.Export
{
    class showLoading
    {
        public static ExportControl exportControl;
    }
}
