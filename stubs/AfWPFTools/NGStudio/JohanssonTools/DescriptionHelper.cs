// Stand-in for the NGStudio host: size texts.
using System.Globalization;

namespace Braveren.NGStudio.JohanssonTools
{
	public static class DescriptionHelper
	{
		/// <summary>"512 B", "1.5 KB", "700 MB", "4.38 GB"; exact gives two decimals, otherwise one.</summary>
		public static string GetSizeDescription(ulong bytes, bool exact)
		{
			string[] units = { "B", "KB", "MB", "GB" };
			double size = bytes;
			int unit = 0;
			while (size >= 1024 && unit < units.Length - 1)
			{
				size /= 1024;
				unit++;
			}
			return (unit == 0 ? bytes.ToString(CultureInfo.CurrentCulture) : size.ToString(exact ? "0.00" : "0.#", CultureInfo.CurrentCulture)) + " " + units[unit];
		}
	}
}
