/*
 * Persists the chosen export type as a small XML document under the user's local application data.
 * The constructor reads the file through ReInitialize when it exists, Dispose writes GetMetadata
 * back, and one lock guards the single nullable value in between. Load and save failures are only
 * logged, so a missing or corrupt file leaves no type selected and a failed save drops the change.
 */
using System;
using System.IO;
using System.Xml;
using Braveren.NGStudio.EditorComponents.Export.Tools;

namespace Braveren.NGStudio.EditorComponents.Export.ExportSettingsStorage
{
    /// <summary>
    /// Keeps the export settings in an XML file of the user's local application data
    /// </summary>
    public class ExportSettingsManager : IExportSettingsManager, IDisposable
    {
        #region Private Members

        private const string RootElementName = "ExportSettings";
        private const string ExportTypeElementName = "ExportType";

        private readonly object _lock = new object();
        private readonly string _filePath;
        private Guid? _exportType;

        #endregion

        #region Constructor

        /// <summary>
        /// Loads the stored settings; a missing or unreadable file leaves the defaults
        /// </summary>
        public ExportSettingsManager()
        {
            // Builds a path like <LocalAppData>\Braveren\NGStudio\Export\ExportSettings.xml for
            // the current user.
            _filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                     "Braveren", "NGStudio", "Export", "ExportSettings.xml");
            try
            {
                if (File.Exists(_filePath))
                {
                    ReInitialize(File.ReadAllText(_filePath));
                }
            }
            catch (Exception ex)
            {
                ExportDebug.Write(ExportDebugUser.ExportSettingsManager, ExportDebugLevel.Warning, "Can not load export settings: " + ex.Message);
            }
        }

        #endregion

        #region IExportSettingsManager Members

        public Guid? GetExportType()
        {
            lock (_lock)
            {
                return _exportType;
            }
        }

        public void SelectExportType(Guid exportType)
        {
            lock (_lock)
            {
                _exportType = exportType;
            }
        }

        public string GetMetadata()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement(RootElementName);
            document.AppendChild(root);
            // The document is built outside the lock and only the read of _exportType is guarded,
            // keeping the critical section short.
            lock (_lock)
            {
                if (_exportType.HasValue)
                {
                    XmlElement exportType = document.CreateElement(ExportTypeElementName);
                    // Guid.ToString writes the default hyphenated form, which new Guid(string) in
                    // ReInitialize parses back.
                    exportType.InnerText = _exportType.Value.ToString();
                    root.AppendChild(exportType);
                }
            }
            // With a type set the result is
            // <ExportSettings><ExportType>…</ExportType></ExportSettings>; with none it is
            // <ExportSettings />.
            return document.OuterXml;
        }

        public void ReInitialize(string metadata)
        {
            XmlDocument document = new XmlDocument();
            // LoadXml throws on malformed text and new Guid throws on a malformed value, both
            // before the assignment, so a failed call leaves the current type unchanged; a
            // well-formed document without the element clears it.
            document.LoadXml(metadata);
            XmlNode exportType = document.SelectSingleNode(RootElementName + "/" + ExportTypeElementName);
            lock (_lock)
            {
                _exportType = exportType != null ? new Guid(exportType.InnerText) : (Guid?)null;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Stores the settings
        /// </summary>
        public void Dispose()
        {
            try
            {
                // CreateDirectory does nothing when the folder exists, so the first save creates
                // the path and later saves only overwrite the file.
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                File.WriteAllText(_filePath, GetMetadata());
            }
            catch (Exception ex)
            {
                ExportDebug.Write(ExportDebugUser.ExportSettingsManager, ExportDebugLevel.Error, "Can not store export settings: " + ex.Message);
            }
        }

        #endregion
    }
}
