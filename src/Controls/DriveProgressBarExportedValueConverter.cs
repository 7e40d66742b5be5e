using System;
using System.Windows;
using System.Windows.Data;

namespace Braveren.NGStudio.EditorComponents.Export.Controls
{
	/// <summary>
	/// A converter that change assigned control space volume value to actual exported volume value and used for drive progress bar exported control
	/// Assigned control space = free space + used size;
	/// Exported progress value = Assigned control space * percentage value
	/// </summary>
	public class DriveProgressBarExportedValueConverter : IMultiValueConverter
	{
		/// <summary>
		/// Convert function.
		/// </summary>
		/// <param name="values">Multiple value for conversion.</param>
		/// <param name="targetType">The type of the target property, as a type reference</param>
		/// <param name="parameter">Converter parameter</param>
		/// <param name="culture">The culture to use in the converter</param>
		/// <returns>Value after conversion</returns>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Any input still unset by its binding counts as zero, so the result stays 0 until the
			// bindings deliver values.
			double exportedValue = 0;
			long totalSize = 0;

			if (values[0] != DependencyProperty.UnsetValue)
			{
				// Unboxing needs a boxed long exactly; an int or double source value would throw
				// InvalidCastException here.
				totalSize = (long)values[0];
			}

			long freeSpace = 0;

			if (values[1] != DependencyProperty.UnsetValue)
			{
				freeSpace = (long)values[1];
			}

			long usedSize = 0;
			if (values[2] != DependencyProperty.UnsetValue)
			{
				usedSize = (long)values[2];
			}

			//Adjust used size approximatively due to other program or control panel's target drive(cordially not consider edit size)
			long orgUsedSize = totalSize - freeSpace;
			// Used size is capped at the space actually occupied on the drive, total minus free.
			// Example: total 100, free 40 and used 80 give a cap of 60.
			usedSize = usedSize >= orgUsedSize ? orgUsedSize : usedSize;

            // if assignedRatio is NaN, then exportedValue = 0
            double assignedRatio = 0D;
            if (values[3] != DependencyProperty.UnsetValue)
            {
                assignedRatio = (double)values[3];
            }

            // if the ratio is not NaN and there is used size
			if (!Double.IsNaN(assignedRatio) && usedSize != 0)
            {
                // assignedSize = freeSpace + usedSize
			    exportedValue = assignedRatio / (freeSpace + usedSize) * usedSize;
		    }

			// Example: ratio 1.0, free 40 and used 60 return 1.0 / 100 * 60 = 0.6. A NaN ratio or
			// a zero used size returns 0.
			return exportedValue;
		}

		/// <summary>
		/// Convert back function.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target</param>
		/// <param name="targetTypes"> The array of types to convert to. The array length indicates the number and 
		/// types of values that are suggested for the method to return.</param>
		/// <param name="parameter">The converter parameter</param>
		/// <param name="culture">The culture to use in the converter</param>
		/// <returns>Value before conversion</returns>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
