/*
 * A serializable record for a snagged item that stores a name, a time span text, a clip length and
 * a thumbnail path. All four are written as XML attributes. There is no logic beyond the property
 * accessors.
 */
using System;
using System.Xml.Serialization;

namespace Dalvatec.ClipShow
{
    [Serializable]
    public class SnagItem
    {
        /// <summary>
        /// The name defaults to empty. The other fields stay null until set, and the clip length
        /// stays at the enum's zero value, All.
        /// </summary>
        private String _Name="";
        private String _snagTimeSpan;
        private MediaClipLengths _clipLength;
        private String _thumbNailUrl;
        [XmlAttribute]
        public String ItemTimeSpan
        {
            get{return _snagTimeSpan;}
            set{_snagTimeSpan=value;}
        }
        [XmlAttribute]
        public String ThumbnailUrl
        {
            get{return _thumbNailUrl;}
            set{_thumbNailUrl=value;}
        }

        [XmlAttribute]
        public MediaClipLengths ClipLength
        {
            get{return _clipLength;}
            set{_clipLength=value;}
        }

        [XmlAttribute]
        public String SnagName
        {
            get { return _Name; }
            set { _Name = value; }
        }

    }
}
