/*
 * Code-behind for an export settings panel that fills its combo boxes with localized choices and
 * adapts them to the chosen upload service. The constructor sets a static loading flag, links
 * itself to showLoading and fills the format and 3D lists. bindExportInfoList is then called for
 * each service to fill the privacy list or, for Box, to show a destination folder row instead. The
 * folder button runs a Box picker: it logs in against the main window, shows a save dialog, then
 * passes the picked folder id to the ExportView held in DataContext. Mouse events on the top grid
 * go to the hosting CustomWindowBase header handlers, and the IPickerCallback members give fixed
 * answers.
 */
using Braveren.AppFramework;
using Braveren.NGStudio.EditorComponents.Export.Controls;
using Braveren.NGStudio.EditorComponents.Export.ExportDVD;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.NGStudio.EditorComponents.Util;
using CloudStoragePicker;
using CloudStorageService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Braveren.NGStudio.EditorComponents.Export
{
    /// <summary>
    /// Interaction logic for ExportControl.xaml
    /// </summary>
    public partial class ExportControl : UserControl, CloudStoragePicker.IPickerCallback
    {
        /// <summary>
        /// Static, so it is shared by every instance; the constructor sets it to true and nothing
        /// in this class sets it back.
        /// </summary>
        public static bool isExportLoading = false;

        public ExportControl()
        {
            // InitializeComponent has to run first so that the named combo boxes exist before the
            // lists below are assigned to them.
            this.InitializeComponent();
            ExportControl.isExportLoading = true;
            // Gives showLoading a reference back to this control.
            showLoading.exportControl = this;
            bindFormatLists();
        }

        /// <summary>
        /// Fills the format and 3D format lists, and sets the privacy box's value and display paths
        /// ahead of time; bindExportInfoList supplies the privacy items later. The format Ids skip
        /// 2, so SelectedValue is 0, 1, 3 or 4 and not the same as SelectedIndex for the last two
        /// entries.
        /// </summary>
        void bindFormatLists()
        {
            comboBoxPrivacy.SelectedValuePath = "Id";
            comboBoxPrivacy.DisplayMemberPath = "Name";
            IList<ExportInfo> formatList = new List<ExportInfo>
            {
                new ExportInfo(){ Id=0,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.Fastest360p")},
                new ExportInfo(){ Id=1,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.Standard480p")},
                new ExportInfo(){ Id=3,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.HD720p")},
                new ExportInfo(){ Id=4,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.HD1080p")}
            };
            comboBoxFormat.ItemsSource = formatList;
            comboBoxFormat.SelectedValuePath = "Id";
            comboBoxFormat.DisplayMemberPath = "Name";
            // Index 0 selects the first entry, so SelectedValue starts as Id 0, the 360p choice.
            comboBoxFormat.SelectedIndex = 0;

            IList<ExportInfo> format3DList = new List<ExportInfo>
            {
                new ExportInfo(){ Id=0,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.Format3DStereoScopic")},
                new ExportInfo(){ Id=1,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.Format3DStereo3D")}
            };
            comboBox3DFormat.ItemsSource = format3DList;
            comboBox3DFormat.SelectedValuePath = "Id";
            comboBox3DFormat.DisplayMemberPath = "Name";
            comboBox3DFormat.SelectedIndex = 0;
        }

        /// <summary>
        /// Call this after construction each time the target service changes. It first resets to
        /// the default layout: privacy shown, destination hidden, 3D row per the flag. It then
        /// adjusts for the name. Names are compared exactly and case-sensitively. Any other name,
        /// including null, keeps the defaults and leaves the privacy items from the previous call
        /// in place.
        /// </summary>
        public void bindExportInfoList(string SelectedTransformerName, bool is3DFormat)
        {
            // Hidden keeps the row's layout space reserved, unlike Collapsed, so the panel does
            // not reflow between services.
            comboBox3DFormat.Visibility = is3DFormat ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            textBlock3DFormat.Visibility = is3DFormat ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            textBlockPrivacy.Visibility = System.Windows.Visibility.Visible;
            comboBoxPrivacy.Visibility = System.Windows.Visibility.Visible;
            textBlockDestination.Visibility = System.Windows.Visibility.Hidden;
            textBoxDestination.Visibility = System.Windows.Visibility.Hidden;
            this.FileDialogSelectButton.Visibility = System.Windows.Visibility.Hidden;
            // Each service gets its own list, and Ids restart at 0 in each one. The same
            // SelectedValue therefore means different settings per service: Id 2 is
            // FriendsOfFriends here, but Personal for YouTube and MyContacts for Vimeo.
            if (SelectedTransformerName == "Facebook")
            {
                IList<ExportInfo> privacyList = new List<ExportInfo>
                {
                    new ExportInfo(){ Id=0,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.EveryOne")},
                    new ExportInfo(){ Id=1,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.AllFriends")},
                    new ExportInfo(){ Id=2,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.FriendsOfFriends")},
                    new ExportInfo(){ Id=3,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.Personal")}
                };
                comboBoxPrivacy.ItemsSource = privacyList;
                comboBoxPrivacy.SelectedIndex = 0;
            }
            else if (SelectedTransformerName == "YouTube")
            {
                IList<ExportInfo> privacyList = new List<ExportInfo>
                {
                    new ExportInfo(){ Id=0,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.Public")},
                    new ExportInfo(){ Id=1,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.Unlisted")},
                    new ExportInfo(){ Id=2,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.Personal")}
                };
                comboBoxPrivacy.ItemsSource = privacyList;
                comboBoxPrivacy.SelectedIndex = 0;
            }
            else if (SelectedTransformerName == "Vimeo")
            {
                IList<ExportInfo> privacyList = new List<ExportInfo>
                {
                    new ExportInfo(){ Id=0,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.Anyone")},
                    new ExportInfo(){ Id=1,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.Nobody")},
                    new ExportInfo(){ Id=2,Name=Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportControl.MyContacts")}
                };
                comboBoxPrivacy.ItemsSource = privacyList;
                comboBoxPrivacy.SelectedIndex = 0;
            }
            else if (SelectedTransformerName == "Box")
            {
                // Box has no privacy choice; the privacy row is swapped for a destination text box
                // that the folder picker button fills.
                textBlockPrivacy.Visibility = System.Windows.Visibility.Hidden;
                comboBoxPrivacy.Visibility = System.Windows.Visibility.Hidden;
                textBlockDestination.Visibility = System.Windows.Visibility.Visible;
                textBoxDestination.Visibility = System.Windows.Visibility.Visible;
                this.FileDialogSelectButton.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Calls F1 help.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            // Show own help dialog if visible.
            if (Braveren.AppFramework.WPF.Help.HelpWindowVisible)
            {
                Braveren.AppFramework.WPF.Help.ShowF1Help(this);
            }
        }

        /// <summary>
        /// Handles the Mouse event for the top grid.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnTopGridMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Window contains Header_MouseLeftButtonDown...
            CustomWindowBase customWindowBase = System.Windows.Window.GetWindow(this) as CustomWindowBase;
            // GetWindow returns null when the control is not hosted, and the as cast yields null
            // for any other window type; in both cases the event is ignored.
            if (customWindowBase != null)
            {
                customWindowBase.Header_MouseLeftButtonDown(sender, e);
            }

        }

        /// <summary>
        /// Handles the Mouse event for the top grid.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnTopGridMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Window contains Header_MouseLeftButtonUp...
            CustomWindowBase customWindowBase = System.Windows.Window.GetWindow(this) as CustomWindowBase;
            // Same lookup and null check as the button-down handler, forwarding the release.
            if (customWindowBase != null)
            {
                customWindowBase.Header_MouseLeftButtonUp(sender, e);
            }
        }

        /// <summary>
        /// Handles the Mouse event for the top grid.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnTopGridMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Window contains Header_MouseMove...
            CustomWindowBase customWindowBase = System.Windows.Window.GetWindow(this) as CustomWindowBase;
            // Same forwarding for movement, so the header handlers receive the full down, move and
            // up sequence from this grid.
            if (customWindowBase != null)
            {
                customWindowBase.Header_MouseMove(sender, e);
            }
        }

        void logout_click(object sender, RoutedEventArgs e)
        {
            // Relies on DataContext being an ExportView; with any other or no context, exportview
            // is null and the next call throws a NullReferenceException.
            ExportView exportview = this.DataContext as ExportView;
            exportview.Logout();
        }

        void FolderPicker(object sender, RoutedEventArgs e)
        {
            // Builds a Box picker whose settings are kept under a Box subkey of the per-user
            // application data registry key, with this control as its callback; the remaining
            // numeric and flag arguments are passed through as they stand.
            Picker picker = CloudStoragePicker.Box.PickerFactory.Create(System.Windows.Forms.Application.UserAppDataRegistry.CreateSubKey("Box"), System.Windows.Forms.Application.UserAppDataRegistry, this,
                7, "BOX", Int32.MaxValue, true, 0);
            ShowForm(picker, "Box");
        }

        void ShowForm(Picker picker, string pickername)
        {
            // The main application window's handle serves as owner for both the login and the save
            // dialog.
            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow);
            // When Login returns false, nothing further happens and the destination stays as it
            // was.
            if (!picker.Login(helper.Handle))
            {
                return;
            }
            UploadPicker(picker, pickername, helper.Handle);
        }

        /// <summary>
        /// Shows the picker's save dialog. On a selection, it records a folder id on the ExportView
        /// and shows a name in the destination box.
        /// </summary>
        void UploadPicker(Picker picker, string pickername, IntPtr Handle)
        {
            int filterindex = 2;
            IPickerEntry selEntry = null;
            try
            {
                string provider = null;
                string fileDescription = "";
                selEntry = picker.Save(Handle, pickername, "Upload", true,
                        "defaultFileName", fileDescription, "Text files (*.txt;*.log)|*.txt;*.log|Image Files(*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF|All files (*.*)|*.*",
                        out filterindex, 0, null, out provider, "RootFormUpload", PickerDisplayLocations.Desktop |
                        PickerDisplayLocations.FromBrowser |
                        PickerDisplayLocations.DirectUpload, 0);
            }
            catch (Exception e)
            {
                if (e is UnauthorizedAccessException)
                {
                    Exception inner = e.InnerException;
                }
                // Any failure is shown in an error dialog; selEntry then stays null, so the null
                // check below ends the method.
                ExportUtils.DisplayError(Window.GetWindow(this), "Export", e.Message, ErrorHandlerConstants.MB_ICONERROR);
            }
            if (selEntry == null)
            {
                return;
            }
            // A picked folder supplies its own id, while a picked file supplies the id of its
            // parent entry; this id is what the ExportView stores as the upload target.
            string folderId = (selEntry is IPickerFolder) ? selEntry.Entry.Id : (selEntry.Entry.Parent as ICloudEntry).Id;
            (this.DataContext as ExportView).saveParentID(folderId);
            // The displayed text is the ParseName of the selection's Parent, taken separately from
            // the id stored above.
            this.textBoxDestination.Text = selEntry.Parent.ParseName;
        }

        #region IPickerCallback Members

        /// <summary>
        /// The callback answers are fixed: OnHelp returns true, the user is never reported as
        /// aborting, and no provider is restricted. Progress, log text and the clear and restore
        /// notifications are ignored.
        /// </summary>
        public bool OnHelp()
        {
            return true;
        }

        public bool IsAbortByUser()
        {
            return false;
        }

        public void OnProgressValue(int value)
        {
        }

        public void OnProgressText(string text)
        {
        }

        public bool IsRestrictedProvider(int provider_id)
        {
            return false;
        }

        public void RunLogText(int opcode, int error, string name)
        {
        }
        public void ClearCallback()
        {
          
        }
        public void RestoreCallback()
        {
        }
        #endregion

        /// <summary>
        /// Id/Name pair used through SelectedValuePath and DisplayMemberPath: Name is the text
        /// shown in a combo box, and Id is what it reports as SelectedValue.
        /// </summary>
        public class ExportInfo
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

    }
}
