using System;
using System.Collections;
using System.Xml.Serialization;

namespace Dalvatec.ClipShow
{
    /// <summary>
    /// A named group of media items, used as a keyword entry in ClipShowContent. Count is stored on
    /// its own and is not derived from MediaItems.
    /// </summary>
    [Serializable]
    public class ClipItem
    {
        /// <summary>
        /// The plural form is used only for counts above one.
        /// </summary>
        private String ItemNumber(Int64 Count)
        {
            if (Count > 1)
            {
                return "items";
            }
            else
            {
                return "item";
            }
        }
        /// <summary>
        /// Without XmlAttribute this is written as a child element rather than an attribute.
        /// LongName has no setter, so XmlSerializer leaves it out.
        /// </summary>
        public String MediaChannelUri
        {
            get {return _mediaChannelSource;}
            set {_mediaChannelSource=value;}
        }
        /// <summary>
        /// Gets the name of the long.
        /// </summary>
        /// <value>The name of the long.</value>
        public String LongName
        {
            get
            {
                // Name "Beach" with Count 3 gives "Beach (3 items)", and Count 1 gives "Beach (1
                // item)".
                return String.Format("{0} ({1} {2})", Name, Count, ItemNumber(Count));
            }
        }
        /// <summary>
        /// Get/Set the url for the thumb
        /// </summary>
        /// <value>The thumbnail URL.</value>
        [XmlAttribute]
        public String ThumbnailUrl
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                _thumbnail = value;
            }
        }
        /// <summary>
        /// the total number of media items represented by this category
        /// </summary>
        /// <value>The count.</value>
        [XmlAttribute]
        public long Count
        {
            get
            {
                return _videoCount;
            }
            set
            {
                _videoCount = value;
            }
        }
        /// <summary>
        /// the name of the category
        /// </summary>
        /// <value>The name.</value>
        [XmlAttribute]
        public String Name
        {
            get
            {
                return _topicName;
            }
            set
            {
                _topicName = value;
            }
        }
        /// <summary>
        /// Get/Set the keyword for the thumb
        /// </summary>
        /// <value>The keywords.</value>
        [XmlAttribute]
        public String Keywords
        {
            get { return _keywords; }
            set { _keywords = value; }
        }
        private String _keywords = "";
        /// <summary>
        /// the total number of media items represented by this category
        /// </summary>
        private Int64 _videoCount = 0;
        /// <summary>
        /// the name of the category
        /// </summary>
        private String _topicName = "";
        /// <summary>
        /// Url to the thumbnail
        /// </summary>
        private String _thumbnail = "";
        /// <summary>
        /// contains the full source path of the file
        /// </summary>
        private String _mediaChannelSource = "";

        /// <summary>
        /// the items in this queue.
        /// </summary>
        [XmlElement(Type=typeof(MediaMetaData))] public ArrayList MediaItems = new ArrayList();
    }
}
