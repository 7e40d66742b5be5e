/*
 * Builds one "size = time" label for a multi-binding from five inputs: total size, total time, a
 * partial size, a partial time and a flag. When the flag is false, the partial figures are
 * subtracted from the totals before formatting. When it is true, the totals are shown unchanged.
 * Fewer than five inputs, or inputs of the wrong types, yield null instead of a label.
 */
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.NGStudio.ElromexTools;
using System;
using System.Windows;
using System.Windows.Data;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// Formats the used disc size and running time.
    /// </summary>
    public class UsedDriveInfoConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string description = string.Empty;
            string timeDescription = string.Empty;
            ulong totalSize;
            uint totalTime;
            ulong designMenuPartialSize;
            uint designMenuPartialTime;
            bool isPartialDesignMenu;
            try
            {
                // Unboxing needs the exact boxed types (ulong, uint, uint, bool); an int, a null
                // or an unset binding value throws, and the catch turns that into a null result.
                totalSize = (ulong)values[0];
                totalTime = (uint)values[1];
                designMenuPartialSize = (ulong)values[2];
                designMenuPartialTime = (uint)values[3];
                isPartialDesignMenu = (bool)values[4];
            }
            catch
            {
                return null;
            }

            if (isPartialDesignMenu)
            {
                description = DescriptionHelper.GetSizeDescription(totalSize, false);
                timeDescription = ExportUtils.GetTimeDescription(totalTime);
            }
            else
            {
                // Example: a total of 900 and 60 with partial values of 100 and 10 formats a size
                // of 800 and a time of 50.
                description = DescriptionHelper.GetSizeDescription(totalSize - designMenuPartialSize, false);
                timeDescription = ExportUtils.GetTimeDescription(totalTime - designMenuPartialTime);
            }

            // The result reads "<size text> = <time text>", with the wording of each half decided
            // by the two helpers.
            return string.Format("{0} = {1}", description, timeDescription);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: the five inputs cannot be rebuilt from the label.
            throw new NotSupportedException();
        }
    }
}
