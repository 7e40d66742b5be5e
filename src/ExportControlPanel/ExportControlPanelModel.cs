/*
 * Builds the export panel's settings and exposes them as typed properties over one property bag
 * named ExportSettings. The constructor first works out fallback folders for video, audio and a
 * subfolder under Videos. When a folder is not a valid drive path, it falls back to the root of
 * the system folder's drive. It then fills the bag with those defaults, boolean trigger flags and
 * a list of export result names. Each bag-backed property looks up its entry by a string id,
 * writes only when the value differs and raises a change notification when it does. On shutdown,
 * pending changes are applied before the base shutdown runs.
 */
using System;
using System.ComponentModel;
using System.IO;
using Braveren.AppFramework;
using Braveren.NGStudio.EditorComponents.ControlPanelComponents;
using System.Runtime.InteropServices;
using System.Text;
using System.Security;
using System.Security.Permissions;

namespace Braveren.NGStudio.EditorComponents.Export.ExportControlPanel
{
    public class ExportControlPanelModel : InspectorControlPanelModel, IExportControlPanelModel
    {
        /// <summary>
        /// Shell folder id passed to SHGetFolderPath in the constructor to look up the per-user
        /// video folder.
        /// </summary>
        private const int CSIDL_MYVIDEO = 0x000e;

        /// <summary>
        /// String ids that key the bag entries: the constructor registers each entry under one of
        /// these ids and each accessor looks it up by the same id, so both sides must use the same
        /// field.
        /// </summary>
        private readonly string _lastExportResultId = "last_export_result";
        private readonly string _targetFilePathId = "target_file_path";
        private readonly string _targetVideoFolderPathId = "target_video_folder_path";
        private readonly string _targetAudioFolderPathId = "target_audio_folder_path";
        private readonly string _enableAutonamingId = "enable_autonaming_id";
        private readonly string _triggerAcousticNotificationId = "trigger_acoustic_notification";
        private readonly string _triggerPCShutdownId = "trigger_pc_shutdown";
        private readonly string _triggerOpenResultFolderId = "trigger_open_result_folder";
        private readonly string _triggerAddToDatabaseId = "trigger_add_to_database";
        private readonly string _targetMyDVDFolderPathId = "target_mydvd_folder_path";

        /// <summary>
        /// Fixed identifier returned by Id, so every instance of this model reports the same id.
        /// </summary>
        private readonly Guid _guid = new Guid("{C169F325-6368-4B56-8A5A-D83F22D1CDC1}");
        /// <summary>
        /// Backing field for TempFilePath; unlike the other settings it is held here, outside the
        /// property bag.
        /// </summary>
        private string _tempFilePath;

        /// <summary>
        /// Win32 shell call that writes a folder's path into the supplied buffer and returns 0 on
        /// success.
        /// </summary>
        [DllImport("shfolder.dll", CharSet = CharSet.Unicode)]
        public static extern int SHGetFolderPath(IntPtr owner, int folder, IntPtr token, int flags, StringBuilder path);

