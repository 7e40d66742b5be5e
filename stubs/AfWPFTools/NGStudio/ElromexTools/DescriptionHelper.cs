// Stand-in for the NGStudio host: size texts (same as JohanssonTools.DescriptionHelper).
namespace Braveren.NGStudio.ElromexTools
{
	public static class DescriptionHelper
	{
		public static string GetSizeDescription(ulong bytes, bool exact)
		{
			return JohanssonTools.DescriptionHelper.GetSizeDescription(bytes, exact);
		}
	}
}
