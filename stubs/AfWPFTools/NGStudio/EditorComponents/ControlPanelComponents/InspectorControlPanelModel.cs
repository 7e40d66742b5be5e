// Stand-in for the NGStudio host: control panel model base holding a persisted value property bag.
using System;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.ControlPanelComponents
{
	public abstract class InspectorControlPanelModel : Model
	{
		protected InspectorControlPanelModel()
		{
		}

		public abstract Guid Id { get; }

		public ValuePropertyBag PropertyBag { get; set; }

		/// <summary>The bag's property with the id, or null.</summary>
		public T GetBagProperty<T>(string id) where T : ValueProperty
		{
			return PropertyBag == null ? null : PropertyBag.GetProperty(id) as T;
		}

		/// <summary>Persists the bag's values; a bag of the same name added later gets them back.</summary>
		public void ApplyChanges()
		{
			PropertyBag.Save();
		}
	}
}
