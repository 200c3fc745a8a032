using System;
using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter.UI.Drawing;
using ClipShow2.Storage;
using ClipShow2.MediaTypes;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ClipShowShell.Code
{
    public class MediaListItem : ModelItem
    {
        // composite class because clipList does not offer a date to key on
        private ClipShowMetadata _sourceItem;

        public MediaListItem()
        {
            _sourceItem = new ClipShowMetadata();
        }

        public MediaListItem(ClipShowMetadata source)
        {
            _sourceItem = source;
        }





        public MediaListItem(IModelItemOwner owner, int index, ArrayListDataSet source)
            : base(owner)
        {
      
            // The source must hold MediaListItem objects; GetMediaItem casts each entry to that
            // type.
            _sourceItem = GetMediaItem(index, source);
        }


        #region Properties
        public ClipShowMetadata SourceItem
        {
            get
            {
                return _sourceItem;
            }

            set
            {
                _sourceItem = value;
            }
        }

        public Microsoft.MediaCenter.UI.Image Thumbnail
        {
            get
            {
                return _sourceItem.Thumbnail;
            }
            set
            {
                _sourceItem.Thumbnail = value;
            }
        }

        #endregion


        /// <summary>
        /// The base class is disposed before the thumbnail, and any error from freeing the
        /// thumbnail is ignored.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            base.Dispose(disposing);

            if (_sourceItem != null)
            {
                if (_sourceItem.Thumbnail != null)
                {

                    try
                    {
                        _sourceItem.Thumbnail.Dispose();
                        // Cleared so the next request for this item builds a new Image.
                        _sourceItem.Thumbnail = null;
                    }
                    catch
                    {
                    }
                }
            }

        }

        #region Methods

        private static ClipShowMetadata GetMediaItem(int Index, ArrayListDataSet source)
        {
            // The cast throws if the data set holds anything other than a MediaListItem.
            MediaListItem mItem = (MediaListItem)source[Index];
            ClipShowMetadata mInfo = mItem.SourceItem;

            
            //check if there is a thumbnail present
            //if not then create one
            if (mInfo.Thumbnail == null)
            {

             // The Image is cached on the shared metadata, so later list items for this entry
             // reuse it until Dispose clears it.
             mInfo.Thumbnail = new Microsoft.MediaCenter.UI.Image(BuildImagePath(mInfo));
              
            }

            return mInfo;
        }

        /// <summary>
        /// Order matters: a URL starting with "http" is used as it is, then a file on disk, and
        /// only then is a title card drawn.
        /// </summary>
        internal static string BuildImagePath(ClipShow2.MediaTypes.ClipShowMetadata medSource)
        {
            if (medSource.ThumbnailUrl.StartsWith("http"))
            {
                return medSource.ThumbnailUrl;
            }

            if (System.IO.File.Exists(medSource.ThumbnailUrl))
            {
                return string.Format("file://{0}", medSource.ThumbnailUrl);
            }
            else
            {
                return CreateImageThumbnailText(medSource);
            }
            

        }


        internal static System.Windows.Media.Brush GetBrushBackground()
        {
            Random bgBrush = new Random();

            // Next(1, 5) yields 1 to 4, so the DarkKhaki default is never reached.
            switch (bgBrush.Next(1, 5))
            {
                case 1:
                    return System.Windows.Media.Brushes.SteelBlue;
                case 2:
                    return System.Windows.Media.Brushes.Goldenrod;
                case 3:
                    return System.Windows.Media.Brushes.Indigo;
                case 4:
                    return System.Windows.Media.Brushes.ForestGreen;
                default:
                    return System.Windows.Media.Brushes.DarkKhaki;



            }
        }
        internal static string CreateImageThumbnailText(ClipShow2.MediaTypes.ClipShowMetadata tp)
        {
            // For "C:\t\clip.jpg" this gives "C:\t\clip_temp.jpg"; ThumbnailFind skips names
            // ending this way.
            string thumbName = string.Format("{0}\\{1}_temp.jpg", System.IO.Path.GetDirectoryName(tp.ThumbnailUrl),System.IO.Path.GetFileNameWithoutExtension(tp.ThumbnailUrl));

            // A title card already on disk is reused, so the random colour stays the same between
            // visits.
            if(System.IO.File.Exists(thumbName))
            {
                return string.Format("file://{0}",thumbName);
            }


            FormattedText inText = new FormattedText(
                tp.Title.ToUpper(),
                System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                System.Windows.FlowDirection.LeftToRight,
                new Typeface("Segoe UI"),
                48d,
                System.Windows.Media.Brushes.White);


            // Text is wrapped and cut to the 320x240 card; the font is 48 and uppercase.
            inText.MaxTextHeight = 240;
            inText.MaxTextWidth = 320;
            inText.TextAlignment = System.Windows.TextAlignment.Left;


            // A DPI of 0 is passed for both axes.
            RenderTargetBitmap rtbBitmap = new RenderTargetBitmap(320, 240, 0, 0, System.Windows.Media.PixelFormats.Default);
            DrawingVisual drwVisual = new DrawingVisual();

            System.Windows.Media.Pen shapePen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, 2);
            // Freezing the pen makes it read-only.
            shapePen.Freeze();

            DrawingContext ctxt = drwVisual.RenderOpen();

            //draw background
            ctxt.DrawRectangle(GetBrushBackground(), shapePen, new System.Windows.Rect(0,0,320,240));
           
            //draw text
            ctxt.DrawText(inText, new System.Windows.Point(0, 5));


            // The drawing context must be closed before Render, or the visual has no content to
            // draw.
            ctxt.Close();
            rtbBitmap.Render(drwVisual);

            //save it to disk so encode ready
            BitmapSource rtSource = BitmapFrame.Create(rtbBitmap);

            if (rtSource != null)
            {

                JpegBitmapEncoder jpgBmp = new JpegBitmapEncoder();
                jpgBmp.Frames.Add(BitmapFrame.Create(rtSource));

                // File.Create overwrites any existing file and throws if the folder is missing or
                // not writable.
                using (Stream saveImg = File.Create(thumbName))
                {
                    jpgBmp.Save(saveImg);
                }

            }


            return string.Format("file://{0}",thumbName);
        }


        #endregion 
    }
}
