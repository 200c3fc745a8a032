/*
 * Orders ClipShowMetadata items by Title ascending, for use with non-generic IComparer sorts.
 */
using System;
using System.Collections;
using ClipShow2.MediaTypes;

namespace ClipShowShell.Code
{
    /// <summary>
    /// Comparer for sorting show by title ascending
    /// </summary>
    internal sealed class MediaByNameComparer : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            ClipShowMetadata shw1 = x as ClipShowMetadata;
            ClipShowMetadata shw2 = y as ClipShowMetadata;

            // String.CompareTo compares with the current culture, so the order follows culture
            // rules rather than ordinal code points.
            return shw1.Title.CompareTo(shw2.Title);
        }

        #endregion
    }
}
