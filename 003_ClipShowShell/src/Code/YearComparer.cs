/*
 * Sorts MediaFilter objects by the number in their Value, so a year of 900 comes before 1980,
 * where a string sort would put it after. The two comparers differ only in operand order.
 */
using System;
using System.Collections;
using ClipShow2.MediaTypes;

namespace ClipShowShell.Code
{

    #region YearComparer

    /// <summary>
    /// Comparer for sorting filters by year ascending
    /// </summary>
    internal sealed class YearComparer : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            MediaFilter mftX = x as MediaFilter;
            MediaFilter mftY = y as MediaFilter;

            // Convert.ToInt32 turns a null Value into 0 and throws FormatException for non-numeric
            // text.
            int iX = Convert.ToInt32(mftX.Value);
            int iY = Convert.ToInt32(mftY.Value);

            return iX.CompareTo(iY);
        }

        #endregion
    }
    /// <summary>
    /// Comparer for sorting filters by year descending
    /// </summary>

    internal sealed class YearReverseComparer : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            MediaFilter mftX = x as MediaFilter;
            MediaFilter mftY = y as MediaFilter;

            int iX = Convert.ToInt32(mftX.Value);
            int iY = Convert.ToInt32(mftY.Value);

            // Swapping the operands gives descending order, so 2010 sorts before 1980.
            return iY.CompareTo(iX);
        }

        #endregion
    }
    #endregion
}
