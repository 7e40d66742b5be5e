/*
 * Shows preset format settings by switching between a property grid bound to the model's property
 * bag and the advanced format details view, both hosted in the same control. Initialize subscribes
 * to the model's PropertyChanged, embeds the details view found from the root, and applies the
 * initial visibility. Later PropertyBag changes reapply the visibility, and Shutdown unsubscribes.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using Braveren.AppFramework.WPF;

using Braveren.NGStudio.EditorComponents.Export.Settings.PropertyGrid;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.PresetFormat
{
    public class PresetFormatView : View
    {
        public const string ViewId = "PresetFormatView";

        private PresetFormatControl _userControl;

        public PresetFormatView()
        {
            _userControl = new PresetFormatControl();
        }

        public PresetFormatModel PresetFormatModel
        {
            get
            {
                return Model as PresetFormatModel;
            }
        }

        public override string ViewName
        {
            get { return ViewId; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public override void Initialize(MVCInfo info)
        {
            PresetFormatModel.PropertyChanged +=
                new PropertyChangedEventHandler(OnPresetFormatModelPropertyChanged);

            _userControl.DataContext = this;

            // The details view is looked up by name from the root view, so it must already exist
            // when this view initializes.
            IView advancedExportFormatDetailsView =
                FindRootView().FindView("AdvancedExportFormatDetailsView", false);

            _userControl.PresetDetails.Content = advancedExportFormatDetailsView.UIElement;

            UpdateSettingsView();

            base.Initialize(info);
        }

        public override void Shutdown()
        {
            // A new delegate for the same method and target compares equal to the subscribed one,
            // so this removes it.
            PresetFormatModel.PropertyChanged -=
                new PropertyChangedEventHandler(OnPresetFormatModelPropertyChanged);

            base.Shutdown();
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }

        private void UpdateSettingsView()
        {
            _userControl.settingsView.Bag = PresetFormatModel.PropertyBag.TheBag;

            // Exactly one panel is visible: the grid when the bag exists, the details view when it
            // is null.
            bool bagAvailable = PresetFormatModel.PropertyBag.TheBag != null;

            _userControl.PresetDetails.Visibility =
                bagAvailable ? Visibility.Collapsed : Visibility.Visible;

            _userControl.settingsView.Visibility =
                bagAvailable ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnPresetFormatModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PropertyBag")
            {
                UpdateSettingsView();
            }
        }
    }
}
