/*
 * Stateless helpers shared by the export components. They find the edited source in a document,
 * read and build operator parameter values, and check disc folder layouts and file locks. They
 * also show modal errors through the registered error handler, format durations, route target
 * folders by stream type, encrypt strings for the current Windows user and reveal files in
 * Explorer. Apart from the recursive control search, no method calls another, so each can be used
 * on its own. The parameter reader and the interpolation action builder both use MTime.Zero as the
 * time of a value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;

using Braveren.AppFramework;
using Braveren.LocalizationTools;
using Braveren.NGStudio.EditorComponents.Export.ExportControlPanel;
using Braveren.NGStudio.EditorComponents.Export.Settings;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.Tools
{
    using MessageBox = System.Windows.MessageBox;

    /// <summary>
    /// Collection of export utilities
    /// </summary>
    public class ExportUtils
    {
        /// <summary>
        /// Returns the sequence of the first bucket when the root object is a DVD project, and the
        /// root itself when it is a source. It returns null when the root is missing, is neither
        /// type, or is a project with no buckets.
        /// </summary>
        public static ISource GetSource(IDocument document)
        {
            ISource source = null;
            var snapshot = document.GetObject(document.RootObjectId);
            if( snapshot != null )
            {
                if( snapshot.Is<IDVDProject>() )
                {
                    var dvdProject = snapshot.As<IDVDProject>();
                    var count = dvdProject.BucketCount;
                    // GetBucket(0) is reached only when at least one bucket exists; any later
                    // buckets are ignored.
                    if( count > 0 )
                    {
                        var dvdBucket = dvdProject.GetBucket(0);
                        source = dvdBucket.GetSequence().As<ISource>();
                    }
                }
                else if( snapshot.Is<ISource>() )
                {
                    source = snapshot.As<ISource>();
                }
            }
            return source;
        }

        /// <summary>
        /// Reports whether the file can't be opened exclusively for reading and writing. A file
        /// that doesn't exist counts as not locked.
        /// </summary>
        public static bool IsFileLocked(string file)
        {
            if( File.Exists(file) )
            {
                FileStream stream = null;
                try
                {
                    // FileShare.None makes the open fail while any other handle to the file is
                    // open, and that failure is how a lock is detected; a denied access is treated
                    // the same way.
                    stream = File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                }
                catch( IOException )
                {
                    return true;
                }
                catch( UnauthorizedAccessException )
                {
                    return true;
                }
                finally
                {
                    // Closes the probe stream so the check doesn't leave the file locked.
                    if( stream != null )
                        stream.Close();
                }
            }

            return false;
        }

        public static bool IsParameterExist(IOperatorProperty operatorProperty,
            int parameterId)
        {
            var parameter = operatorProperty.GetParameter(parameterId);
            return (parameter != null);
        }

        /// <summary>
        /// Reads the parameter's value at time zero. It returns default(T), for example 0 for int,
        /// when the operator, the parameter or the interpolated value is null.
        /// </summary>
        public static T GetParameterValue<T>(IOperatorProperty operatorProperty,
            int parameterId)
        {
            T value = default(T);
            if( null != operatorProperty )
            {
                var parameter = operatorProperty.GetParameter(parameterId);
                if( null != parameter )
                {
                    // The cast expects the stored value to be a TypedParameterValue of the same T,
                    // so an integer parameter must be read with T = int.
                    var typedValue = (TypedParameterValue<T>)parameter.InterpolatedValue(MTime.Zero);
                    if( null != typedValue )
                        value = typedValue.Value;
                }
            }
            return value;
        }

        /// <summary>
        /// Validate if folder is VIDEO_TS
        /// </summary>
        /// <param name="folderPath">folder path</param>
        /// <returns>true if folder contain DVD files false otherwise</returns>
        public static bool IsVideoTSFolder(string folderPath)
        {
            // True only when the folder's own name is VIDEO_TS, in any case, and it holds at least
            // one .vob, one .ifo and one .bup file.
            if( Directory.Exists(folderPath) )
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                if( String.Equals(directoryInfo.Name, "VIDEO_TS", StringComparison.OrdinalIgnoreCase) &&
                    Directory.GetFiles(folderPath, "*.vob").Length > 0 &&
                    Directory.GetFiles(folderPath, "*.ifo").Length > 0 &&
                    Directory.GetFiles(folderPath, "*.bup").Length > 0 )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Validate if folder is BDMV
        /// </summary>
        /// <param name="folderPath">folder path</param>
        /// <returns>true if folder contain be files false otherwise</returns>
        public static bool IsBDMVFolder(string folderPath)
        {
            if( Directory.Exists(folderPath) )
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                // The name must be BDMV, in any case. The Directory.Exists checks come before the
                // GetFiles calls on the subfolders, and && stops at the first false, so a missing
                // subfolder gives false rather than an exception. Each subfolder must also hold at
                // least one file of its type.
                if( String.Equals(directoryInfo.Name, "BDMV", StringComparison.OrdinalIgnoreCase) &&
                    Directory.Exists(folderPath + @"\PLAYLIST") &&
                    Directory.Exists(folderPath + @"\CLIPINF") &&
                    Directory.Exists(folderPath + @"\STREAM") &&
                    Directory.GetFiles(folderPath, "index.bdmv").Length > 0 &&
                    Directory.GetFiles(folderPath, "MovieObject.bdmv").Length > 0 &&
                    Directory.GetFiles(folderPath + @"\PLAYLIST", "*.mpls").Length > 0 &&
                    Directory.GetFiles(folderPath + @"\CLIPINF", "*.clpi").Length > 0 &&
                    Directory.GetFiles(folderPath + @"\STREAM", "*.m2ts").Length > 0 )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Find control description for specified element
        /// </summary>
        /// <param name="elements">control elements</param>
        /// <param name="id">identifier</param>
        /// <returns>found control description</returns>
        public static IOperatorEditorControlDescription FindControlDescription(
            IList<IOperatorEditorElement> elements,
            int id)
        {
            // Depth-first search that returns the first control, in list order, whose ParameterIDs
            // contain the id. A group is searched where it appears, so a match inside an earlier
            // group wins over a later direct control. A null list gives null.
            IOperatorEditorControlDescription controlDescription = null;
            if( elements != null )
            {
                foreach( var element in elements )
                {
                    if( element is IOperatorEditorGroupDescription )
                    {
                        var groupDescription = (IOperatorEditorGroupDescription)element;
                        // The loop stops only when the nested search found a match; otherwise it
                        // moves on to the next element.
                        controlDescription = FindControlDescription(groupDescription.Elements, id);
                        if( controlDescription != null )
                            break;
                    }
                    else if( element is IOperatorEditorControlDescription )
                    {
                        var description = (IOperatorEditorControlDescription)element;
                        if( description.ParameterIDs.Contains(id) )
                        {
                            controlDescription = description;
                            break;
                        }
                    }
                }
            }
            return controlDescription;
        }

        /// <summary>
        /// Shows a modal error through the registered IErrorHandler and translates the answer into
        /// the ErrorHandlerConstants ID values. It throws InvalidOperationException when no handler
        /// is registered.
        /// </summary>
        public static uint DisplayError(System.Windows.Window owner, string caption, string text, uint mbFlags)
        {
            var errorHandler = PublicInterface.Get<IErrorHandler>();
            if( errorHandler == null )
                throw new InvalidOperationException("Error handler");

            // The first matching icon flag, tested as warning, then error, then information,
            // replaces the caption with a localized title. The caller's caption is used only when
            // none of these flags is set.
            if( (mbFlags & ErrorHandlerConstants.MB_ICONWARNING) == ErrorHandlerConstants.MB_ICONWARNING )
                caption = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Warning");
            else if( (mbFlags & ErrorHandlerConstants.MB_ICONERROR) == ErrorHandlerConstants.MB_ICONERROR )
                caption = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Error");
            else if( (mbFlags & ErrorHandlerConstants.MB_ICONINFORMATION) == ErrorHandlerConstants.MB_ICONINFORMATION )
                caption = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Information");

            ErrorModalOptions buttons = ErrorModalOptions.OK;
            // The button flags are tested in this order and the first full match wins; with no
            // match the dialog shows only OK.
            if( (mbFlags & ErrorHandlerConstants.MB_YESNO) == ErrorHandlerConstants.MB_YESNO )
                buttons = ErrorModalOptions.YesNo;
            else if( (mbFlags & ErrorHandlerConstants.MB_YESNOCANCEL) == ErrorHandlerConstants.MB_YESNOCANCEL )
                buttons = ErrorModalOptions.YesNoCancel;
            else if( (mbFlags & ErrorHandlerConstants.MB_OKCANCEL) == ErrorHandlerConstants.MB_OKCANCEL )
                buttons = ErrorModalOptions.OKCancel;
            else
                buttons = ErrorModalOptions.OK;

            // Blocks until the user answers the dialog.
            ErrorModalResponse res = errorHandler.ReportModalError(owner, "Export", text, caption, buttons);

            //ConvertResult
            uint returnValue = 0;
            // Any response other than OK, Cancel, No or Yes is returned as 0.
            switch( res )
            {
                case ErrorModalResponse.OK:
                    returnValue = ErrorHandlerConstants.IDOK;
                    break;

                case ErrorModalResponse.Cancel:
                    returnValue = ErrorHandlerConstants.IDCANCEL;
                    break;

                case ErrorModalResponse.No:
                    returnValue = ErrorHandlerConstants.IDNO;
                    break;

                case ErrorModalResponse.Yes:
                    returnValue = ErrorHandlerConstants.IDYES;
                    break;

                default:
                    returnValue = 0;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Get parameter interpolation action.
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="parameterId">Parameter's id</param>
        /// <param name="newValue">New value of parameter</param>
        /// <returns>Parameter interpolation action</returns>
        public static OperatorInterpolationAction GetInterpolationAction<T>(int parameterId, T newValue)
        {
            // Builds a SetValue action whose single keyframe puts newValue at time zero with
            // linear interpolation.
            OperatorInterpolationAction interpolationAction = new OperatorInterpolationAction();
            interpolationAction.type = OperatorInterpolationActionType.SetValue;
            interpolationAction.ParameterID = parameterId;
            var parameterType = ParameterType.Integer;
            // The parameter type comes from the runtime type of newValue, so newValue must not be
            // null. A double maps to Double, a string to String, and any other type, such as int
            // or bool, to Integer.
            Type valueType = newValue.GetType();
            if( valueType == typeof(double) )
            {
                parameterType = ParameterType.Double;
            }
            else if( valueType == typeof(string) )
            {
                parameterType = ParameterType.String;
            }
            var newParamValue = new TypedParameterValue<T>(parameterType, newValue);
            Keyframe key =
                    new Keyframe(
                        new ParameterPoint(
                            newParamValue,
                            MTime.Zero),
                        null,
                        InterpolationTypes.Linear,
                        TimeInterpolation.During);
            interpolationAction.key = key;
            return interpolationAction;
        }

        /// <summary>
        /// Return time description
        /// </summary>
        /// <param name="seconds">seconds</param>
        /// <returns>time description</returns>
        public static string GetTimeDescription(uint seconds)
        {
            // Picks the largest unit that keeps the number at 1 or more. For example, 45 gives 45
            // seconds, 90 gives 1.5 minutes and 5000 gives 1.39 hours.
            string unitString;
            double time = (double)seconds;

            // At the boundaries, 59 stays in seconds, 60 becomes 1 minute and 3600 becomes 1 hour.
            if( seconds < 60 )
            {
                unitString = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.TimeDescription/Second");
            }
            else if( seconds < 60 * 60 )
            {
                unitString = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.TimeDescription/Minute");
                time = time / 60;
            }
            else
            {
                unitString = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.TimeDescription/Hour");
                time = time / (60 * 60);
            }

            // "0.##" keeps at most two decimals and drops trailing zeros, so 3599 seconds shows as
            // 59.98 and 120 seconds as 2.
            return String.Format("{0:0.##} {1}", time, unitString);
        }

        /// <summary>
        /// Get target directory for export stream
        /// </summary>
        /// <param name="exportStream">export stream</param>
        /// <param name="controlPanel">export control panel</param>
        /// <returns>target directory</returns>
        static public string GetTargetDirectory(ExportFileStreams exportStream, IExportControlPanelModel controlPanel)
        {
            // The default label shares the video case, so any stream value not listed here uses
            // the video folder.
            string targetDirectory = string.Empty;
            switch( exportStream )
            {
                case ExportFileStreams.VideoAndAudio:
                case ExportFileStreams.VideoOnly:
                default:
                    targetDirectory = controlPanel.TargetVideoFolderPath;
                    break;
                case ExportFileStreams.AudioOnly:
                    targetDirectory = controlPanel.TargetAudioFolderPath;
                    break;
                case ExportFileStreams.MyDVD:
                    targetDirectory = controlPanel.TargetMyDVDFolderPath;
                    break;
            }
            return targetDirectory;
        }

        /// <summary>
        /// Set target directory for export stream
        /// </summary>
        /// <param name="exportStream">export stream</param>
        /// <param name="controlPanel">export control panel</param>
        /// <param name="value">target directory</param>
        static public void SetTargetDirectory(ExportFileStreams exportStream, IExportControlPanelModel controlPanel, string value)
        {
            // Uses the same mapping as GetTargetDirectory, so a folder set here for a stream is
            // the one read back there.
            switch( exportStream )
            {
                case ExportFileStreams.VideoAndAudio:
                case ExportFileStreams.VideoOnly:
                default:
                    controlPanel.TargetVideoFolderPath = value;
                    break;
                case ExportFileStreams.AudioOnly:
                    controlPanel.TargetAudioFolderPath = value;
                    break;
                case ExportFileStreams.MyDVD:
                    controlPanel.TargetMyDVDFolderPath = value;
                    break;
            }
        }

        /// <summary>
        /// Protect data
        /// </summary>
        /// <param name="data">source data</param>
        /// <returns>protected data</returns>
        static public string ProtectData(string data)
        {
            // Null or empty input returns an empty string without encryption, and UnprotectData
            // returns empty for empty, so an empty setting round-trips.
            if( string.IsNullOrEmpty(data) )
            {
                return string.Empty;
            }

            // The string is encoded as UTF-16 bytes and encrypted with DPAPI under the CurrentUser
            // scope, so only the same Windows user account can decrypt it. The Base64 step makes
            // the result storable as text.
            byte[] stream = Encoding.Unicode.GetBytes(data);
            byte[] encodedStream = ProtectedData.Protect(stream, null, DataProtectionScope.CurrentUser);

            return Convert.ToBase64String(encodedStream);
        }

        /// <summary>
        /// Unprotect data
        /// </summary>
        /// <param name="protectedData">protected data</param>
        /// <returns>unprotected (clear) data</returns>
        static public string UnprotectData(string protectedData)
        {
            if( string.IsNullOrEmpty(protectedData) )
            {
                return string.Empty;
            }

            // Reverses ProtectData step by step. Input that isn't Base64 throws FormatException,
            // and data protected by another user or machine throws CryptographicException.
            byte[] encodedStream = Convert.FromBase64String(protectedData);
            byte[] stream = ProtectedData.Unprotect(encodedStream, null, DataProtectionScope.CurrentUser);

            return Encoding.Unicode.GetString(stream);
        }

        /// <summary>
        /// Show file in exporer
        /// </summary>
        /// <param name="filePath">file path</param>
        public static void ShowInExplorer(string filePath)
        {
            // Does nothing when the file doesn't exist.
            if( File.Exists(filePath) )
            {
                // The /select switch opens the containing folder with the file highlighted. The
                // quotes keep a path with spaces together as one argument.
                Process.Start("explorer", "/select,\"" + filePath + "\"");
            }
        }
    }
}
