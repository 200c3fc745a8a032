/*
 * Picks one library item's thumbnail as the home image and gathers a fixed run of library items
 * into a Choice of child thumbnails. The constructor calls BuildLibraryOptions and
 * BuildMediaTopics before indexing MediaLibraryItems.Options directly, and the row and column
 * properties size a grid from that Choice's count.
 */
namespace ClipShow
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using Microsoft.MediaCenter;
    using Microsoft.MediaCenter.UI;
    using Dalvatec.ClipShow;

    public class GraphicExplore : CoreUICodeBehind
    {
        private Microsoft.MediaCenter.UI.Image _currentHomeThumb;
        private Microsoft.MediaCenter.UI.Choice _childThumbs;
        private int _viewedRows = 6;
        private int _viewedCols = 1;

        public GraphicExplore() 
        {
            this.BuildLibraryOptions(true, false);
            this.BuildMediaTopics(0);
            // This and the later indexes require at least 14 built entries, each a
            // PreviewChannelItem, or the cast throws.
            PreviewChannelItem itm = (PreviewChannelItem)this.MediaLibraryItems.Options[10];
            this.CurrentHomeThumb = itm.Thumbnail;
            _childThumbs = new Choice();

            // Items 6 through 13 become the children, so the Choice holds eight entries and item
            // 10 is also the home thumb.
            ArrayListDataSet dataSet = new ArrayListDataSet();
            dataSet.Add((PreviewChannelItem)this.MediaLibraryItems.Options[6]);
            dataSet.Add((PreviewChannelItem)this.MediaLibraryItems.Options[7]);
            dataSet.Add((PreviewChannelItem)this.MediaLibraryItems.Options[8]);
            dataSet.Add((PreviewChannelItem)this.MediaLibraryItems.Options[9]);
            dataSet.Add((PreviewChannelItem)this.MediaLibraryItems.Options[10]);
            dataSet.Add((PreviewChannelItem)this.MediaLibraryItems.Options[11]);
            dataSet.Add((PreviewChannelItem)this.MediaLibraryItems.Options[12]);
            dataSet.Add((PreviewChannelItem)this.MediaLibraryItems.Options[13]);
            _childThumbs.Options = dataSet;

       }

       public int ViewRows
       {
            get 
            {
                    // Above six children this returns _viewedRows; with eight children that is 6.
                    if (_childThumbs.Options.Count > 6)
                        return  this._viewedRows;
                    else
                        return _childThumbs.Options.Count;
            }
       }
        public int ViewColumns
        {
            get {
                // Remainder after rows of six: eight children give 8 % 6 = 2, while six or twelve
                // give 0.
                return _childThumbs.Options.Count % 6;
            }
        }

        
        public Microsoft.MediaCenter.UI.Image CurrentHomeThumb
        {
            get 
            {
                return this._currentHomeThumb;
            }
            set
            {
                this._currentHomeThumb = value;
            }
        }
       public Choice ChildThumbs
       {
            get {
                return this._childThumbs;
            }
       }

    }
}
