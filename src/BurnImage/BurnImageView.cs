/*
 * Presents the disc-burning dialog as a WPF view over an IBurnImageModel, turning model values
 * into bindable properties and commands for BurnImageControl. The constructor builds the commands
 * and fills the export-type combo box; Initialize makes this view the control's DataContext and
 * subscribes to the model's events, and Shutdown removes those subscriptions again. Model property
 * changes are re-raised under the view's own names, and model requests for source paths, error
 * messages and dialog closing are answered with Windows Forms dialogs and the hosting window. The
 * model's Ready, Burning and CancellingBurn states decide which commands are enabled and whether
 * the hosting window may close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Braveren.LocalizationTools;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.PinnacleServices;
using System.Windows.Controls;
using Braveren.NGStudio.Api.Export;
using System.Windows.Forms;

namespace Braveren.NGStudio.EditorComponents.Export.BurnImage
{
    public class BurnImageView : Braveren.AppFramework.WPF.View
    {
        /// <summary>
        /// Returned by ViewName.
        /// </summary>
        public const string ViewId = "BurnImageView";
        
        /// <summary>
        /// Window hosting the control; its setter moves the Closing handler from the old window to
        /// the new one, so only the current window is guarded against closing mid-burn.
        /// </summary>
        private Window _modalWindowContainer;
        /// <summary>
        /// Created in the constructor rather than in Initialize, so the combo box can be filled
        /// before a model is attached; handed out through UIElement.
        /// </summary>
        private BurnImageControl _userControl;

        /// <summary>
        /// Constructor
        /// </summary>
        public BurnImageView()
        {
            _userControl = new BurnImageControl();
            // The can-execute predicates below all read BurnImageModel, so they need the model to
            // be attached by the time the UI first queries them.
            OpenSourceCommand = new ModelCommand(ExecuteOpenSourceCommand, null);
            StartBurningCommand = new ModelCommand(ExecuteStartBurningCommand, CanStartBurningCommand);
            RemoveSelectedCommand = new ModelCommand(ExecuteRemoveSelectedCommand, CanExecuteRemoveSelectedCommand);
            RemoveAllCommand = new ModelCommand(ExecuteRemoveAllCommand, CanExecuteRemoveAllCommand);
            // Adds one combo item per BurnImageType value: the content is the enum TypeConverter's
            // string, and the Tag holds the int value that SelectedExportType later compares with
            // the model's type.
            foreach (BurnImageType i in Enum.GetValues(typeof(BurnImageType)))
            {
                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = System.ComponentModel.TypeDescriptor.GetConverter(i).ConvertToString(i);
                comboBoxItem.Tag = (int)i;
                _userControl.ExportTypeComboBox.Items.Add(comboBoxItem);
            }
        }

        public IBurnImageModel BurnImageModel
        {
            // The as cast yields null when Model is not an IBurnImageModel, and every member below
            // dereferences the result without checking.
            get { return Model as IBurnImageModel; }
        }

        public override string ViewName
        {
            get { return ViewId; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        /// <summary>
        /// Indicate whether the disk name is editable. 
        /// </summary>
        public Boolean DiscNameEnabled
        {
            get 
            {
                // Editable only for non-ISO types while Ready; for example, Iso gives false in any
                // state, and DataDisk during Burning also gives false.
                // BurnImageModel_PropertyChanged re-raises this when BurnImageType or State
                // changes.
                return this.BurnImageModel.BurnImageType != BurnImageType.Iso &&
                    this.BurnImageModel.State == BurnImageState.Ready;
            }
        }

        /// <summary>
        /// Property to hold the source list property
        /// </summary>
        public System.Collections.Generic.IEnumerable<SourceItemView> ActiveSourceList
        {
            get
            {
                // The Select is deferred, so each enumeration wraps the model's current items in
                // fresh SourceItemView objects, and the command predicates always see the live
                // list.
                return this.BurnImageModel.ActiveSourceList.Select((ISourceItem si) => 
                    {
                        return new SourceItemView(si);
                    });
            }
        }

        public string[] ExportDeviceWriterList
        {
            get
            {
                // Names are kept in model order, so an array index lines up with
                // SelectedExportDeviceWriterIndex.
                return this.BurnImageModel.ExportDeviceWriterList.Select((IExportDeviceWriter edw) => edw.GetName()).ToArray();
            }
        }

        public int SelectedExportDeviceWriterIndex
        {
            get
            {
                return this.BurnImageModel.SelectedExportDeviceWriterIndex;
            }

            set
            {
                this.BurnImageModel.SelectedExportDeviceWriterIndex = value;
            }
        }

        /// <summary>
        /// Indicates which type of export are we working on.
        /// </summary>
        public ComboBoxItem SelectedExportType
        {
            get
            {
                // Linear search for the item whose Tag equals the model's current type; returns
                // null if no item matches.
                foreach (ComboBoxItem cbi in _userControl.ExportTypeComboBox.Items)
                {
                    if ((int)cbi.Tag == (int)this.BurnImageModel.BurnImageType)
                        return cbi;
                }
                return null;
            }
            set
            {
                // Expects a non-null item whose Tag was set by the constructor; the model is
                // written only on a real change, which avoids a redundant model notification.
                if (this.BurnImageModel.BurnImageType != (BurnImageType)value.Tag)
                {
                    this.BurnImageModel.BurnImageType = (BurnImageType)value.Tag;
                    OnPropertyChanged("IsDataDiskRadioButtonChecked");
                }
            }
        }

        public string BurntDiskName
        {
            get
            {
                return this.BurnImageModel.BurntDiskName;
            }

            set
            {
                this.BurnImageModel.BurntDiskName = value;
            }
        }

        public string DefaultDiskName
        {
            get
            {
                return this.BurnImageModel.DefaultDiskName;
            }
        }

        public Boolean ProgressBlinking
        {
            get
            {
                return this.BurnImageModel.ProgressBlinking;
            }
        }

        public string ProgressStatus
        {
            get
            {
                return this.BurnImageModel.ProgressStatus;
            }
        }

        public double ProgressBurningDisk
        {
            get
            {
                return this.BurnImageModel.ProgressBurningDisk;
            }
        }

        public Boolean IsReady
        {
            get
            {
                return this.BurnImageModel.State == BurnImageState.Ready;
            }
        }

        public Boolean IsDiskBurnInProgress
        {
            get
            {
                return this.BurnImageModel.State == BurnImageState.Burning;
            }
        }

        public Boolean IsCancellingBurn
        {
            get
            {
                return this.BurnImageModel.State == BurnImageState.CancellingBurn;
            }
        }

        public BurnImageState State
        {
            get
            {
                return this.BurnImageModel.State;
            }
        }

        /// <summary>
        /// Property to hold the total index size
        /// </summary>
        public string ActiveSourceListSize
        {
            get
            {
                // Scales by powers of 1024 and prints at most two decimals. For example, 1536
                // bytes takes the second branch and gives 1.5; 3,500,000 bytes takes the third
                // branch, 3500000 / 1048576 ≈ 3.338, shown as "3.34". Values under 1024 are shown
                // unscaled.
                double sizeInByte = this.BurnImageModel.ActiveSourceListSize;
                double size;
                string unitString;
                
                if (sizeInByte < 1024)
                {
                    unitString = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.SizeDescription/Byte");
                    size = sizeInByte;
                }
                else if (sizeInByte < 1024 * 1024)
                {
                    unitString = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.SizeDescription/KByte");
                    size = sizeInByte / 1024;
                }
                else if (sizeInByte < 1024 * 1024 * 1024)
                {
                    unitString = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.SizeDescription/MByte");
                    size = sizeInByte / (1024 * 1024);
                }
                else
                {
                    unitString = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.SizeDescription/GByte");
                    // The largest unit is GByte, so sizes beyond it are shown as large GByte
                    // numbers; 1024 * 1024 * 1024 still fits in an int.
                    size = sizeInByte / (1024 * 1024 * 1024);
                }
                return String.Format("{0:0.##} {1}", size, unitString);
            }
        }

        /// <summary>
        /// Indicates whether the disk should be ejected after burning. 
        /// </summary>
        public Boolean IsEjectAfterBurningRequired
        {

            get
            {
                return this.BurnImageModel.IsEjectAfterBurningRequired;
            }
            set
            {
                this.BurnImageModel.IsEjectAfterBurningRequired = value;
            }
        }


        /// <summary>
        /// Indicates whether the dialog will be closed when disk burning is completed
        /// </summary>
        public Boolean IsClosingDialogAfterBurningRequired
        {
            get
            {
                return this.BurnImageModel.IsClosingDialogAfterBurningRequired;
            }
            set
            {
                this.BurnImageModel.IsClosingDialogAfterBurningRequired = value;
            }
        }

        public Window ModalWindowContainer
        {
            get
            {
                return _modalWindowContainer;
            }

            set
            {
                // The equality check stops the same window from being subscribed twice, and
                // detaching from the old window first leaves no stale Closing handler behind.
                if (_modalWindowContainer != value)
                {
                    if (_modalWindowContainer != null)
                    {
                        _modalWindowContainer.Closing -= new System.ComponentModel.CancelEventHandler(ModalWindowContainer_Closing);
                    }

                    _modalWindowContainer = value;

                    if (_modalWindowContainer != null)
                    {
                        _modalWindowContainer.Closing += new System.ComponentModel.CancelEventHandler(ModalWindowContainer_Closing);
                    }
                }
            }
        }

        public override void Initialize(MVCInfo info)
        {
            // Binding paths in the control resolve against this view's properties and commands.
            _userControl.DataContext = this;
            _userControl.BurnDiscName.LostFocus += new RoutedEventHandler(OnBurnDiscNameLostFocus);
            // Each subscription made here is removed in Shutdown; keep the two lists in step when
            // adding events.
            this.BurnImageModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(BurnImageModel_PropertyChanged);
            this.BurnImageModel.PathRequest += new EventHandler<PathRequestEventArgs>(BurnImageModel_PathRequest);
            this.BurnImageModel.SelectionChanged += new EventHandler(BurnImageModel_SelectionChanged);
            this.BurnImageModel.CloseDialogRequest += new EventHandler(BurnImageModel_CloseDialogRequest);
            this.BurnImageModel.DisplayError += new EventHandler<Braveren.PinnacleServices.DisplayErrorEventArgs>(OnDisplayError);
            base.Initialize(info);
        }

        public override void Shutdown()
        {
            base.Shutdown();
            // Removal with a new delegate instance works because delegates compare equal when
            // their target and method match.
            this.BurnImageModel.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(BurnImageModel_PropertyChanged);
            this.BurnImageModel.PathRequest -= new EventHandler<PathRequestEventArgs>(BurnImageModel_PathRequest);
            this.BurnImageModel.SelectionChanged -= new EventHandler(BurnImageModel_SelectionChanged);
            this.BurnImageModel.CloseDialogRequest -= new EventHandler(BurnImageModel_CloseDialogRequest);
            this.BurnImageModel.DisplayError -= new EventHandler<Braveren.PinnacleServices.DisplayErrorEventArgs>(OnDisplayError);
            _userControl.BurnDiscName.LostFocus -= new RoutedEventHandler(OnBurnDiscNameLostFocus);
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }

        /// <summary>
        /// OpenSource command
        /// </summary>
        public ICommand OpenSourceCommand { get; private set; }

        private void ExecuteOpenSourceCommand(object parameter)
        {
            this.BurnImageModel.OpenSource();
        }

        public ModelCommand StartBurningCommand { get; private set; }

        /// <summary>
        /// One command doubles as start and cancel: Ready starts a burn, and any other state
        /// cancels. CancellingBurn never reaches here, because CanStartBurningCommand disables the
        /// command in that state.
        /// </summary>
        private void ExecuteStartBurningCommand(object parameter)
        {
            if (this.BurnImageModel.State == BurnImageState.Ready)
            {
                this.BurnImageModel.StartBurning();
            }
            else
            {
                this.BurnImageModel.CancelBurning();
            }
        }

        /// <summary>
        /// The enabled state is refreshed through OnCanExecuteChanged whenever the model reports a
        /// State change.
        /// </summary>
        private bool CanStartBurningCommand(object parameter)
        {
            return this.BurnImageModel.State != BurnImageState.CancellingBurn;
        }

        /// <summary>
        /// RemoveSelected command
        /// </summary>
        public ModelCommand RemoveSelectedCommand { get; private set; }

        private void ExecuteRemoveSelectedCommand(object parameter)
        {
            this.BurnImageModel.RemoveSelected();
        }

        public ModelCommand RemoveAllCommand { get; private set; }

        private void ExecuteRemoveAllCommand(object parameter)
        {
            this.BurnImageModel.RemoveAll();
        }

        private bool CanExecuteRemoveSelectedCommand(object parameter)
        {
            // Re-evaluated when the model raises SelectionChanged or reports an ActiveSourceList
            // change; an empty list gives false.
            return ActiveSourceList.Any((SourceItemView si) => { return si.IsSelected; });
        }

        private bool CanExecuteRemoveAllCommand(object parameter)
        {
            // Count() walks the whole deferred wrapper sequence; the result is true for any
            // non-empty list.
            return ActiveSourceList.Count() > 0;
        }

        /// <summary>
        /// Maps model property names to view property names. A State change also raises the derived
        /// flags and DiscNameEnabled and refreshes the start command, and an ActiveSourceList
        /// change refreshes both remove commands. Names passed through unchanged must match the
        /// view's property names; any other name is ignored.
        /// </summary>
        void BurnImageModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "BurnImageType":
                    OnPropertyChanged("DiscNameEnabled");
                    break;

                case "State":
                    OnPropertyChanged("IsDiskBurnInProgress");
                    OnPropertyChanged("IsReady");
                    OnPropertyChanged("IsCancellingBurn");
                    OnPropertyChanged("DiscNameEnabled");
                    StartBurningCommand.OnCanExecuteChanged();
                    OnPropertyChanged(e.PropertyName);
                    break;

                case "ActiveSourceList":
                    RemoveSelectedCommand.OnCanExecuteChanged();
                    RemoveAllCommand.OnCanExecuteChanged();
                    OnPropertyChanged(e.PropertyName);
                    break;

                case "ExportDeviceWriterList":
                case "SelectedExportDeviceWriterIndex":
                case "BurntDiskName":
                case "DefaultDiskName":
                case "ProgressBurningDisk":
                case "ProgressStatus":
                case "ProgressBlinking":
                case "ActiveSourceListSize":
                case "IsEjectAfterBurningRequired":
                case "IsClosingDialogAfterBurningRequired":
                    OnPropertyChanged(e.PropertyName);
                    break;

                default:
                    break;
            }
        }

        void BurnImageModel_PathRequest(object sender, PathRequestEventArgs e)
        {
            // Shows the picker that matches the requested type: several data files, one VIDEO_TS
            // folder, or one ISO file. PathsReturn is set only when the user confirms with OK, so
            // on cancel it keeps whatever value the model gave it; an unrecognized type sets it to
            // null.
            switch (e.BurnImageType)
            {
                case BurnImageType.DataDisk:
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Title = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.BurnImage.OpenDataFileDialog.Title");
                    ofd.Multiselect = true;
                    ofd.Filter = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.BurnImage.OpenDataFileDialog.Filter");
                    DialogResult dialogResult = ofd.ShowDialog();
                    if (dialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        e.PathsReturn = new List<String>(ofd.FileNames);
                    }
                    // The Windows Forms dialogs are disposed once their result has been copied
                    // out.
                    ofd.Dispose();
                    break;
                case BurnImageType.VideoTs:
                    FolderBrowserDialog fbd = new FolderBrowserDialog();
                    fbd.Description = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.BurnImage.VideoTSFolderBrowserDialog.Description");
                    dialogResult = fbd.ShowDialog();
                    if (dialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        e.PathsReturn = new List<String>() { fbd.SelectedPath };
                    }
                    fbd.Dispose();
                    break;
                case BurnImageType.Iso:
                    OpenFileDialog iso = new OpenFileDialog();
                    iso.Title = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.BurnImage.OpenIsoFileDialog.Title");
                    iso.Multiselect = false;
                    iso.Filter = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.BurnImage.OpenIsoFileDialog.Filter");
                    dialogResult = iso.ShowDialog();
                    if (dialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        e.PathsReturn = new List<String>() { iso.FileName };
                    }
                    iso.Dispose();
                    break;
                default:
                    e.PathsReturn = null;
                    break;
            }
        }

        void BurnImageModel_SelectionChanged(object sender, EventArgs e)
        {
            RemoveSelectedCommand.OnCanExecuteChanged();
        }

        void BurnImageModel_CloseDialogRequest(object sender, EventArgs e)
        {
            // Close raises Closing, so ModalWindowContainer_Closing still decides whether the
            // window really closes; with no container attached, the request does nothing.
            if (ModalWindowContainer != null)
                ModalWindowContainer.Close();
        }

        /// <summary>
        /// Ready lets the window close. Burning refuses the close and asks the model to cancel, and
        /// it sets IsClosingDialogAfterBurningRequired only when CancelBurning returns true, so the
        /// close is remembered. CancellingBurn refuses the close and sets the same flag. Any other
        /// state leaves e.Cancel unchanged.
        /// </summary>
        void ModalWindowContainer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.BurnImageModel.State == BurnImageState.Ready)
            {
                e.Cancel = false;
            }
            else if (this.BurnImageModel.State == BurnImageState.Burning)
            {
                e.Cancel = true;
                if (this.BurnImageModel.CancelBurning())
                {
                    this.IsClosingDialogAfterBurningRequired = true;
                }
            }
            else if (this.BurnImageModel.State == BurnImageState.CancellingBurn)
            {
                e.Cancel = true;
                this.IsClosingDialogAfterBurningRequired = true;
            }
        }

        void OnDisplayError(object sender, Braveren.PinnacleServices.DisplayErrorEventArgs e)
        {
            // Shows the model's message owned by the window that contains the control, and passes
            // the user's answer back to the model through MBReturn.
            e.MBReturn = ExportUtils.DisplayError(
                Window.GetWindow(_userControl),
                LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Warning"),
                e.Text,
                e.MBFlags);
        }

        private void OnBurnDiscNameLostFocus(object sender, RoutedEventArgs e)
        {
            // A name left empty reverts to the model's DefaultDiskName when the text box loses
            // focus, so the model never keeps an empty disc name from this field.
            if (String.IsNullOrEmpty(_userControl.BurnDiscName.Text))
            {
                this.BurntDiskName = this.BurnImageModel.DefaultDiskName;
            }
        }
    }
}
