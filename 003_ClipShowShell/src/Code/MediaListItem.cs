#region

using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.MediaCenter.UI;
using ClipShow2.MediaTypes;

#endregion

namespace ClipShowShell.Code
{
	public class MediaListItem : ModelItem
	{
		private ClipShowMetadata _sourceItem;

		public MediaListItem()
		{
			_sourceItem = new ClipShowMetadata();
		}

		public MediaListItem(ClipShowMetadata source)
		{
			_sourceItem = source;

			if (_sourceItem.Thumbnail == null)
			{
				_sourceItem.Thumbnail = new Image(BuildImagePath(source));
			}
		}

		/// <summary>
		/// Used by MediaList, so the source must hold MediaListItem objects, since each entry is
		/// cast to that type.
		/// </summary>
		public MediaListItem(IModelItemOwner owner, int index, ArrayListDataSet source) : base(owner)
		{
			_sourceItem = GetMediaItem(index, source);
		}

		public ClipShowMetadata SourceItem { get { return this._sourceItem; } set { this._sourceItem = value; } }

		public Image Thumbnail { get { return _sourceItem.Thumbnail; } set { _sourceItem.Thumbnail = value; } }
		
		public Image FlipThumbnail
		{
			get { return _sourceItem.GetGroupThumbnail; }
		}

		protected override void Dispose(Boolean disposing)
		{
			base.Dispose(disposing);

			// The metadata is shared with the data set's item, so this clears the thumbnail for
			// both; a later request for that index builds a new one because Thumbnail is then
			// null.
			if (_sourceItem != null)
			{
				if (_sourceItem.Thumbnail != null)
				{
					try
					{
						_sourceItem.Thumbnail.Dispose();
						_sourceItem.Thumbnail = null;
					}
						// Ignore any exceptions
					catch
					{
					}
				}
			}
		}

		private static ClipShowMetadata GetMediaItem(int Index, ArrayListDataSet source)
		{
			MediaListItem tmp = (MediaListItem) source[Index];

			ClipShowMetadata result = tmp.SourceItem;
			if (result.Thumbnail == null)
			{
				result.Thumbnail = new Image(BuildImagePath(result));
			}

			return result;
		}

		internal static String BuildImagePath(ClipShowMetadata medSource)
		{
			// Any URL starting with http, https included, is handed back unchanged and
			// IsTempThumbnail is left as it was.
			if (medSource.ThumbnailUrl.StartsWith("http"))
			{
				return medSource.ThumbnailUrl;
			}

			if (File.Exists(medSource.ThumbnailUrl))
			{
				medSource.IsTempThumbnail = false;
				return String.Format("file://{0}", medSource.ThumbnailUrl);
			}

			medSource.IsTempThumbnail = true;
			return CreateImageThumbnailText(medSource);
		}

		// One generator for all placeholders: new ones made close together would share a seed.
		private static readonly Random s_backgroundRandom = new Random();

		internal static Brush GetBrushBackground()
		{
			switch (s_backgroundRandom.Next(1, 5))
			{
				case 1:
					return Brushes.SteelBlue;
				case 2:
					return Brushes.Goldenrod;
				case 3:
					return Brushes.Indigo;
                case 4:
                    return Brushes.ForestGreen;
				default:
                    return Brushes.DarkKhaki;
			}
		}

		internal static String CreateImageThumbnailText(ClipShowMetadata tp)
		{
			// For example, C:\clips\a.jpg gives C:\clips\a_temp.jpg.
			String tempFile = String.Format(@"{0}\{1}_temp.jpg", System.IO.Path.GetDirectoryName(tp.ThumbnailUrl), System.IO.Path.GetFileNameWithoutExtension(tp.ThumbnailUrl));

			// A placeholder written earlier is reused, so the title text and colour stay as first
			// drawn.
			if (File.Exists(tempFile))
			{
				return String.Format("file://{0}", tempFile);
			}

			var text = new FormattedText(tp.Title.ToUpper(), CultureInfo.GetCultureInfo("en-us"),
				FlowDirection.LeftToRight, new Typeface("Segoe UI"), 48, Brushes.White)
			{
				MaxTextHeight = 240, MaxTextWidth = 320, TextAlignment = TextAlignment.Left
			};

			var rtb = new RenderTargetBitmap(320, 240, 0.0, 0.0, PixelFormats.Default);

			var dv = new DrawingVisual();
			var borderPen = new Pen(Brushes.Black, 2.0);
			borderPen.Freeze();

            DrawingContext dc = dv.RenderOpen();
            // Fills the whole 320x240 bitmap with a random background and a 2-pixel black border,
            // then draws the title 5 pixels from the top.
            dc.DrawRectangle(GetBrushBackground(), borderPen, new Rect(0.0, 0.0, 320.0, 240.0));
            dc.DrawText(text, new System.Windows.Point(0.0, 5.0));
            dc.Close();
			rtb.Render(dv);

			BitmapSource bmp = BitmapFrame.Create(rtb);
			if (bmp != null)
			{
				var bje = new JpegBitmapEncoder();
				bje.Frames.Add(BitmapFrame.Create(bmp));
                using (Stream encodedImageStream = File.Create(tempFile))
                {
                    bje.Save(encodedImageStream);
                }
			}

			return String.Format("file://{0}", tempFile);
		}
	}
}
