/*
 * Serves a WPF user control as its data context and passes the target drive model's values and
 * change notifications through under the same property names. Initialize connects the model's
 * three request events to real dialogs: a Windows Forms folder browser, a save-file dialog, and a
 * Yes/No overwrite question through the error handler. Each dialog writes its answer into the
 * event args that the model reads afterwards. Shutdown detaches exactly those handlers. Every
 * property goes through the Model cast, so none may be read before a target drive model is
 * attached.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive
{
    /// <summary>
    /// Target folder and drive space view; its control moves between the export dialog
    /// and the disc export view
    /// </summary>
    public class TargetDriveView : View, IViewEnableState
    {
        #region Constants

        /// <summary>
        /// Returned as ViewName.
        /// </summary>
        public const string ViewId = "TargetDriveView";

        #endregion

        #region Private Members

        /// <summary>
        /// Created once in the constructor and returned as UIElement for the view's whole lifetime.
        /// </summary>
        private TargetDriveControl _userControl;
        private IErrorHandler _errorHandler;
        private ICommand _browseCommand;
        private bool _isViewEnabled = true;

        #endregion

        #region Constructor

        public TargetDriveView()
        {
            _userControl = new TargetDriveControl();
            // The command runs ExecuteBrowseCommand, which calls the model's BrowseFolder.
            _browseCommand = new ModelCommand(ExecuteBrowseCommand, null);
        }

        #endregion

        #region Properties

        public ITargetDriveModel TargetDriveModel
        {
            get { return Model as ITargetDriveModel; }
        }

        public ICommand BrowseCommand
        {
            get { return _browseCommand; }
        }

        public bool LowDiscSpace
        {
            get { return TargetDriveModel.LowDiscSpace; }
        }

        public bool AllowAutonaming
        {
            get { return TargetDriveModel.AllowAutonaming; }
        }

        public bool EnableAutonaming
        {
            get { return TargetDriveModel.EnableAutonaming; }
            set { TargetDriveModel.EnableAutonaming = value; }
        }

        public bool ShowEstimatedSize
        {
            get { return TargetDriveModel.ShowEstimatedSize; }
        }

        public string CurrentDirectory
        {
            get { return TargetDriveModel.CurrentDirectory; }
        }

        public long UsedSize
        {
            get { return TargetDriveModel.UsedSize; }
        }

        public long ExportedSize
        {
            // Reports 0 while the estimate is hidden, which is why a ShowEstimatedSize change also
            // re-raises ExportedSize.
            get { return TargetDriveModel.ShowEstimatedSize ? TargetDriveModel.ExportedSize : 0; }
        }

        public long TotalSize
        {
            get { return TargetDriveModel.TotalSize; }
        }

        public string DestinationCaption
        {
            get { return TargetDriveModel.DestinationCaption; }
        }

        public bool IsCloudExport
        {
            get { return TargetDriveModel.IsCloudExport; }
        }

        #endregion

        #region View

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
            _errorHandler = PublicInterface.Get<IErrorHandler>();
            if (_errorHandler == null)
            {
                throw new InvalidOperationException("IErrorHandler implementation is not found");
            }

            // The control binds to this view rather than to the model, so the rules in these
            // getters apply to what is displayed.
            _userControl.DataContext = this;

            TargetDriveModel.PropertyChanged += OnTargetDriveModelPropertyChanged;
            TargetDriveModel.QueryFolder += OnQueryFolder;
            TargetDriveModel.QuerySaveDialog += OnQuerySaveDialog;
            TargetDriveModel.FileAlreadyExist += OnFileAlreadyExist;

            base.Initialize(info);
        }

        public override void Shutdown()
        {
            TargetDriveModel.PropertyChanged -= OnTargetDriveModelPropertyChanged;
            TargetDriveModel.QueryFolder -= OnQueryFolder;
            TargetDriveModel.QuerySaveDialog -= OnQuerySaveDialog;
            TargetDriveModel.FileAlreadyExist -= OnFileAlreadyExist;

            base.Shutdown();
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }

        #endregion

        #region Event Handlers

        private void ExecuteBrowseCommand(object parameter)
        {
            ((TargetDriveModel)TargetDriveModel).BrowseFolder();
        }

        private void OnTargetDriveModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every model change is re-raised under its own name, so the binding names depend on
            // this view offering properties with matching names.
            OnPropertyChanged(e.PropertyName);
            if (e.PropertyName == "ShowEstimatedSize")
            {
                OnPropertyChanged("ExportedSize");
            }
        }

        private void OnQueryFolder(object sender, FolderRequestEventArgs e)
        {
            // On cancel, e is left untouched, so Success keeps the value the model created it with
            // and the folder stays as it is.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive.FolderBrowserDialog.Description");
            dialog.SelectedPath = e.DefaultFolder;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                e.SelectedFolder = dialog.SelectedPath;
                e.Success = true;
            }
            dialog.Dispose();
        }

        private void OnQuerySaveDialog(object sender, SaveDialogEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Title = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive.SaveFileDialog.Title");
            dialog.InitialDirectory = e.DefaultFolder;
            dialog.Filter = e.Filter;
            dialog.FileName = e.FileName;

            // Uses the window that holds the control as the owner when there is one; otherwise the
            // dialog is shown without an explicit owner.
            Window owner = Window.GetWindow(_userControl);
            bool? result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            if (result == true)
            {
                e.FileName = dialog.FileName;
                e.Success = true;
            }
        }

        private void OnFileAlreadyExist(object sender, FileAlreadyExistEventArgs e)
        {
            string message = string.Format(LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive.FileAlreadyExist"), e.FileName);
            // No is the default response; Overwrite becomes true only on an explicit Yes.
            ErrorModalResponse response = _errorHandler.ReportModalError(Window.GetWindow(_userControl), "Export", message,
                LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Warning"), ErrorModalOptions.YesNo, ErrorModalResponse.No);
            e.Overwrite = response == ErrorModalResponse.Yes;
        }

        #endregion

        #region IViewEnableState Members

        public bool IsViewEnabled
        {
            get { return _isViewEnabled; }
            set
            {
                // Raises IsViewEnabled only when the value actually changes.
                if (value != _isViewEnabled)
                {
                    _isViewEnabled = value;
                    OnPropertyChanged("IsViewEnabled");
                }
            }
        }

        #endregion
    }
}
