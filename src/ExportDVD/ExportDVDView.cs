/*
 * Presents the DVD export settings by wrapping an ExportDVDControl and exposing the model's disc
 * space, play time, quality, target size, disc name and burner values as pass-through properties
 * for the XAML to bind to. Initialize makes this view the control's data context. It also
 * subscribes to model change notifications and re-raises them under the same name, so bindings
 * refresh when the model changes. When the control loads, it embeds the TargetDriveView found from
 * the root view. Typed disc names lose invalid characters on lost focus before reaching the model,
 * and Shutdown detaches the three handlers Initialize attaches.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Braveren.PinnacleServices;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;
using Braveren.LocalizationTools;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
    public class ExportDVDView : View, IViewEnableState
    {
        #region constructors

        public ExportDVDView() : base()
        {
            _userControl = new ExportDVDControl();
        }
        #endregion

        #region Properties

        public ulong FreeSpace
        {
            get { return ExportDVDModel.FreeSpace; }
        }

        public ulong UsedSpace
        {
            get { return ExportDVDModel.UsedSpace; }
        }

        public uint FreePlayTime
        {
            get { return ExportDVDModel.FreePlayTime; }
        }

        public uint UsedPlayTime
        {
            get { return ExportDVDModel.UsedPlayTime; }
        }

        public uint MediaPlayTime
        {
            get { return ExportDVDModel.MediaPlayTime; }
        }

        public ulong MediaSize
        {
            get { return ExportDVDModel.MediaSize; }
        }

        public uint VideoQuality
        {
            get { return ExportDVDModel.VideoQuality; }
        }

        public ExportParameterValue SelectedTargetSizeType
        {
            get
            {
                return ExportDVDModel.SelectedTargetSizeType;
            }
            // Asks the model to select the value, then assigns it directly if the model's
            // selection still differs, so afterwards the model's SelectedTargetSizeType equals
            // value; Object.Equals copes with null on either side.
            set
            {
                ExportDVDModel.SelectTargetSizeType(value);
                if (!Object.Equals(ExportDVDModel.SelectedTargetSizeType, value))
                {
                    ExportDVDModel.SelectedTargetSizeType = value;
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ExportParameterValue> TargetSizeTypes
        {
            get
            {
                return ExportDVDModel.TargetSizeTypes;
            }
        }

        public bool IsEnoughSpace
        {
            get { return ExportDVDModel.IsEnoughSpace; }
        }

        public string DiscName
        {
            get
            {
                return ExportDVDModel.DiscName;
            }
            // Hands the value to the model's SelectDiscName; the getter then reports whatever the
            // model's DiscName holds, and the lost-focus handler below writes through this setter.
            set
            {
                ExportDVDModel.SelectDiscName(value);
            }
        }

        public System.Collections.Generic.IList<IExportDeviceWriter> ExportDeviceWriters
        {
            get { return ExportDVDModel.ExportDeviceWriters; }
        }

        public string SelectedDeviceWriterDescription
        {
            get { return ExportDVDModel.SelectedDeviceWriterDescription; }
        }

        public IExportDeviceWriter SelectedExportDeviceWriter
        {
            get { return ExportDVDModel.SelectedExportDeviceWriter; }
            set
            {
                ExportDVDModel.SelectDeviceWriter(value);
            }
        }

        /// <summary>
        /// Every pass-through property reads through this cast; if the attached model doesn't
        /// implement IExportDVDModel the cast yields null and those accessors throw
        /// NullReferenceException.
        /// </summary>
        public IExportDVDModel ExportDVDModel
        {
            get { return Model as IExportDVDModel; }
        }

        #endregion

        #region Technology


        /// <summary>
        /// Runs on each Loaded event and requires a view named TargetDriveView reachable from the
        /// root view. Content is cleared first so that the assignment below replaces it even when
        /// the same element is already shown.
        /// </summary>
        void OnUserControlLoaded(object sender, RoutedEventArgs e)
        {
            IView targetDriveView = FindRootView().FindView("TargetDriveView", false);

            _userControl.TargetDrivePresenter.Content = null;
            _userControl.TargetDrivePresenter.Content = targetDriveView.UIElement;
        }

        /// <summary>
        /// Forwarding the model's property name unchanged works because this view's properties
        /// share the model's names; for example, a FreeSpace change on the model refreshes bindings
        /// to this view's FreeSpace.
        /// </summary>
        private void OnExportDVDModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion

        #region IView Members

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
            ExportDVDModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnExportDVDModelPropertyChanged);
            _userControl.Loaded += new RoutedEventHandler(OnUserControlLoaded);
            _userControl.DiscNameTextBox.LostFocus += new RoutedEventHandler(OnDiscNameTextBoxLostFocus);

            // Bindings in the control resolve against this view, so they see the pass-through
            // properties and IsViewEnabled.
            _userControl.DataContext = this;

            base.Initialize(info);
        }

        /// <summary>
        /// Combines the platform's invalid file name characters with the ampersand and the
        /// apostrophe; with N standard characters the array has N+2 entries, the two extras at
        /// indices N and N+1.
        /// </summary>
        private char[] GetInvalidChars()
        {
            int numberStandardInvalidChars = Path.GetInvalidFileNameChars().Length;
            const string additionalInvalidChars = "&'";
            char[] additionalInvalidCharsChar = additionalInvalidChars.ToCharArray();
            char[] allInvalidCharsInOne = new char[numberStandardInvalidChars + additionalInvalidCharsChar.Length];
            Path.GetInvalidFileNameChars().CopyTo(allInvalidCharsInOne, 0);
            Array.Copy(additionalInvalidCharsChar, 0, allInvalidCharsInOne, numberStandardInvalidChars, additionalInvalidCharsChar.Length);
            return allInvalidCharsInOne;
        }

        /// <summary>
        /// Returns null or empty input unchanged. For each invalid character it removes occurrences
        /// one at a time until IndexOf finds none, and the result may be empty. For example, "Tom's
        /// &amp; Co" becomes "Toms  Co", with two spaces left where the ampersand stood.
        /// </summary>
        private string MakeValidName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            string validName = name;
            int index = 0;
            char[] allInvalidCharsInOne = GetInvalidChars();
            foreach (char invalidChar in allInvalidCharsInOne)
            {
                while ((index = validName.IndexOf(invalidChar)) >= 0)
                {
                    validName = validName.Remove(index, 1);
                }
            }
            return validName;
        }

        /// <summary>
        /// The cleaned name is stored first; if the text box itself was empty, the default disc
        /// name then overwrites it, so the second assignment wins.
        /// </summary>
        void OnDiscNameTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            DiscName = MakeValidName(_userControl.DiscNameTextBox.Text);
            if (string.IsNullOrEmpty(_userControl.DiscNameTextBox.Text))
            {
                DiscName = ExportDVDModel.DefaultDiscName;
            }
        }

        public override void Shutdown()
        {
            // Removing with new delegate instances still detaches the handlers, since delegates
            // with the same target and method compare equal.
            ExportDVDModel.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnExportDVDModelPropertyChanged);
            _userControl.Loaded -= new RoutedEventHandler(OnUserControlLoaded);
            _userControl.DiscNameTextBox.LostFocus -= new RoutedEventHandler(OnDiscNameTextBoxLostFocus);
            base.Shutdown();
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }

        #endregion

        #region IViewEnableState Members

        private bool _isViewEnabled = true;
        public bool IsViewEnabled
        {
            get
            {
                return _isViewEnabled;
            }
            set
            {
                // Notification is raised only on an actual change, so setting the same value again
                // doesn't refresh bindings.
                if (value != _isViewEnabled)
                {
                    _isViewEnabled = value;
                    OnPropertyChanged("IsViewEnabled");
                }
            }
        }
        #endregion

        #region Private Members

        public const string ViewId = "ExportDVDView";
        private ExportDVDControl _userControl;
        #endregion

        
    }
}
