using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter.UI.Drawing;
using ClipShow2.Storage;
using ClipShow2.MediaTypes;

namespace ClipShowShell.Code
{
    public class MediaList : VirtualList
    {

        private ArrayListDataSet _sourceList;
        
        public MediaList()
        {

            //this speeds up navigating to the child screen
            //mostly used in the day listings with the back button
            VisualReleaseBehavior = ReleaseBehavior.ReleaseReference;
            // Items are built in OnRequestItem with no slow-data phase.
            EnableSlowDataRequests = false;
        }

        public ArrayListDataSet Source
        {
            set
            {
                _sourceList = value;
                // Count must be set from the source, or the list will request indexes outside
                // _sourceList.
                base.Count = _sourceList.Count;
            }
        }

        /// <summary>
        /// Each request wraps the item at that index; GetMediaItem loads its thumbnail on first
        /// use.
        /// </summary>
        protected override void OnRequestItem(int index, ItemRequestCallback callback)
        {

            MediaListItem listItem = new MediaListItem(this,index,_sourceList);
            callback.Invoke(this, index, listItem);
        }

    }
}
