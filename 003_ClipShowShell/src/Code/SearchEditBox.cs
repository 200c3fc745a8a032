using ClipShow2.MediaTypes;

namespace ClipShowShell.Code
{
    public enum ClipLengths
    {
        Short = 45,
        Medium = 90,
        Long = 120,
        /// <summary>
        /// All (0) and Cancel (-1) lie outside the positive values used by the length entries.
        /// </summary>
        All = 0,
        Cancel = -1
    }

    public enum EditTextTypeEnum { Search = 0, Playlist = 1 }
    public enum FilterTypeEnum { All = 0, Year, Month, Keyword, Similar, Navigation }
}
