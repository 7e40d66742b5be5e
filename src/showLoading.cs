using Braveren.AppFramework.MediaManager;
using Braveren.AppFramework.Operators.Settings;
using Braveren.AppFramework.Preferences;
using Braveren.AppFramework.Settings;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.EditorComponents.Export.ExportControlPanel;
using Braveren.NGStudio.EditorComponents.Export.ExportControlPanel.MyDVD;
using Braveren.NGStudio.EditorComponents.Export.Settings.ExportMode;
using Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive;
using Braveren.PinnacleServices;

using Frame = Braveren.AppFramework.WPF.Frame;

namespace Braveren.NGStudio.EditorComponents.Export
{
    class showLoading
    {
        public static ExportControl exportControl;
    }
}
