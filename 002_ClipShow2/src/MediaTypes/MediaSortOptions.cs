/*
 * Three IComparer classes order ClipShowMetadata items for non-generic sorting: by
 * CreationDateTime ascending, by CreationDateTime descending, and by Title using String.CompareTo,
 * which compares by the current culture.
 */
using System;
using System.Collections.Generic;

namespace ClipShow2.MediaTypes
{
	public class MediaByDateReverseComparer : System.Collections.IComparer
	{
		public int Compare(object x, object y)
		{
			ClipShowMetadata lx = x as ClipShowMetadata;
			ClipShowMetadata ly = y as ClipShowMetadata;

			// Comparing y to x instead of x to y reverses the order, so newer clips come first.
			return ly.CreationDateTime.CompareTo(lx.CreationDateTime);
		}
	}


	public class MediaByDateComparer : System.Collections.IComparer
	{
		public int Compare(object x, object y)
		{
			ClipShowMetadata lx = x as ClipShowMetadata;
			ClipShowMetadata ly = y as ClipShowMetadata;

			return lx.CreationDateTime.CompareTo(ly.CreationDateTime);

		}
	}

	public class MediaByNameComparer : System.Collections.IComparer
	{
		public int Compare(object x, object y)
		{
			ClipShowMetadata lx = x as ClipShowMetadata;
			ClipShowMetadata ly = y as ClipShowMetadata;

			return lx.Title.CompareTo(ly.Title);
		}
	}
}
