using System;
using System.Collections;
using ClipShow2.MediaTypes;

namespace ClipShowShell.Code
{
    /// <summary>
    /// DateComparer for sorting show by creation date descending
    /// </summary>

    internal sealed class MediaByDateReverseComparer : IComparer
    {
        #region IComparer Members

        //reverses the values
        public int Compare(object x, object y)
        {
            ClipShowMetadata shw1 = x as ClipShowMetadata;
            ClipShowMetadata shw2 = y as ClipShowMetadata;

            // Arguments are swapped to give newest first; a null or non-ClipShowMetadata argument
            // throws NullReferenceException.
            return shw2.CreationDateTime.CompareTo(shw1.CreationDateTime);
        }

        #endregion
    }
    #region MediaByDateComparer

    /// <summary>
    /// DateComparer for sorting show by creation date ascending
    /// </summary>
    internal sealed class MediaByDateComparer : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            ClipShowMetadata shw1 = x as ClipShowMetadata;
            ClipShowMetadata shw2 = y as ClipShowMetadata;

            // Oldest first; both arguments must be ClipShowMetadata, or the "as" cast gives null
            // and this throws.
            return shw1.CreationDateTime.CompareTo(shw2.CreationDateTime);
        }

        #endregion
    }
    #endregion
}
