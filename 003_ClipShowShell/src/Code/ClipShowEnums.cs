/*
 * Declares three enumerations: edit text kinds, filter kinds, and clip lengths with explicit
 * integer values.
 */
namespace ClipShowShell.Code
{
    #region Enums

    public enum EditTextTypeEnum
    {
        Search,
        Playlist
    }

    public enum FilterTypeEnum
    {
        All,
        Year,
        Month,
        Keyword,
        Similar,
        Navigation
    }

    /// <summary>
    /// Casting to int gives the assigned numbers, not declaration order, so Short is 45 and Cancel
    /// is -1.
    /// </summary>
    public enum ClipLengths
    {
        Short = 45,
        Medium = 90,
        Long = 120,
        All = 0,
        Cancel = -1
    }

    #endregion //Enums
}
