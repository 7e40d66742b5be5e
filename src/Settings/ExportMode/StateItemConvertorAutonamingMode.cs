using System;
using System.Globalization;
using System.Windows.Data;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportMode
{
    /// <summary>
    /// Converts the autonaming flag to the state of a state button (1 on, 0 off) and back
    /// </summary>
    public class StateItemConvertorAutonamingMode : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is bool && (bool)value) ? 1 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int && (int)value != 0;
        }
    }
}
