/*
 * Holds a named, serializable playlist of ClipItem entries and a clip-length mode, and can export
 * the first item's media as an ASX playlist with a copied thumbnail. The clip-length field drives
 * PlayClips, IncrementClipLength and ClipLengthInSeconds. Name also names the exported .asx and
 * .jpg files. Storage loads these objects from XML and then sets MediaSourceFilePath to the file
 * they were read from.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Dalvatec.ClipShow
{
    [Serializable]
    public class ClipCollection
    {
        private String _channelName;
        /// <summary>
        /// ClipLength is marked XmlIgnore and is never written, so every freshly loaded collection
        /// starts at Medium until IncrementClipLength or the setter changes it.
        /// </summary>
        private MediaClipLengths _clipLength = MediaClipLengths.Medium;
        private String _mediaSourceFilePath="";
        /// <summary>
        /// Items in the collection.
        /// </summary>
        [XmlElement(Type=typeof(ClipItem))] public ArrayList Items = new ArrayList();

        [XmlAttribute]
        public string MediaSourceFilePath
        {
            get { return _mediaSourceFilePath; }
            // Storage.GetClipCollection overwrites this after loading, so any serialized value is
            // replaced by the actual source file path.
            set { _mediaSourceFilePath = value; }
        }
        [XmlAttribute]
        public String Name
        {
            get { return _channelName; }
            set { _channelName = value; }
        }
        [XmlIgnore]
        public bool PlayClips
        {
           // True for every length except All. Short, Medium, Long, ReallyLong and NinetyMinutes
           // all give true.
           get {return !_clipLength.Equals(MediaClipLengths.All);}
        }
        /// <summary>
        /// Gets or sets the length of the clip.
        /// </summary>
        /// <value>The length of the clip.</value>
        [XmlIgnore]
        public MediaClipLengths ClipLength
        {
            get{return _clipLength;}
            set{_clipLength=value;}
        }
        /// <summary>
        /// Increments the length of the clip.
        /// </summary>
        public void IncrementClipLength()
        {
            // Steps through the cycle Short to Medium to Long to All, then back to Short. All,
            // ReallyLong and NinetyMinutes all fall through to the final branch and become Short.
            if (_clipLength.Equals(MediaClipLengths.Long) == true)
            {
                _clipLength = MediaClipLengths.All;
            }
            else
            {
                if (_clipLength.Equals(MediaClipLengths.Medium) == true)
                {
                    _clipLength = MediaClipLengths.Long;
                }
                else
                {
                    if (_clipLength.Equals(MediaClipLengths.Short) == true)
                    {
                        _clipLength = MediaClipLengths.Medium;
                    }
                    else
                    {
                        _clipLength = MediaClipLengths.Short;
                    }
                }
            }
        }
        /// <summary>
        /// Gets the length of the clip in seconds.
        /// </summary>
        /// <value>The length of the clip in seconds.</value>
        public int ClipLengthInSeconds
        {
            get
            {
                // Returns the enum's underlying number, so Medium gives 60000. All, ReallyLong and
                // NinetyMinutes reach the last branch and give 0.
                if (_clipLength.Equals(MediaClipLengths.Long) == true)
                {
                    return (int)MediaClipLengths.Long;
                }
                else
                {
                    if (_clipLength.Equals(MediaClipLengths.Medium) == true)
                    {
                        return (int)MediaClipLengths.Medium;
                    }
                    else
                    {
                        if (_clipLength.Equals(MediaClipLengths.Short) == true)
                        {
                            return (int)MediaClipLengths.Short;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Creates the ASX.
        /// </summary>
        /// <param name="destinationFilePath">The destination file path.</param>
        public void CreateASX(String destinationFilePath)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<asx version=\"1.0\">");
            // Text is escaped, so names with &, < or > still give a well-formed playlist.
            sb.AppendFormat("<title>{0}</title>", System.Security.SecurityElement.Escape(_channelName));
            // Items must hold at least one ClipItem. This line runs outside the try block, so an
            // empty list throws to the caller before anything is written.
            ClipItem item = (ClipItem)this.Items[0];
            String thumbUrl = "";
            // Every media item becomes an entry, but only the first ThumbnailUrl that exists on
            // disk is kept for the thumbnail copy.
            foreach (MediaMetaData mmd in item.MediaItems)
            {
                if (thumbUrl.Equals(""))
                {
                    if (System.IO.File.Exists(mmd.ThumbnailUrl) == true)
                    {
                        thumbUrl = mmd.ThumbnailUrl;
                    }
                }
                sb.AppendFormat("<entry><title>{0}</title><ref href=\"{1}\"/><author>{2}</author></entry>", System.Security.SecurityElement.Escape(mmd.Title), System.Security.SecurityElement.Escape(mmd.Url), System.Security.SecurityElement.Escape(mmd.Author));
            }
            sb.AppendFormat("</asx>");
            try
            {
                // Joins the parts with a backslash, so destination "C:\P" and name "News" give
                // "C:\P\News.asx". StreamWriter replaces any existing file of that name.
                String asxFile = String.Format(@"{0}\{1}.asx", destinationFilePath, _channelName);
                using (TextWriter tw = new StreamWriter(asxFile))
                {
                    tw.Write(sb.ToString());
                }
                String thumbName = String.Format(@"{0}\{1}.jpg", destinationFilePath, _channelName);
                // If no existing thumbnail was found, thumbUrl is still empty and File.Copy
                // throws. It also throws when the .jpg already exists. The ASX has already been
                // written by then, and the error is only logged.
                File.Copy(thumbUrl, thumbName);
            }
            catch(SystemException se)
            {
                // IO and argument errors are SystemExceptions, so they end up here. They are
                // written to the Windows event log under this source name and are not rethrown.
                EventLog.WriteEntry("clipShow.CreateASX", se.Message);
            }
        }
    }
}
