/*
 * Turns two or three long bindings into a progress-bar percentage: the second value, plus the
 * third when three are given, as a share of the first. Unset bindings count as zero, and
 * ConvertBack is not supported, so the binding works one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Braveren.NGStudio.EditorComponents.Export.Controls
{
    public class DriveProgressBarValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double res = 0;

            if (values != null && values.Length > 0)
            {
                long capacity = 0;
                if (values[0] != DependencyProperty.UnsetValue)
                {
                    capacity = (long)values[0];
                }

                long freespacebefore = 0;
                if (values[1] != DependencyProperty.UnsetValue)
                {
                    freespacebefore = (long)values[1];
                }

                long recfreespace = 0;
                // With three values the third is capped at the first minus the second, so the sum
                // never passes the first; e.g. 100, 40, 80 gives available 60, cap 60, result 100.
                if (values.Length == 3)
                {
                    //the amount of available free space
                    long availablefreespace = (capacity - freespacebefore);

                    if (values[2] != DependencyProperty.UnsetValue)
                    {
                        recfreespace = (long)values[2];
                    }

                    recfreespace = (recfreespace >= availablefreespace) ? availablefreespace : recfreespace;
                }

                // With two values this is just the second over the first, e.g. 40 of 100 gives 40.
                res = (System.Convert.ToDouble(freespacebefore) + System.Convert.ToDouble(recfreespace)) / System.Convert.ToDouble(capacity) * 100;
            }
            // A capacity of zero with nothing added divides 0 by 0, and that NaN is shown as 0.
            return Double.IsNaN(res) ? 0 : res;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
