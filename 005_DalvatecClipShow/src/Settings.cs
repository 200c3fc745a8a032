using System;
using System.Xml.Serialization;

namespace Dalvatec.ClipShow
{
    /// <summary>
    /// Persisted user preferences. The field initializers are the defaults used when Settings.xml
    /// is missing or unreadable, and for any value the file lacks.
    /// </summary>
    [Serializable]
    public class Settings
    {
        private MediaClipLengths _defaultLength = MediaClipLengths.All;
        private bool _useEffects = false;
        private bool _useVMCFullScreen = true;
        private bool _createAsx = false;
        private bool _indexRecordedTv = false;
        private String[] _mediaTypes = new String[] { "*.wmv", "*.avi", "*.mov", "*.mp*", "*.mts", "*.m2ts", "*.m2t" };
        private String[] _recordedTvTypes = new String[] { "*.dvr-ms", "*.wtv" };
        /// <summary>
        /// Initializes a new instance of the <see cref="Settings"/> class.
        /// </summary>
        public Settings()
        {
        }
        [XmlElement]
        public String[] MediaTypes
        {
            get { return _mediaTypes; }
            set { _mediaTypes = value; }
        }
        [XmlElement]
        public String[] RecordedTvTypes
        {
            get { return _recordedTvTypes; }
            set { _recordedTvTypes = value; }
        }
        /// <summary>
        /// XmlIgnore keeps the merged list out of Settings.xml, so only the two source lists are
        /// stored. Media types come first, then recorded TV types; with the defaults that is 7 + 2
        /// = 9 entries.
        /// </summary>
        [XmlIgnore]
        public String[] AllMediaTypes
        { 
            get 
            {
                String[] types = new String[_mediaTypes.Length + _recordedTvTypes.Length];
                int count = 0;
                foreach(String ext in _mediaTypes)
                {
                    types[count] = ext;
                    count++;
                }
                foreach(String ext in _recordedTvTypes)
                {
                    types[count] = ext;
                    count++;
                }
                return types;
            }
            set { _recordedTvTypes = value; }
        }

        [XmlAttribute]
        public bool IndexRecordedTv
        {
            get { return _indexRecordedTv; }
            set { _indexRecordedTv = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [create ASX].
        /// </summary>
        /// <value><c>true</c> if [create ASX]; otherwise, <c>false</c>.</value>
        [XmlAttribute]
        public bool CreateAsx
        {
            get { return _createAsx; }
            set { _createAsx = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [use VMC full screen].
        /// </summary>
        /// <value><c>true</c> if [use VMC full screen]; otherwise, <c>false</c>.</value>
        [XmlAttribute]
        public bool UseVMCFullScreen
        {
            get { return _useVMCFullScreen; }
            set { _useVMCFullScreen = value; }
        }
        /// <summary>
        /// Gets or sets the length of the default clip length.
        /// </summary>
        /// <value>The length of the default clip length.</value>
        [XmlAttribute]
        public MediaClipLengths DefaultClipLength
        {
            get { return _defaultLength; }
            set { _defaultLength = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [use effects].
        /// </summary>
        /// <value><c>true</c> if [use effects]; otherwise, <c>false</c>.</value>
        [XmlAttribute]
        public bool UseEffects
        {
            get { return _useEffects; }
            set { _useEffects = value; }
        }
        /// <summary>
        /// Gets the next clip length.
        /// </summary>
        /// <value>The next clip length.</value>
        [XmlIgnore]
        public String NextClipLength
        {
            get
            {
                String result="";
                if (_defaultLength.Equals(MediaClipLengths.Short) == true)
                {
                    result = "Medium (1 minute)";
                }
                if (_defaultLength.Equals(MediaClipLengths.Medium) == true)
                {
                    result = "Long (90 seconds)";
                }
                if (_defaultLength.Equals(MediaClipLengths.Long) == true)
                {
                    result = "All (entire length of media item)";
                }
                if (_defaultLength.Equals(MediaClipLengths.All) == true)
                {
                    result = "Short (30 seconds)";
                }
                return result;
            }
        }
    }
}
