/*
 * Modal dialog that, on OK, copies which of four radio buttons is checked into read-only flags and
 * closes with a true result; Cancel closes with false and leaves every flag false. Callers should
 * read the flags only after ShowDialog returns true.
 */
using System.Windows;

namespace Braveren.NGStudio.EditorComponents.Export.Controls
{
    /// <summary>
    /// Asks what to do when the movie does not fit on the disc
    /// </summary>
    public partial class NoEnoughSpaceMessage : Window
    {
        public NoEnoughSpaceMessage()
        {
            InitializeComponent();
        }

        public bool TrimVideo { get; private set; }

        public bool ChangeTargetDisc { get; private set; }

        public bool AdjustSettingsAuto { get; private set; }

        public bool AdjustSettingsManually { get; private set; }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true turns the unset state into
            // false.
            TrimVideo = TrimVideoRadioButton.IsChecked == true;
            ChangeTargetDisc = ChangeTargetDiscRadioButton.IsChecked == true;
            AdjustSettingsAuto = AdjustSettingsAutoRadioButton.IsChecked == true;
            AdjustSettingsManually = AdjustSettingsManuallyRadioButton.IsChecked == true;
            DialogResult = true;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
