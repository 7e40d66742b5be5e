using System.Windows;
using System.Windows.Controls;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.PropertyGrid
{
    /// <summary>
    /// Shows the property bag of an operator's parameter set
    /// </summary>
    public class PropertyGridControl : UserControl
    {
        public static readonly DependencyProperty BagProperty =
            DependencyProperty.Register("Bag", typeof(object), typeof(PropertyGridControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the property bag
        /// </summary>
        public object Bag
        {
            get { return GetValue(BagProperty); }
            set { SetValue(BagProperty, value); }
        }
    }
}
