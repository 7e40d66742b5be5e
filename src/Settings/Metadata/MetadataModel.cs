/*
 * Model with no state of its own: Initialize and Shutdown only pass through to the base Model, and
 * Description returns a fixed label.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.Metadata
{
    public class MetadataModel : Model, IMetadataModel
    {
        public MetadataModel()
            : base() 
        {
        }

        public string Description
        {
            get { return "Metadata model"; }
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        public override bool Shutdown()
        {
            return base.Shutdown();
        }
    }

}
