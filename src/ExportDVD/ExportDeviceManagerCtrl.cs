/*
 * Watches the machine's CD-ROM and removable drives and reports changes to a device manager
 * control obtained from the export module manager. Initialize takes a first snapshot of such
 * drives and their media readiness, then starts a background task. Once a second, that task first
 * reconciles the set of drives, reporting added and removed devices. It then compares the
 * readiness of tracked drives, reporting media mounted or unmounted. The snapshot and the control
 * are shared with Shutdown, and both sides guard them with lock(this); Shutdown sets the quit flag
 * and disposes the control, ending the loop at its next check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.InterOp;
using Braveren.NGStudio.Api;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.PinnacleServices;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Management;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
    public class ExportDeviceManagerCtrl : IExportDeviceManagerCtrl
    {
        private enum HRESULT { S_OK = 0 }

        /// <summary>
        /// Target of all notifications; it is null before Initialize succeeds and after Shutdown,
        /// which is why each notification call uses ?..
        /// </summary>
        private Braveren.PinnacleServices.IDeviceManagerControl _deviceManagerControl = null;
        /// <summary>
        /// Volatile so the monitor task sees the flag that Shutdown sets on another thread without
        /// taking the lock.
        /// </summary>
        private volatile bool _quit = false;

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetDriveMedia(string drive, [MarshalAs(UnmanagedType.U4)] out uint mediaContent);

        /// <summary>
        /// Tracked drive roots such as D:\, mapped to whether media was ready at the last check;
        /// once the monitor runs it is changed only under lock(this).
        /// </summary>
        private Dictionary<string, bool> _detectedDrives = new Dictionary<string, bool>();

        public ExportDeviceManagerCtrl()
        {
        }

        /// <summary>
        /// Without the export module manager this logs a fatal message and returns before the
        /// monitor starts, so nothing is reported; drives present at startup enter the snapshot
        /// first and so produce no add events.
        /// </summary>
        public void Initialize(HwndSource hwndSource)
        {
            Braveren.PinnacleServices.IExportModuleManager expMgr = PublicInterface.Get<Braveren.PinnacleServices.IExportModuleManager>();
            if (expMgr == null)
            {
                ResDebug.wPrintf((uint)ExportDebugUser.System, (uint)ExportDebugLevel.Fatal, "ExportDeviceManagerCtrl::Initialize:Cannot get implementation of IExportModuleManager\n");
                return;
            }
            _deviceManagerControl = expMgr.GetManagerControl();

            _detectedDrives = GetCurrentDrives();

            Task.Factory.StartNew(() => DriveStateMonitor());
        }

        public void Shutdown()
        {
            // Sharing the lock with the update passes makes Shutdown wait for a pass in progress
            // before it disposes the control.
            lock (this)
            {
                _quit = true;

                if (_deviceManagerControl != null)
                {
                    _deviceManagerControl.Dispose();
                }

                _deviceManagerControl = null;
            }
        }

        /// <summary>
        /// Roots A:\ and B:\ are rejected before GetDriveType is queried; any other drive is kept
        /// only if it reports a CD-ROM or removable type.
        /// </summary>
        private bool FilterDrive(string driveLetter)
        {
            if (@"A:\" == driveLetter || @"B:\" == driveLetter)
            {
                return false;
            }

            DriveType type = (DriveType)Win32Import.GetDriveType(driveLetter);

            return type == DriveType.DRIVE_CDROM || type == DriveType.DRIVE_REMOVABLE;
        }

        /// <summary>
        /// DriveInfo.IsReady is tried first; if it says not ready, WMI is asked for the
        /// Win32_CDROMDrive whose Id matches, and the first match's MediaLoaded value decides. No
        /// match or any exception gives false.
        /// </summary>
        private bool IsDriveReady(string driveName)
        {
            try
            {
                DriveInfo driveInfo = new DriveInfo(driveName);
                if (driveInfo.IsReady)
                {
                    return driveInfo.IsReady;
                }

                else
                {
                    // For E:\ the trailing backslash is trimmed to E:, then backslashes and single
                    // quotes are escaped so the id can sit inside the quoted WQL string literal.
                    string cdDriveID = driveName.TrimEnd(new char[] { '\\' });
                    string escapedDriveID = cdDriveID.Replace("\\", "\\\\").Replace("'", "\\'");

                    string wmiQueryString = "select * from Win32_CDROMDrive where Id = '" + escapedDriveID + "'";
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQueryString))
                    using (ManagementObjectCollection results = searcher.Get())
                    {
                        foreach (ManagementObject mo in results)
                        {
                            return bool.Parse(mo["MediaLoaded"].ToString());
                        }
                    }

                    return false;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Builds a fresh map from each filtered drive to its readiness, calling IsDriveReady, and
        /// so possibly a WMI query, once per drive.
        /// </summary>
        private Dictionary<string, bool> GetCurrentDrives()
        {
            Dictionary<string, bool> drives = new Dictionary<string, bool>();

            foreach (string driveLetter in Environment.GetLogicalDrives())
            {
                if (FilterDrive(driveLetter))
                {
                    drives.Add(driveLetter, IsDriveReady(driveLetter));
                }
            }

            return drives;
        }

        private void UpdateDrives()
        {
            lock (this)
            {
                // Both key sets are copied into arrays so _detectedDrives can be added to and
                // removed from inside the loops.
                var currentDrives = GetCurrentDrives().Keys.ToArray();

                //smart detect medias
                var detectedDrives = _detectedDrives.Keys.ToArray();
                foreach (var mediaDrive in currentDrives)
                {
                    if (!detectedDrives.Contains(mediaDrive))
                    {
                        // A new drive is stored with its current readiness, checked again here, so
                        // UpdateDrivesState in the same pass sees no change and sends no media
                        // event for it.
                        _detectedDrives.Add(mediaDrive, IsDriveReady(mediaDrive));
                        _deviceManagerControl?.NotifyDeviceChanged(NotifyReason.NOTIFY_ADD, mediaDrive);
                        ExportDebug.Write(ExportDebugUser.ExportDeviceManagerCtrl, ExportDebugLevel.Trace, string.Format("Add device:{0}", mediaDrive));
                    }
                }

                //cleanup the ones we don't need anymore
                foreach (var mediaDrive in detectedDrives)
                {
                    // A drive no longer listed is dropped from tracking and reported as a deleted
                    // device; no media event is sent for it.
                    if (!currentDrives.Contains(mediaDrive))
                    {
                        _detectedDrives.Remove(mediaDrive);
                        _deviceManagerControl?.NotifyDeviceChanged(NotifyReason.NOTIFY_DELETE, mediaDrive);
                        ExportDebug.Write(ExportDebugUser.ExportDeviceManagerCtrl, ExportDebugLevel.Trace, string.Format("Remove device:{0}", mediaDrive));
                    }
                }
            }
        }

        /// <summary>
        /// Compares only drives that are both current and tracked; a change updates the stored
        /// state and reports media added if the drive became ready, deleted if not. D:\ stored
        /// false and now ready becomes true and sends NOTIFY_ADD.
        /// </summary>
        private void UpdateDrivesState()
        {
            Dictionary<string, bool> currentDrives;

            lock (this)
            {
                currentDrives = GetCurrentDrives();

                foreach (var drive in currentDrives.Keys)
                {
                    if (_detectedDrives.Keys.Contains(drive))
                    {
                        if (currentDrives[drive] != _detectedDrives[drive])
                        {
                            _detectedDrives[drive] = currentDrives[drive];
                            if (currentDrives[drive])
                            {
                                _deviceManagerControl?.NotifyMediaChanged(NotifyReason.NOTIFY_ADD, drive);
                                ExportDebug.Write(ExportDebugUser.ExportDeviceManagerCtrl, ExportDebugLevel.Trace, string.Format("Mount media:{0}", drive));
                            }
                            else
                            {
                                _deviceManagerControl?.NotifyMediaChanged(NotifyReason.NOTIFY_DELETE, drive);
                                ExportDebug.Write(ExportDebugUser.ExportDeviceManagerCtrl, ExportDebugLevel.Trace, string.Format("Unmount media:{0}", drive));
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// UpdateDrives must run before UpdateDrivesState so drives that appear or vanish are added
        /// or removed before readiness is compared; the 1000 ms sleep makes polling roughly once
        /// per second.
        /// </summary>
        private void DriveStateMonitor()
        {
            while (!_quit)
            {
                UpdateDrives();
                UpdateDrivesState();

                Thread.Sleep(1000);
            }
        }
        
        #region IPublicInterface Members
        public string Description
        {
            get { return "Export device manager ctrl"; }
        }
        #endregion
    }
}
