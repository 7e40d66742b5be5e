// Stand-in for the NGStudio host: a cloud storage entry.
namespace CloudStorageService
{
	public interface ICloudEntry
	{
		string Id { get; }

		object Parent { get; }
	}
}
