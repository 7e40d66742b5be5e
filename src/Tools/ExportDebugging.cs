using System.Diagnostics;

namespace Braveren.NGStudio.EditorComponents.Export.Tools {
   #region ExportDebugLevel

   /// <summary>
   /// A lower value means a more severe level, with Fatal at 0. Numeric comparisons between levels
   /// rely on this order.
   /// </summary>
   public enum ExportDebugLevel : uint {
      /// <summary>Fatal error. This should only be used when the application has panic'd.</summary>
      Fatal = 0u,
      /// <summary>Standard error.</summary>
      Error = 1u,
      /// <summary>Potential error condition.</summary>
      Warning = 2u,
      /// <summary>Generic debugging.</summary>
      Trace = 3u,
   } // ExportDebugLevel

   #endregion

   #region ExportDebugUser

   /// <summary>
   /// The explicit values are part of the enum's meaning, so renumbering changes what a stored
   /// value refers to.
   /// </summary>
   public enum ExportDebugUser : uint {
      ExportSettingsManager = 457u,
      System = 458u,
      ExportDeviceManagerCtrl = 459u,
   } // ExportDebugUser

   #endregion
}
