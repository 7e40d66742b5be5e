/*
 * Model for the source selector that only supplies a fixed description; its constructor,
 * Initialize and Shutdown all just defer to the base Model.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.SourceSelector
{
    public class SourceSelectorModel : Model, ISourceSelectorModel
    {
        public SourceSelectorModel()
            : base()
        {
        }

        public string Description
        {
            get { return "Source selector model"; }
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
