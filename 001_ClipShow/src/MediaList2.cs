/*
 * Virtual list that disposes released item visuals and turns off slow data requests.
 */
using Microsoft.MediaCenter.UI;
using Dalvatec.ClipShow;

namespace ClipShow
{
	public class MediaList2 : VirtualList
	{
		public MediaList2()
		{
			VisualReleaseBehavior = ReleaseBehavior.Dispose;
			EnableSlowDataRequests = false;
		}
	}
}
