/*
 * Describes one media content source: its media items, keyword groupings and the folders to watch
 * for it. Setting WatchFolders to true fills WatchedFolders from the directories of the current
 * media item URLs. Storage serializes it into the media library and snag files.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;

namespace Dalvatec.ClipShow
{
    [Serializable]
    public class ClipShowContent
    {
        private string _contentSourceName="";
        private bool _watchFolders = false;
        [XmlElement(Type = typeof(string))]
        public ArrayList WatchedFolders = new ArrayList();
        [XmlElement(Type = typeof(MediaMetaData))]
        public ArrayList MediaItems = new ArrayList();
        [XmlElement(Type = typeof(ClipItem))]
        public ArrayList KeywordItems = new ArrayList();
        [XmlAttribute]
        public string ContentSourceName
        {
            get { return _contentSourceName; }
            set { _contentSourceName = value; }
        }
        [XmlAttribute]
        public bool WatchFolders
        {
            get { return _watchFolders; }
            set 
            {
                _watchFolders = value;
                if (value)
                {
                    // Only true triggers a scan; setting false leaves WatchedFolders as it is. The
                    // scan reads whatever MediaItems holds at the moment of the call.
                    FindParentFolders();
                }
            }
        }
        private void FindParentFolders()
        {
            foreach(MediaMetaData mmd in MediaItems)
            {
                // For example, "D:\Video\a.wmv" gives "D:\Video". The Contains check uses exact,
                // case-sensitive string equality, so each distinct directory string is added once.
                String dir = Path.GetDirectoryName(mmd.Url);
                if (!WatchedFolders.Contains(dir))
                {
                    WatchedFolders.Add(dir);
                }
            }
        }
    }
}
