/*
 * Wraps a PreviewChannelItem from an ArrayListDataSet as a UI model item. It builds an Image
 * thumbnail through BuildImagePath only when the item has a thumbnail URL and no thumbnail yet.
 * Dispose disposes that thumbnail on the shared item and clears it, so the next item for that
 * index builds it again.
 */
using System;
using Microsoft.MediaCenter.UI;
using Dalvatec.ClipShow;
using System.IO;

namespace ClipShow
{
	public class PreviewChannelVItem : ModelItem
	{
		private PreviewChannelItem _sourceItem;

		public PreviewChannelVItem() { }

		public PreviewChannelVItem(IModelItemOwner owner, int index, ArrayListDataSet source)
			:base(owner)
		{
			_sourceItem = GetPCI(index, source);
		}

		public PreviewChannelItem SourceItem
		{
			get { return _sourceItem; }
		}

		protected override void Dispose(Boolean disposing)
		{
			base.Dispose(disposing);

			if (_sourceItem != null)
			{
				if (_sourceItem.Thumbnail != null)
				{
					try
					{
						_sourceItem.Thumbnail.Dispose();
						_sourceItem.Thumbnail = null;
					}
					catch { }
				}
			}
		}

		private static PreviewChannelItem GetPCI(int Index, ArrayListDataSet source)
		{

			PreviewChannelItem mtd = (PreviewChannelItem)source[Index];

			// An empty URL leaves Thumbnail null instead of using the glyph.
			if (mtd.ThumbnailUrl.Length > 0)
			{
				if (mtd.Thumbnail == null)
				{
					mtd.Thumbnail = new Image(BuildImagePath(mtd.ThumbnailUrl));
				}
			}

			return mtd;
		}

		internal static string BuildImagePath(string sourceUrl)
		{
			if (!sourceUrl.StartsWith("http"))
			{
				if (File.Exists(sourceUrl))
					return string.Format("file://{0}", sourceUrl);
				else
					return "resx://ClipShow/ClipShow.Resources/clipShow_glyph";
			}

			return sourceUrl;
		}
	}
}
