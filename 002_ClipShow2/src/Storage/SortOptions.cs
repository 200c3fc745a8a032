/*
 * Selects the clip sort order, stored in Settings as an XML attribute.
 */
using System;

namespace ClipShow2.Storage
{
    [Serializable()]
    public enum SortOptions
    {
        ByDate = 0,
        ByDateReverse = 1,
        ByName = 2
    }
}
