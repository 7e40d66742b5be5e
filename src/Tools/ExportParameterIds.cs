namespace Braveren.NGStudio.EditorComponents.Export.Tools
{
    /// <summary>
    /// Ids of the parameters in the parameter set of the export collection
    /// </summary>
    public static class ExportParameterIds
    {
        /// <summary>Target disc size (int, MB)</summary>
        public const int TargetSize = 300;

        /// <summary>Id of the device writer (int)</summary>
        public const int DeviceId = 302;

        /// <summary>Burn flag (int, 1 burn disc, 0 create image)</summary>
        public const int BurnFlag = 303;

        /// <summary>Estimated size of the export (long, bytes)</summary>
        public const int EstimatedSize = 304;

        /// <summary>Play time (int, seconds)</summary>
        public const int PlayTime = 305;

        /// <summary>Video quality (int, 0..100)</summary>
        public const int VideoQuality = 306;
    }
}
