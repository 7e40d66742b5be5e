/*
 * Holds one file or folder entry of an observable list: its path, a display name taken from the
 * last path segment, a selection flag and a size. Each setter raises PropertyChanged only when the
 * value really changes. The item keeps the collection that owns it so Remove can take itself out.
 * Equality and hashing both compare FullPath case-insensitively, so the collection treats
 * differently cased paths as the same item.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace Braveren.NGStudio.EditorComponents.Export.BurnImage
{
    /// <summary>
    /// File or folder in a source list of the burn dialog
    /// </summary>
    public class SourceItem : ISourceItem
    {
        #region Fields

        private readonly ObservableCollection<ISourceItem> _owner;
        private string _name;
        private string _fullPath;
        private bool _isSelected;
        private long _size;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fullPath">Path of the file or folder</param>
        /// <param name="owner">Source list holding the item</param>
        public SourceItem(string fullPath, ObservableCollection<ISourceItem> owner)
        {
            _owner = owner;
            _fullPath = fullPath;
            // Trimming trailing separators first makes a folder path such as C:\Data\Photos\ give
            // "Photos" rather than the empty string Path.GetFileName returns for a path ending in
            // a separator; a null or empty path gives an empty name.
            _name = String.IsNullOrEmpty(fullPath) ? String.Empty :
                Path.GetFileName(fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        }

        #region ISourceItem Members

        public string Name
        {
            get { return _name; }
            set
            {
                // The equality guard keeps bound views from getting change events for assignments
                // that leave the value as it was.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Setting FullPath later does not recompute Name; the name stays as the constructor
        /// derived it.
        /// </summary>
        public string FullPath
        {
            get { return _fullPath; }
            set
            {
                if (_fullPath != value)
                {
                    _fullPath = value;
                    OnPropertyChanged("FullPath");
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Size is only stored here; nothing in this class measures the file or folder.
        /// </summary>
        public long Size
        {
            get { return _size; }
            set
            {
                if (_size != value)
                {
                    _size = value;
                    OnPropertyChanged("Size");
                }
            }
        }

        /// <summary>
        /// Removes the item from its source list
        /// </summary>
        public void Remove()
        {
            // ObservableCollection.Remove compares with the overridden Equals, so it drops the
            // first entry whose path matches case-insensitively, which may be another instance
            // with the same path.
            _owner.Remove(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Items are equal when they have the same path
        /// </summary>
        public override bool Equals(object obj)
        {
            SourceItem item = obj as SourceItem;
            // Only another SourceItem can be equal; C:\A.txt and c:\a.TXT match, and two items
            // with null paths are equal.
            return item != null && String.Equals(item.FullPath, FullPath, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Uses the same case-insensitive comparer as Equals so equal items hash alike; a null
            // path hashes as the empty string because the comparer throws on null. Changing
            // FullPath changes the hash, so an item held in a hash-based set should not be
            // re-pathed.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(FullPath ?? String.Empty);
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps a handler removed on another thread between
            // the check and the call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
