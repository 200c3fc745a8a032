using System.Collections;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ClipShow2.MediaTypes
{
	[System.Serializable()]
	public class ClipShowMetadata
	{
		string _sourceTitle;
		string _sourceAuthor;
		string _sourceDescription;
		Microsoft.MediaCenter.UI.Image _thumbnail;
		string _thumbnailUrl;
		long _sourceDuration;
		System.DateTime _sourceDateTime;
		string _parentalRating;
		private string BuildImagePath(string filePath)
		{
            bool isUrl = filePath.StartsWith("http");
			if (isUrl)
			{
				return filePath;
			}
			else
			{
				
				bool fileExists = System.IO.File.Exists(filePath);
				if (fileExists)
				{
					return string.Format("file://{0}", filePath);
				}
				else
				{
				   
					return "";
				}
			}
		}
		
		[XmlIgnore()]
		public bool IsThumbnailReady
		{
			get
			{
                // Tests the raw ThumbnailUrl as a local path, so a value starting with http
                // reports false.
                return System.IO.File.Exists(ThumbnailUrl);
			}
		}

		private bool _isTempThumbnail = false;
		[XmlIgnore]
		public bool IsTempThumbnail
		{
			get
			{
				
				return _isTempThumbnail;
			}
			set 
			{
				_isTempThumbnail = value;
			 }
		}
		
		/// <summary>
		/// Every read moves to the next clip in the group and overwrites this item's Title and
		/// Description, so repeated reads rotate the thumbnail shown. With 3 group items the
		/// counter goes 1, 2, 0, 1, and so on.
		/// </summary>
		[XmlIgnore()]
		public Microsoft.MediaCenter.UI.Image GetGroupThumbnail
		{
			get
			{
				if (IsGroupItem)
				{
					//cycle thru the items pulling out the thumbnails as you go
					_groupCtr++;
					// Wraps back to the first member once the counter passes the last index; with
					// a count of 3, the value 3 becomes 0.
					if (_groupCtr > this.GroupItems.Count - 1)
					{
						_groupCtr = 0;
					}

					//get the ctr item
					ClipShowMetadata m = (ClipShowMetadata)this.GroupItems[_groupCtr];

					string thumbUrl = BuildImagePath(m.ThumbnailUrl);
					this.Title = m.Title;
					this.Description = string.Format("{0}\n({1} clips grouped by date)", m.Description, this.GroupItems.Count);
					// An empty result means the member's thumbnail is neither a URL nor an
					// existing file, so this item's own ThumbnailUrl is tried instead.
					if (thumbUrl.Equals(""))
					{
						bool imgExists = File.Exists(this.ThumbnailUrl);
						if (imgExists)
						{
							return new Microsoft.MediaCenter.UI.Image(BuildImagePath(this.ThumbnailUrl));
						}
						else
						{
							// Builds a _temp.jpg name beside this item's thumbnail; for C:\t\a.jpg
							// that is C:\t\a_temp.jpg, and BuildImagePath still gives an empty
							// string if that file is absent.
							string tempFile = string.Format("{0}\\{1}_temp.jpg", Path.GetDirectoryName(this.ThumbnailUrl), Path.GetFileNameWithoutExtension(this.ThumbnailUrl));
							return new Microsoft.MediaCenter.UI.Image(BuildImagePath(tempFile));
						}
					}
					else
					{
						return new Microsoft.MediaCenter.UI.Image(thumbUrl);
					}

				}
				else
				{
					this.IsTempThumbnail = false;
					return new Microsoft.MediaCenter.UI.Image(BuildImagePath(this.ThumbnailUrl));
				}
			}
		}



		string _sourceUrl = "";
		bool _isPlaylistItem = false;
		[XmlIgnore()]
		public bool IsPlaylistItem
		{
			get { return _isPlaylistItem; }
			set { _isPlaylistItem = value; }
		}

		private bool _isGroupItem = false;

		[XmlAttribute()]
		public bool IsGroupItem
		{
			get { return _isGroupItem; }
			set { _isGroupItem = value; }
		}


		private string _groupDescription = "";
		/// <summary>
		/// Index into GroupItems for GetGroupThumbnail; because it is incremented before use, the
		/// first read shows index 1 when the group has two or more members.
		/// </summary>
		private int _groupCtr = 0;
		private long _groupDuration = 0;

		[XmlAttribute()]
		public string GroupItemDescription
		{
			get { return _groupDescription; }
			set { _groupDescription = value; }
		}

		/// <summary>
		/// Members of a group item; each is serialized as a nested ClipShowMetadata element under
		/// this one.
		/// </summary>
		[XmlElement(Type = typeof(ClipShowMetadata))]
		public ArrayList GroupItems = new ArrayList();

		[XmlAttribute()]
		public string ParentalRating
		{
			get { return _parentalRating; }
			set { _parentalRating = value; }
		}

		[XmlAttribute()]
		public long Duration
		{
			get { return _sourceDuration; }
			set { _sourceDuration = value; }
		}

		[XmlAttribute()]
		public long GroupDuration
		{
			get { return _groupDuration ; }
			set { _groupDuration = value; }
		}

		[XmlAttribute()]
		public System.DateTime CreationDateTime
		{
			get { return _sourceDateTime; }
			set { _sourceDateTime = value; }
		}

		[XmlAttribute()]
		public string Url
		{
			get { return _sourceUrl; }
			set { _sourceUrl = value; }
		}

		[XmlAttribute()]
		public string Author
		{
			get { return _sourceAuthor; }
			set { _sourceAuthor = value; }
		}

		[XmlAttribute()]
		public string Description
		{
			get { return _sourceDescription; }
			set { _sourceDescription = value; }
		}
		
		[XmlAttribute()]
		public string Title
		{
			get { return _sourceTitle; }
			set { _sourceTitle = value; }
		}

		[XmlIgnore()]
		public Microsoft.MediaCenter.UI.Image Thumbnail
		{
			get { return _thumbnail; }
			set { _thumbnail = value; }
		}

		[XmlAttribute()]
		public string ThumbnailUrl
		{
			get { return _thumbnailUrl; }
			set { _thumbnailUrl = value; }
		}
	}
}
