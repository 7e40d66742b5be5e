// Stand-in for the NGStudio host: what a disc burn writes.
namespace Braveren.NGStudio.Api.Export
{
	public enum BurnImageType
	{
		DataDisk,
		VideoTs,
		Iso
	}
}
