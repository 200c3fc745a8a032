/*
 * Declares enumerations for UI focus areas, item metadata fields and tile view kinds; none assigns
 * explicit values, so each member's number is its declaration position.
 */
namespace ClipShow
{
    /// <summary>
    /// Inserting or reordering members shifts the numeric value of every later member.
    /// </summary>
    public enum FocusAreas
    {
        PreviewTiles,
        ToplineSelection,
        MenuBar,
        SelectionTiles,
        TagTiles,
        TimelineTiles,
        SnagTiles,
        Debug,
        PlaylistSelectionTiles,
        MediaPlayTiles,
        LinkedTiles,
        VideoTile,
        ButtonBar
    }

    internal enum MetadataDescriptor
    {
        ItemTitle,
        ItemDescription
    }

    public enum TileViewType
    {
        MediaItems,
        Topics,
        Timeline,
        PlayLists,
        Snags,
        SingleMediaItem
    }
}
