/*
 * Declares read-only access to a preset format model's property bag, operator property, operator
 * preset and editor description, plus one method that takes an array of interpolation actions and
 * a commit flag.
 */
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.EditorComponents.Util;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.PresetFormat
{
   public interface IPresetFormatModel :
      IModel
   {
      #region Properties
      OperatorPropertyBag PropertyBag { get; }
      IOperatorProperty OperatorProperty { get; }
      IOperatorPreset OperatorPreset { get; }
      IOperatorEditorDescription OperatorEditorDescription { get; }
      #endregion
      #region Methods
      void Interpolation(OperatorInterpolationAction[] actions, bool commit);
      #endregion
   }
}