        public ExportControlPanelModel()  : base()
        {
           
            // The system folder's drive root is the shared fallback: for a system folder such as
            // C:\Windows\system32, Path.GetPathRoot gives C:\, which replaces any user folder that
            // fails the drive path check.
            string windowsRoot = Environment.GetFolderPath(Environment.SpecialFolder.System);

            // 600-character buffer for SHGetFolderPath; the video path stays empty unless the call
            // returns 0, and an empty path then fails the validity check and falls back to the
            // drive root.
            StringBuilder path = new StringBuilder(600);
            string myVideoOnMyComputer = string.Empty;
            if (SHGetFolderPath(IntPtr.Zero, CSIDL_MYVIDEO, IntPtr.Zero, 0, path) == 0)
            {
                myVideoOnMyComputer = path.ToString();
            }
            if (!FileUtil.IsDrivePathValid(myVideoOnMyComputer))
            {
                myVideoOnMyComputer = Path.GetPathRoot(windowsRoot);
            }

            string musicOnMyComputer = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            if (!FileUtil.IsDrivePathValid(musicOnMyComputer))
            {
                musicOnMyComputer = Path.GetPathRoot(windowsRoot);
            }

            // The Videos folder also seeds the third default: when it is valid, a fixed subfolder
            // is appended and created if missing, and only a subfolder that exists or was just
            // created replaces the plain Videos path.
            string videosOnMyComputer = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            if (!FileUtil.IsDrivePathValid(videosOnMyComputer))
            {
                videosOnMyComputer = Path.GetPathRoot(windowsRoot);
            }
            else 
            {
                string mydvdOnMyComputer = videosOnMyComputer + "\\Pinnacle MyDVD";
                if (!Directory.Exists(mydvdOnMyComputer))
                {
                    // For Videos at D:\Media\Videos, the subfolder path is D:\Media\Videos plus a
                    // backslash and the fixed name; if creating it throws, the exception is
                    // swallowed and D:\Media\Videos stays the default.
                    try
                    {
                        Directory.CreateDirectory(mydvdOnMyComputer);
                        videosOnMyComputer = mydvdOnMyComputer;
                    }
                    catch (Exception)
                    {
                    }
                }
                else 
                {
                    videosOnMyComputer = mydvdOnMyComputer;
                }
            }

            // All defaults go into a new bag that is assigned to PropertyBag in one step at the
            // end; the typed properties read from PropertyBag, so they see these entries only
            // after that assignment.
            ValuePropertyBag prop = new ValuePropertyBag();
            prop.Name = "ExportSettings";
            // The file name entry starts as Default.dat, while the three folder entries below
            // start with the fallback folders computed above.
            prop.AddProperty(new ValuePropertyString(_targetFilePathId, "Traget File Name", "Hint", "Default.dat", true, true, false, false, "defaultfolderpath", null));
            prop.AddProperty(new ValuePropertyBool(_enableAutonamingId, "Autonaming Id", "Hint", false, true, true, false, null, null));
            prop.AddProperty(new ValuePropertyBool(_triggerAcousticNotificationId, "Trigger acoustic notification", "Hint", false, true, true, false, null, null));
            prop.AddProperty(new ValuePropertyBool(_triggerAddToDatabaseId, "Trigger add to database", "Hint", false, true, true, false, null, null));
            prop.AddProperty(new ValuePropertyBool(_triggerOpenResultFolderId, "Trigger aopen result folder", false, true, true, false, null, null));
            prop.AddProperty(new ValuePropertyBool(_triggerPCShutdownId, "Trigger PC shutdown", "Hint", false, true, true, false, null, null));
            prop.AddProperty(new ValuePropertyString(_targetVideoFolderPathId, "Traget Video Folder Directory", "Hint", myVideoOnMyComputer, true, true, false, false, "defaultfolderpath", null));
            prop.AddProperty(new ValuePropertyString(_targetAudioFolderPathId, "Traget Audio Folder Directory", "Hint", musicOnMyComputer, true, true, false, false, "defaultfolderpath", null));
            prop.AddProperty(new ValuePropertyString(_targetMyDVDFolderPathId, "Traget MyDVD Folder Directory", "Hint", videosOnMyComputer, true, true, false, false, "defaultfolderpath", null));

            // One display string per ExportResult value, added in the order Enum.GetValues returns
            // them (ascending numeric value); the first item starts selected.
            ValuePropertyItemList lastExportResult = new ValuePropertyItemList(_lastExportResultId, "Export Result", "Hint", true, true, false, null, null);
            foreach (ExportResult t in Enum.GetValues(typeof(ExportResult)))
            {
                lastExportResult.AddItem(TypeDescriptor.GetConverter(t).ConvertToString(t));
            }
            lastExportResult.SelectedItem = 0;
            prop.AddProperty(lastExportResult);

            PropertyBag = prop;

            // With the bag in place, each folder path is read back through its property and reset
            // to its fallback when it is empty, not rooted, or names a missing directory; an
            // IOException silently ends the remaining checks.
            try
            {
                if (string.IsNullOrEmpty(this.TargetVideoFolderPath) || !Path.IsPathRooted(this.TargetVideoFolderPath) || !Directory.Exists(this.TargetVideoFolderPath))
                {
                    this.TargetVideoFolderPath = myVideoOnMyComputer;
                }
                if (string.IsNullOrEmpty(this.TargetAudioFolderPath) || !Path.IsPathRooted(this.TargetAudioFolderPath) || !Directory.Exists(this.TargetAudioFolderPath))
                {
                    this.TargetAudioFolderPath = musicOnMyComputer;
                }
                if (string.IsNullOrEmpty(this.TargetMyDVDFolderPath) || !Path.IsPathRooted(this.TargetMyDVDFolderPath) || !Directory.Exists(this.TargetMyDVDFolderPath))
                {
                    this.TargetMyDVDFolderPath = videosOnMyComputer;
                }
            }
            catch (IOException)
            {
            }
        }

        public override Guid Id
        {
            get { return _guid; }
        }

        public string Description
        {
            get { return "Export control panel"; }
        }

        /// <summary>
        /// The getter returns false when the bag has no entry under this id; the setter writes and
        /// raises OnPropertyChanged only when the value differs, so assigning the current value
        /// sends no notification.
        /// </summary>
        public bool EnableAutonaming
        {
            get
            {
                ValuePropertyBool prop = GetBagProperty<ValuePropertyBool>(_enableAutonamingId);
                return prop != null && prop.Value;
            }
            set
            {
                ValuePropertyBool prop = GetBagProperty<ValuePropertyBool>(_enableAutonamingId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("EnableAutonaming");
                }
            }
        }

