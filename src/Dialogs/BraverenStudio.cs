using System.Collections.Generic;

namespace Braveren.NGStudio.EditorComponents.Export.Dialogs
{
    /// <summary>
    /// Information about the exported movie and its export parameters
    /// </summary>
    public static class BraverenStudio
    {
        /// <summary>
        /// Number of tracks of the exported movie
        /// </summary>
        public static long TrackNumber;

        /// <summary>
        /// Names of the effects used in the exported movie
        /// </summary>
        public static readonly List<string> EffectsName = new List<string>();

        /// <summary>
        /// Media details of the chosen export parameters
        /// </summary>
        public static class ParameterExportDescription
        {
            public static string ExportVideoCodec = "";
            public static string ExportAudioCodec = "";
            public static string ExportWidth = "";
            public static string ExportHeight = "";
            public static string ExportBitrate = "";
            public static string ExportFramerate = "";
            public static string ExportScanType = "";

            /// <summary>
            /// Clears all details
            /// </summary>
            public static void Clear()
            {
                ExportVideoCodec = "";
                ExportAudioCodec = "";
                ExportWidth = "";
                ExportHeight = "";
                ExportBitrate = "";
                ExportFramerate = "";
                ExportScanType = "";
            }
        }
    }
}
