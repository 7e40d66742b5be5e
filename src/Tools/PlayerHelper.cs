using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Braveren.NGStudio.EditorComponents.Export.Tools
{
    /// <summary>
    /// This class contains functions for launching of QuickTime or
    /// Windows Media Player  plaer with specified temporary file.
    /// </summary>
    public class PlayerHelper
    {
        private const string WMP_FILE_NAME = "wmplayer.exe";
        private const string WMP_TYPES_KEY = @"Applications\wmplayer.exe\SupportedTypes";
        private const string WMP_COMMAND_KEY = @"Applications\wmplayer.exe\shell\play\command";
        private const string QT_COMMAND_KEY = @"QuickTime{0}\shell\open\command";

        /// <summary>
        /// Starts WMP with specified file path.
        /// </summary>
        public static void OpenWMP(string filePath)
        {
            // Get WMP player app path
            RegistryKey rkWmpCommand = Registry.ClassesRoot.OpenSubKey(WMP_COMMAND_KEY);
            if (rkWmpCommand == null)
                return; // WMP player isn't installed

            // The default value of the command key holds the full play command line, including
            // arguments.
            string wmpAppPath = rkWmpCommand.GetValue(string.Empty, String.Empty).ToString();
            rkWmpCommand.Close();
            // Open WMP player
            if (!String.IsNullOrEmpty(wmpAppPath) && CanWMPPlaying(filePath))
            {
                // Cuts the command just after the executable name and drops the leading quote. For
                // example, "C:\Apps\wmplayer.exe" /x "%L" becomes C:\Apps\wmplayer.exe.
                wmpAppPath = wmpAppPath.Substring(
                    0, wmpAppPath.LastIndexOf(WMP_FILE_NAME, StringComparison.OrdinalIgnoreCase) + WMP_FILE_NAME.Length).TrimStart('"');
                // With UseShellExecute off the path is started directly as an executable. The file
                // path is quoted so spaces survive.
                var startInfo = new ProcessStartInfo(wmpAppPath, String.Format("\"{0}\"", filePath))
                {
                    UseShellExecute = false
                };
                Process.Start(startInfo);
            }
        }

        /// <summary>
        /// Starts QuickTime player with specified file path.
        /// </summary>
        public static void OpenQuickTimePlayer(string filePath)
        {
            // The key name includes the file extension with its dot, for example ".mov" gives
            // QuickTime.mov\shell\open\command.
            RegistryKey rkQuickTime =
                Registry.ClassesRoot.OpenSubKey(String.Format(QT_COMMAND_KEY,
                                                            Path.GetExtension(filePath)));
            if (rkQuickTime == null || !CanQuickTimePlaying(filePath))
            {
                return; // QuickTime player isn't installed
            }
            string runCommand = rkQuickTime.GetValue(string.Empty,
                String.Empty).ToString();
            rkQuickTime.Close();

            // Remove first parameter
            runCommand =
                runCommand.Remove(
                    runCommand.IndexOf("\"%1"));

            var startInfo = new ProcessStartInfo(runCommand,
                String.Format("\"{0}\"", filePath))
            {
                UseShellExecute = false
            };
            
            Process.Start(startInfo);
        }

        /// <summary>
        /// Checks: is QuickTime installed and can play specified file.
        /// </summary>
        public static bool CanQuickTimePlaying(string filePath)
        {
            using (RegistryKey rkQuickTime = Registry.ClassesRoot.OpenSubKey(
                String.Format(QT_COMMAND_KEY, Path.GetExtension(filePath))))
                return rkQuickTime != null;
        }

        /// <summary>
        /// Checks: is WMP installed and can play specified file.
        /// </summary>
        public static bool CanWMPPlaying(string filePath)
        {
            using (RegistryKey rkWmpTypes = Registry.ClassesRoot.OpenSubKey(WMP_TYPES_KEY))
            {
                if (rkWmpTypes == null)
                    return false;

                // 3GP files are always refused for WMP, whatever SupportedTypes lists.
                if (filePath.ToLower().EndsWith(".3gp"))
                {
                    return false;
                }

                // SupportedTypes holds one value per extension, looked up with the leading dot.
                return rkWmpTypes.GetValue(Path.GetExtension(filePath)) != null;
            }
        }

        /// <summary>
        /// Only the presence of the QuickTime.mpg class key is checked, not any specific file type.
        /// </summary>
        public static bool CheckQuickTimePlayer()
        {
            using (RegistryKey rkQuickTime = Registry.ClassesRoot.OpenSubKey("QuickTime.mpg"))
                return rkQuickTime != null;
        }
    }
}
