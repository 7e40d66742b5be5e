/*
 * Carries the burn image type to a path request handler and collects the paths the handler
 * supplies.
 */
using System;
using System.Collections.Generic;

using Braveren.NGStudio.Api.Export;

namespace Braveren.NGStudio.EditorComponents.Export.BurnImage
{
    public class PathRequestEventArgs : EventArgs
    {
        public PathRequestEventArgs(BurnImageType burnImageType)
        {
            BurnImageType = burnImageType;
            // Starts as an empty list, so handlers can add paths without a null check.
            PathsReturn = new List<string>();
        }

        public BurnImageType BurnImageType { get; private set; }

        public List<String> PathsReturn { get; set; }
    }
}
