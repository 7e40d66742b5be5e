// Stand-in for the NGStudio host: the property bag shown for an operator's parameter set.
// The host's operator property editor is not rebuilt: the stand-in offers no editable bag (TheBag is null),
// so the plug-in shows the preset details instead.
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Util
{
	public class OperatorPropertyBag
	{
		public OperatorPropertyBag(IOperatorProperty property, IOperatorEditorDescription editorDescription)
		{
		}

		public object TheBag { get; private set; }
	}
}
