using System.Windows.Interop;
using Braveren.AppFramework;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// Watches the optical and removable drives and notifies the host's device manager
    /// </summary>
    public interface IExportDeviceManagerCtrl : IPublicInterface
    {
        /// <summary>
        /// Starts watching the drives.
        /// </summary>
        /// <param name="hwndSource">Source of the host's main window</param>
        void Initialize(HwndSource hwndSource);

        /// <summary>
        /// Stops watching the drives.
        /// </summary>
        void Shutdown();
    }
}
