using System;
using System.Collections;
using System.Xml.Serialization;

using Microsoft.MediaCenter.UI;

namespace Dalvatec.ClipShow
{
	[Serializable()]
	public class MediaMetaData
	{
		#region fields
		private string _sourceTitle;
		private string _sourceAuthor;
		private string _sourceDescription;
		private string _sourceUrl;
		private Image _thumbnail;
		private string _thumbnailUrl;
		private int _sourceDuration;
		private DateTime _sourceDateTime;
		private string _snagTimeSpan;
 		private MediaClipLengths _snagClipLength;
		private string _parent;
		#endregion
		
		#region Constructor
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor when loading.
		/// </summary>
		public MediaMetaData()
		{
		}
		#endregion

		#region Method(s)
		public MediaMetaData Clone()
		{
			// Shallow copy: the clone shares the same SnagList and Thumbnail objects, so adding or
			// removing snags on the copy also changes the original.
			return (MediaMetaData) MemberwiseClone();
		}
		#endregion

		#region Properties
		// Extend a MediaMetaData item to provide snag data.
		// This is what enables us to pass around Snags as if they were
		// independent media items, while tracking where they came from as snags,
		// and enabling us to refer back to them after we add them to media
		// browsing.
		// Using a clip with metadata to handle this is just a little faster and
		// easier than to create a clip type extension.
		[XmlIgnore()]
		public String Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}
		/// <summary>
		/// Snag data, like Parent, SnagTimeSpan and SnagClipLength, is not saved, so a loaded item
		/// reads as not a snag.
		/// </summary>
		private bool _isSnagItem = false;
		[XmlIgnore()]
		public bool IsSnagItem
		{
			get { return _isSnagItem; }
			set { _isSnagItem = value; }
		}
		
		/// <summary>
		/// <para>Gets or sets a string representation of the timespan of a Snag.</para>
		/// </summary>
		[XmlIgnore()]
		public String SnagTimeSpan
		{
			get { return _snagTimeSpan; }
			set { _snagTimeSpan = value; }
		}
		
		/// <summary>
		/// <para>Gets or sets an enumeration reference to the clip length type for a Snag.</para>
		/// </summary>
		[XmlIgnore()]
		public MediaClipLengths SnagClipLength
		{
			get { return _snagClipLength; }
			set { _snagClipLength = value; }
		}
		
		/// <summary>
		/// Each item is written as its own SnagItem element without a wrapper; an item of any other
		/// type makes serialization fail.
		/// </summary>
		[XmlElement(Type = typeof(SnagItem))]
		public ArrayList SnagList = new ArrayList();
		
		[XmlAttribute()]
		public int Duration
		{
			get { return (_sourceDuration); }
			set { _sourceDuration = value; }
		}
		
		[XmlAttribute()]
		public DateTime CreationDateTime
		{
			get { return (_sourceDateTime); }
			set { _sourceDateTime = value; }
		}
		
		[XmlAttribute()]
		public string Url
		{
			get { return (_sourceUrl); }
			set { _sourceUrl = value; }
		}
		
		[XmlAttribute()]
		public string Author
		{
			get { return (_sourceAuthor); }
			set { _sourceAuthor = value; }
		}
		
		[XmlAttribute()]
		public string Description
		{
			get { return (_sourceDescription); }
			set { _sourceDescription = value; }
		}
		
		[XmlAttribute()]
		public string Title
		{
			get { return (_sourceTitle); }
			set { _sourceTitle = value; }
		}
		
		/// <summary>
		/// The image itself is never saved; only ThumbnailUrl survives a save and load.
		/// </summary>
		[XmlIgnore()]
		public Image Thumbnail
		{
			get { return (_thumbnail); }
			set { _thumbnail = value; }
		}
		
		[XmlAttribute()]
		public string ThumbnailUrl
		{
			get { return (_thumbnailUrl); }
			set { _thumbnailUrl = value; }
		}
		#endregion
	}
}
