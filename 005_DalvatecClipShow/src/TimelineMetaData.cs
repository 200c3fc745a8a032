/*
 * Groups media items under a year and month for a timeline view. The two numbers and the item list
 * are serialized as XML attributes and repeated elements.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace Dalvatec.ClipShow
{
    [Serializable]
    public class TimelineMetaData
    {
        /// <summary>
        /// The initializers run in the constructor, so these values remain whenever the XML omits
        /// the attributes. No range check is applied to either number.
        /// </summary>
        private Int32 _mediaYear = 2008;
        private Int32 _mediaMonth = 1;
        /// <summary>
        /// the items in this queue.
        /// </summary>
        [XmlElement(Type=typeof(MediaMetaData))] public ArrayList TimelineMediaItems = new ArrayList();
        [XmlAttribute]
        public int MediaYear
        {
            get { return _mediaYear; }
            set { _mediaYear = value; }
        }
        [XmlAttribute]
        public int MediaMonth
        {
            get { return _mediaMonth; }
            set { _mediaMonth = value; }
        }
    }
}
