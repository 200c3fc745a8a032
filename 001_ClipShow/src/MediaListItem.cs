/*
 * Wraps a MediaMetaData clip as a UI model item and gives it an Image thumbnail. When the item is
 * built from a clip, or the clip comes through the setter, the thumbnail is replaced; when it is
 * built by index from an ArrayListDataSet, an existing thumbnail is reused. Dispose disposes the
 * thumbnail stored on the clip itself and clears it, so a later item over the same clip makes a
 * new one.
 */
using System;
using Microsoft.MediaCenter.UI;
using System.IO;
using Dalvatec.ClipShow;

namespace ClipShow
{
	public class MediaListItem : ModelItem
	{
		private MediaMetaData _sourceItem;

		public MediaListItem() { }

		public MediaListItem(MediaMetaData source)
		{
			_sourceItem = source;
			_sourceItem.Thumbnail = new Image(BuildImagePath(_sourceItem.ThumbnailUrl));
		}

		public MediaListItem(IModelItemOwner owner, int index, ArrayListDataSet source)
			: base(owner)
		{
			_sourceItem = GetMediaItem(index, source);
		}

		public MediaMetaData SourceItem
		{
			get { return _sourceItem; }
			set 
			{
				_sourceItem = value;
				_sourceItem.Thumbnail = new Image(BuildImagePath(_sourceItem.ThumbnailUrl));
			}
		}

		/// <summary>
		/// Returns a clone of the clip rather than the wrapped object.
		/// </summary>
		public MediaMetaData MmdSourceItem
		{
			get { return _sourceItem.Clone(); }
		}

		public Image Thumbnail
		{
			get { return _sourceItem.Thumbnail; }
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

		private static MediaMetaData GetMediaItem(int Index, ArrayListDataSet source)
		{
			MediaMetaData mtd = (MediaMetaData)source[Index];
			
			if (mtd.Thumbnail == null)
			{
				mtd.Thumbnail = new Image(BuildImagePath(mtd.ThumbnailUrl));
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
