/*
 * Formats a drive-usage description for bindings: the same multi-binding values go through a
 * DriveProgressBarValueConverter to get a percentage, which is then inserted into a localized
 * format string.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Text;
using Braveren.LocalizationTools;
using System.Windows.Threading;

namespace Braveren.NGStudio.EditorComponents.Export.Controls
{
    public class DriveProgressBarDescriptionConverter : IMultiValueConverter
    {
        private DriveProgressBarValueConverter valueConverter = new DriveProgressBarValueConverter();
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The inner converter's result is unboxed as double, so it must return a boxed double
            // or this cast throws.
            double percent = (double)valueConverter.Convert(values,typeof(double), null, culture);

            string format = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Controls/UsedSpaceDescriptionFormat");

            return string.Format(format, percent);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way only.
            throw new NotSupportedException();
        }
    }
}
