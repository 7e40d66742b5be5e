using System.ComponentModel;

namespace Braveren.NGStudio.EditorComponents.Export.BurnImage
{
    /// <summary>
    /// Row of the burn dialog's source list; writes through to its source item
    /// </summary>
    public class SourceItemView : INotifyPropertyChanged
    {
        private readonly ISourceItem _sourceItem;
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourceItem">Source item shown by the row</param>
        public SourceItemView(ISourceItem sourceItem)
        {
            _sourceItem = sourceItem;
        }

        public string Name
        {
            get { return _sourceItem.Name; }
        }

        public string FullPath
        {
            get { return _sourceItem.FullPath; }
        }

        public bool IsSelected
        {
            get { return _sourceItem.IsSelected; }
            set { _sourceItem.IsSelected = value; }
        }

        /// <summary>
        /// Forwards the changes of the source item while somebody listens
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                if (_propertyChanged == null)
                {
                    _sourceItem.PropertyChanged += OnSourceItemPropertyChanged;
                }
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
                if (_propertyChanged == null)
                {
                    _sourceItem.PropertyChanged -= OnSourceItemPropertyChanged;
                }
            }
        }

        private void OnSourceItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
