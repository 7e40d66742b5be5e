/*
 * Sends export debug messages to ResDebug.wPrintf, putting a level marker before each one and a
 * newline after it. The overloads without a user log under the System user, and the three-argument
 * form also puts a source name before the message.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.EditorComponents.Export.ExportControlPanel;
using Braveren.NGStudio.EditorComponents.Export.ExportDVD;
using Braveren.NGStudio.EditorComponents.Export.Settings;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.PinnacleServices;
using System.Windows.Forms;


namespace Braveren.NGStudio.EditorComponents.Export.Tools
{
    public static class ExportDebug
    {
        /// <summary>
        /// Channel given to ResDebug by the overloads that take no user argument.
        /// </summary>
        private const uint USER_ID = (uint)ExportDebugUser.System;

        /// <summary>
        /// Write debug message
        /// </summary>
        /// <param name="user">user of export</param>
        /// <param name="level">level</param>
        /// <param name="message">message</param>
        public static void Write(ExportDebugUser user, ExportDebugLevel level, string message)
        {
            ResDebug.wPrintf((uint)user, (uint)level, GetPrefix(level) + message + "\n");
        }

        /// <summary>
        /// Write debug message
        /// </summary>
        /// <param name="level">level</param>
        /// <param name="message">message</param>
        public static void Write(ExportDebugLevel level, string message)
        {
            ResDebug.wPrintf(USER_ID, (uint)level, GetPrefix(level) + message + "\n");
        }
        public static void Write(ExportDebugLevel level, string source, string message)
        {
            // For example, Write(ExportDebugLevel.Error, "Burn", "failed") emits "[E] Burn:
            // failed" followed by a newline.
            ResDebug.wPrintf(USER_ID, (uint)level, GetPrefix(level) + source + ": " + message + "\n");
        }

        /// <summary>
        /// Fatal, Error and Warning get a bracketed letter and a space; any other level gets no
        /// prefix, so the message starts at its first character.
        /// </summary>
        private static string GetPrefix(ExportDebugLevel level)
        {
            switch( level )
            {
                case ExportDebugLevel.Fatal:
                    return "[F] ";
                case ExportDebugLevel.Error:
                    return "[E] ";
                case ExportDebugLevel.Warning:
                    return "[W] ";
                default:
                    return string.Empty;
            }
        }
    }
}
