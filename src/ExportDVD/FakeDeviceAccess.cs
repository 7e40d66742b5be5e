using System;
using System.Collections.Generic;

using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// Fake Device Access
    /// </summary>
    public class FakeDeviceAccess : IExportDeviceAccess, IDisposable
    {
        #region Properties

        private List<IExportDeviceWriter> _writers = new List<IExportDeviceWriter>();

        /// <summary>
        /// The list always holds exactly these two writers, in this order. Enumerate adds no drives
        /// and StateChanged is never raised here, so the list does not change after construction.
        /// </summary>
        public FakeDeviceAccess()
        {
            _writers.Add(new FakeDeviceAccess1());
            _writers.Add(new FakeDeviceAccess2());
        }

        /// <summary>
        /// Gets the list of ordinary device accesses.
        /// </summary>
        public IEnumerable<IExportDeviceWriter> DeviceWriters { get { return _writers; } }

        #endregion

        /// <summary>
        /// Occurs when new drives has been arrived.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Report a state change.
        /// </summary>
        public void OnStateChanged()
        {
        }

        /// <summary>
        /// Enumerate the drives.
        /// </summary>
        public void Enumerate()
        {
        }

        /// <summary>
        /// Releases unused resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