        /// <summary>
        /// Backed by the entry under _triggerAddToDatabaseId, with the same read and change-only
        /// write rule as EnableAutonaming.
        /// </summary>
        public bool TriggerAddToDatabase
        {
            get
            {
                ValuePropertyBool prop = GetBagProperty<ValuePropertyBool>(_triggerAddToDatabaseId);
                return prop != null && prop.Value;
            }
            set
            {
                ValuePropertyBool prop = GetBagProperty<ValuePropertyBool>(_triggerAddToDatabaseId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TriggerAddToDatabase");
                }
            }
        }

        /// <summary>
        /// Backed by the entry under _triggerOpenResultFolderId, with the same read and write rule
        /// as the other flags.
        /// </summary>
        public bool TriggerOpenResultFolder
        {
            get
            {
                ValuePropertyBool prop = GetBagProperty<ValuePropertyBool>(_triggerOpenResultFolderId);
                return prop != null && prop.Value;
            }
            set
            {
                ValuePropertyBool prop = GetBagProperty<ValuePropertyBool>(_triggerOpenResultFolderId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TriggerOpenResultFolder");
                }
            }
        }
        
        /// <summary>
        /// Backed by the entry under _triggerPCShutdownId, with the same read and write rule as the
        /// other flags.
        /// </summary>
        public bool TriggerPCShutdown
        {
            get
            {
                ValuePropertyBool prop = GetBagProperty<ValuePropertyBool>(_triggerPCShutdownId);
                return prop != null && prop.Value;
            }
            set 
            {
                ValuePropertyBool prop = GetBagProperty<ValuePropertyBool>(_triggerPCShutdownId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TriggerPCShutdown");
                }
            }
        }

        /// <summary>
        /// Backed by the entry under _triggerAcousticNotificationId, with the same read and write
        /// rule as the other flags.
        /// </summary>
        public bool TriggerAcousticNotification
        {
            get
            {
                ValuePropertyBool prop = GetBagProperty<ValuePropertyBool>(_triggerAcousticNotificationId);
                return prop != null && prop.Value;
            }
            set
            {
                ValuePropertyBool prop = GetBagProperty<ValuePropertyBool>(_triggerAcousticNotificationId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TriggerAcousticNotification");
                }
            }
        }

        /// <summary>
        /// String settings return string.Empty rather than null when the entry is missing; string
        /// != compares text, so only a real change of text raises a notification.
        /// </summary>
        public string TargetFilePath
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetFilePathId);
                return prop == null ? string.Empty : prop.Value;
            }
            set 
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetFilePathId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TargetFilePath");
                }
            }
        }

        /// <summary>
        /// Kept in _tempFilePath rather than the bag, so it is not one of the ExportSettings
        /// entries; it starts as null and notifies only on change.
        /// </summary>
        public string TempFilePath
        {
            get
            {
                return _tempFilePath;
            }
            set
            {
                if (_tempFilePath != value)
                {
                    _tempFilePath = value;
                    OnPropertyChanged("TempFilePath");
                }
            }
        }

        /// <summary>
        /// Reads and writes the video folder entry, the one the constructor resets to the shell
        /// video folder or the drive root.
        /// </summary>
        public string TargetVideoFolderPath
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetVideoFolderPathId);
                return prop == null ? string.Empty : prop.Value;
            }
            set
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetVideoFolderPathId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TargetVideoFolderPath");
                }
            }
        }

        /// <summary>
        /// Reads and writes the third folder entry, the one the constructor resets to the Videos
        /// subfolder, Videos itself or the drive root.
        /// </summary>
        public string TargetMyDVDFolderPath
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetMyDVDFolderPathId);
                return prop == null ? string.Empty : prop.Value;
            }
            set
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetMyDVDFolderPathId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TargetMyDVDFolderPath");
                }
            }
        }

        /// <summary>
        /// Reads and writes the audio folder entry, the one the constructor resets to the Music
        /// folder or the drive root.
        /// </summary>
        public string TargetAudioFolderPath
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetAudioFolderPathId);
                return prop == null ? string.Empty : prop.Value;
            }
            set
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetAudioFolderPathId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TargetAudioFolderPath");
                }
            }
        }

        /// <summary>
        /// The selected list index is cast straight to ExportResult, so index and enum value match
        /// only while the enum's values run 0, 1, 2 and so on; the setter stores the numeric value
        /// as the index, so value 2 selects the third string, and with no entry the getter returns
        /// ExportResult.File.
        /// </summary>
        public ExportResult LastExportResult
        {
            get
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_lastExportResultId);
                if (prop != null)
                {
                    return (ExportResult)prop.SelectedItem;
                }

                return ExportResult.File;
            }
            set 
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_lastExportResultId);
                if (prop.SelectedItem != (int)value)
                {
                    prop.SelectedItem = (int)value;
                    OnPropertyChanged("LastExportResult");
                }
            }
        }

        /// <summary>
        /// ApplyChanges runs first so pending changes are applied before the base class shuts down;
        /// the result is whatever the base shutdown returns.
        /// </summary>
        public override bool Shutdown()
        {
            
           ApplyChanges();
           return base.Shutdown();
        }
    }
}
