// Stand-in for the NGStudio host: the property bag shown for an operator's parameter set.
using Braveren.AppFramework;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Util
{
	public class OperatorPropertyBag
	{
		/// <summary>TheBag is null when either argument is null.</summary>
		public OperatorPropertyBag(IOperatorProperty property, IOperatorEditorDescription editorDescription)
		{
			if (property != null && editorDescription != null)
				TheBag = new ValuePropertyBag { Name = editorDescription.name };
		}

		public object TheBag { get; private set; }
	}
}
