using System;
using System.Collections.Generic;

using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// Fake Device Access implementation
    /// </summary>
    public class FakeDeviceAccess2 : IExportDeviceWriter, IDisposable
    {
        /// <summary>
        /// Display an error.
        /// </summary>
        public event EventHandler<DisplayErrorEventArgs> DisplayError;
        /// <summary>
        /// Ejects the media, if exist.
        /// </summary>
        /// <returns> True if the media was ejected. </returns>
        public bool Eject()
        {
            // Always reports success; no drive is touched.
            return true;
        }
        /// <summary>
        /// Erases the media, if it's a rewritable media. May be ignored if the device does not have rewritable media.
        /// </summary>
        /// <param name="fastErase">
        /// True if quick erase should be used, which will not really erase the media but make the data inaccessible,
        /// false if the drive should physically erase all data.
        /// </param>
        public void EraseMedia(bool fastErase)
        {
        }
        /// <summary>
        /// Report the status after each export item.
        /// </summary>
        public event EventHandler<ExportEndedEventArgs> ExportEnded;
        /// <summary>
        /// Get device's id
        /// </summary>
        /// <returns>Device id</returns>
        public long GetId()
        {
            // Id 3 differs from the other fake writer's 2, so code that tells drives apart by id
            // sees two distinct devices.
            return 3;
        }
        /// <summary>
        /// get device's name
        /// </summary>
        /// <returns>Device name</returns>
        public string GetName()
        {
            return "Toshiba DVDBD-ROM";
        }
        /// <summary>
        /// Get device's path
        /// </summary>
        /// <returns>Device path</returns>
        public string GetPath()
        {
            // Differs from the other fake writer's F:\ path.
            return "E:\\";
        }
        /// <summary>
        /// Check if specified media is mounted at device.
        /// </summary>
        /// <returns>true if media is mounted, false otherwise</returns>
        public bool IsMediaMounted()
        {
            // Media always reads as mounted, so callers never see an empty drive.
            return true;
        }
        /// <summary>
        /// Loads the media, if the device allows it.
        /// </summary>
        /// <returns>True if the media was loaded.</returns>
        public bool Load()
        {
            return true;
        }
        /// <summary>
        /// Report the status during export.
        /// </summary>
        public event EventHandler<UpdateEventArgs> Update;
        /// <summary>
        /// Write the specified items to the media in the device.
        /// </summary>
        /// <param name="locations">The locations of the media to write.</param>
        /// <param name="discName">Disc Name</param>
        /// <param name="eject">Eject drive on specified media</param>
        /// <returns> True if items was written without any errors. </returns>
        public bool WriteData(IList<string> locations, string discName, bool eject)
        {
            // Reports success for any input, including a null or empty list, without writing
            // anything. No Update, ExportEnded or DisplayError event is raised.
            return true;
        }
        /// <summary>
        /// Write the specified folder to media
        /// </summary>
        /// <param name="location">location of folder to write</param>
        /// <param name="discName">Disc Name</param>
        /// <param name="eject">Eject drive on specified media</param>
        /// <returns>true if folder was written without any errors, false otherwise.</returns>
        public bool WriteFolder(string location, string discName, bool eject)
        {
            // Same as WriteData: success for any folder, including a missing one.
            return true;
        }

        /// <summary>
        /// Write image to media.
        /// </summary>
        /// <param name="imageFile">imageFile of media to write</param>
        /// <param name="eject">Eject drive on specified media</param>
        /// <returns>true if image was successfully write, false otherwise</returns>
        public bool WriteImage(string imageFile, bool eject)
        {
            // Success for any image path, including a missing file.
            return true;
        }

        /// <summary>
        /// Report a device state change.
        /// </summary>
        public void OnStateChanged()
        {
        }

        /// <summary>
        /// Report a device state change.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Return a description of the device as a string.
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            // The device shows in lists with the same text GetName returns.
            return GetName();
        }

        public void Dispose()
        {
        }

        public DriveMediaInfo GetMediaInfo()
        {
            // Reports a disc that is erasable but not writable, the opposite of the other fake
            // writer. Size and Capacity are 4.7 × 2^30 ≈ 5046586572 bytes. FreeSpace is 33% of
            // that, 1665373569 bytes, leaving 3381213003 bytes used.
            DriveMediaInfo info = new DriveMediaInfo()
            {
                DriveType = DriveMediaType.DVD_ROM,
                IsErasable = true,
                IsWritable = false,
                TypeName = "Toshiba CD - RW",
                Size = 5046586572,
                Capacity = 5046586572,
                FreeSpace = 1665373569,
            };
            // A new object on every call, so a caller may change it without affecting later calls.
            return info;
        }
    }
}
