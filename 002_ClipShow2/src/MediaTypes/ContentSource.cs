/*
 * Identifies a library's source; its name also names the saved library file.
 */
namespace ClipShow2.MediaTypes
{
	public enum ContentSource
	{
		Local = 0,
		WindowsHomeServer = 1,
		Homegroup = 2,
		SearchResults = 3
	}
}
