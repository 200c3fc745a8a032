/*
 * Presents an ArrayListDataSet as a virtual list, building a MediaListItem only when an index is
 * requested.
 */
using Microsoft.MediaCenter.UI;

namespace ClipShow
{
	public class MediaList : VirtualList
	{
		public MediaList()
		{
			VisualReleaseBehavior = ReleaseBehavior.DefaultVisualBehavior;
			EnableSlowDataRequests = false;
		}
		

		ArrayListDataSet _sourceList;
		
		public ArrayListDataSet Source
		{
			get
			{
				return _sourceList;
			}			
			set
			{
				_sourceList = value;
				// Count is read only when Source is assigned.
				Count = _sourceList.Count;
			}
		}
		
		protected override void OnRequestItem(int index, ItemRequestCallback callback)
		{
			MediaListItem item = new MediaListItem(this, index, _sourceList);
			// The item is returned through the callback before this method returns.
			callback.Invoke(this, index, item);
		}
	}
}
