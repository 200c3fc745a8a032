/*
 * Virtual list over an ArrayListDataSet of preview channel items: setting Source sets Count, and
 * each requested index gets a new PreviewChannelVItem, which goes back through the callback, so
 * Source must be set first.
 */
using System;
using Microsoft.MediaCenter.UI;

namespace ClipShow
{
	public class PreviewChannelItemList : VirtualList
	{
		private ArrayListDataSet _sourceList;

		public PreviewChannelItemList()
		{
			VisualReleaseBehavior = ReleaseBehavior.Dispose;
			EnableSlowDataRequests = false;
		}

		public ArrayListDataSet Source
		{
			set
			{
				_sourceList = value;
				Count = _sourceList.Count;
			}
		}

		protected override void OnRequestItem(Int32 index, ItemRequestCallback callback)
		{
			PreviewChannelVItem vitem = new PreviewChannelVItem(this, index, _sourceList);
			callback(this, index, vitem);
		}
	}
}
