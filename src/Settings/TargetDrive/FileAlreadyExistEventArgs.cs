/*
 * Event data carrying a file name and a writable Overwrite flag, so handlers can change Overwrite
 * and the raiser can read it back after the event; Overwrite starts true.
 */
using System;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive
{
    public class FileAlreadyExistEventArgs : System.EventArgs
    {
        public FileAlreadyExistEventArgs(string fileName)
        {
            _fileName = fileName;
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public bool Overwrite
        {
            get { return _overwrite; }
            set
            {
                if (_overwrite != value)
                {
                    _overwrite = value;
                }
            }
        }

        private string _fileName;
        private bool _overwrite = true;
    }
}
