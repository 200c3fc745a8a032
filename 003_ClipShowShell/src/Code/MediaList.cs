/*
 * Virtual list that creates an item for an index only when the UI asks for it, wrapping the entry
 * at that index of the assigned source.
 */
using Microsoft.MediaCenter.UI;
using ClipShow2.MediaTypes;

namespace ClipShowShell.Code
{
	public class MediaList : VirtualList
	{
		private ArrayListDataSet _sourceList;

		public MediaList()
		{
			VisualReleaseBehavior = ReleaseBehavior.ReleaseReference;
            EnableSlowDataRequests = false;
		}

		public ArrayListDataSet Source
		{
			set
			{
				_sourceList = value;
				// Assign this before any item is requested, because the list length comes from
				// here.
				Count = _sourceList.Count;
			}
		}

		protected override void OnRequestItem(int index, ItemRequestCallback callback)
		{
			callback(this, index, new MediaListItem(this, index, _sourceList));
		}
	}
}
