/*
 * Defines a templatable control with two dependency properties, a string Header and an arbitrary
 * Content object, whose CLR wrappers only read and write the property store so bindings, styles
 * and templates can drive them.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Braveren.NGStudio.EditorComponents.Export.Controls
{
    public class MenuPanelControl : Control
    {
        public static readonly DependencyProperty HeaderProperty =
		DependencyProperty.Register("Header", typeof(string), typeof(MenuPanelControl), new UIPropertyMetadata());
        public static readonly DependencyProperty ContentProperty =
		DependencyProperty.Register("Content", typeof(object), typeof(MenuPanelControl), new UIPropertyMetadata());

        /// <summary>
        /// Marked for localization tools as a title that is both readable and modifiable.
        /// </summary>
        [Localizability(LocalizationCategory.Title, Readability = Readability.Readable, Modifiability = Modifiability.Modifiable)]
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Content is registered without a default value, so it reads null until something sets it.
        /// </summary>
        public Object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
         
        public MenuPanelControl()
            : base()
        {
        }
    }
}
