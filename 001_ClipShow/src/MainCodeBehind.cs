/*
 * Drives playback of a clip show: the items in VideoMetaData are played in order, with
 * _currentShowingVideoIndex marking the item on screen, and _currentChannel supplying the clip
 * length and whether only an excerpt of each item plays. A show comes from the chosen stored
 * collection (ChangeChannel), from the channel builder (CreateChannel) or from a topic of the
 * current library (ChangeTopic). Each of these resets both indices to 0 and applies the stored
 * default clip length. The UI reads CurrentUrl, Skip, CurrentLength and NotifyLength for the item
 * at the current index, while IncrementIndex, FadeAndPlay and CheckForEnd move that index and fire
 * the play command. Snags record the start and length of a played excerpt in the stored snag
 * collection, and the snag builders turn them back into playable entries.
 */
using System;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.UI;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace ClipShow
{
    public class MainCodeBehind : CoreUICodeBehind
    {
        /// <summary>
        /// Title of a snag-collection entry that the Snag command never appends to, even when its
        /// Url matches.
        /// </summary>
        private const string SNAG_ALL_TITLE = "All snags";
        private Choice _myChannelSource;
        private Command _playVideo;
        private Command _goFader;
        private Command _fadeVideo;
        private Dalvatec.ClipShow.ClipCollection _currentChannel;
        private Dalvatec.ClipShow.ClipItem _currentTopic;
        /// <summary>
        /// Library last passed to the public BuildChannel; ChangeTopic filters its topic from it,
        /// so BuildChannel must have run before ChangeTopic.
        /// </summary>
        private Dalvatec.ClipShow.ClipShowContent _currentLibrary;
        /// <summary>
        /// Ten seconds in milliseconds, subtracted in NotifyLength from lengths that are all in
        /// milliseconds; in Skip it is the ticks per millisecond of a start.
        /// </summary>
        private const Int32 NOTIFY_TIMER = 10000;
        /// <summary>
        /// Index into VideoMetaData.Options of the item playing; it is kept apart from
        /// CurrentFocusVideoIndex, which becomes the playing index only in FadeAndPlay.
        /// </summary>
        private int _currentShowingVideoIndex;
        /// <summary>
        /// Start offset set by the last read of Skip; the Snag command saves it as the snag's
        /// position.
        /// </summary>
        private TimeSpan _lastStartPosition;
        private Choice _videoMetaData = new Choice();
        private string _toplineStatus = "";

        public MainCodeBehind()
        {

            _myChannelSource = new Choice();
            _playVideo = new Command();
            _goFader = new Command();
            _fadeVideo = new Command();

            ArrayListDataSet cmdBar = new ArrayListDataSet();
            
            cmdBar.Add(new CommandBarItem("Full", "view currently playing clip in full screen"));
            cmdBar.Add(new CommandBarItem("Select", "choose an available playlist or clip collection"));
            cmdBar.Add(new CommandBarItem("Duration", "set current clip playback length"));
            cmdBar.Add(new CommandBarItem("Shuffle", "shuffle current playlist or clip collection"));
            cmdBar.Add(new CommandBarItem("Snag", "snag this clip to watch again later"));
            cmdBar.Add(new CommandBarItem("Linked", "list videos that are linked to this one"));
            cmdBar.Add(new CommandBarItem("Stop", "end current clip show and close"));
            AddCommandBarItems(cmdBar);
            _myChannelSource.Options = new Dalvatec.ClipShow.Storage().GetMyCollections();
        }

        /// <summary>
        /// The clips of the show, as MediaMetaData, in play order.
        /// </summary>
        public Choice VideoMetaData
        {
            get { return _videoMetaData; }
        }

        /// <summary>
        /// Status text shown on the page's top line.
        /// </summary>
        public string ToplineStatus
        {
            get { return _toplineStatus; }
            set { _toplineStatus = value; }
        }

        public TimeSpan DebugInvoke
        {
            set
            {
                Console.WriteLine("{0}", value);
            }
        }

        /// <summary>
        /// Every snag of every item in the stored snag collection becomes its own clone, titled
        /// like "Beach (clip #2)". IsSnagItem is set so that Skip starts the clone at the saved
        /// position and length. The snag's own thumbnail file is used when it exists; otherwise the
        /// item's thumbnail is used.
        /// </summary>
        public ArrayListDataSet BuildChannelAllSnags()
        {

            ArrayListDataSet mediaLibraryItems = new ArrayListDataSet();
            Dalvatec.ClipShow.Storage st = new Dalvatec.ClipShow.Storage();

            Dalvatec.ClipShow.ClipShowContent csc = st.GetSnagCollection();
            foreach (Dalvatec.ClipShow.MediaMetaData mmd in csc.MediaItems)
            {
                foreach (Dalvatec.ClipShow.SnagItem si in mmd.SnagList)
                {

                    Dalvatec.ClipShow.MediaMetaData newMmd = mmd.Clone();
                    newMmd.Title = string.Format("{0} ({1})", mmd.Title, si.SnagName);
                    if (File.Exists(si.ThumbnailUrl))
                    {
                        newMmd.Thumbnail = new Image(BuildImagePath(si.ThumbnailUrl));
                    }
                    else
                    {
                        newMmd.Thumbnail = new Image(BuildImagePath(newMmd.ThumbnailUrl));
                    }
                    newMmd.SnagClipLength = si.ClipLength;
                    newMmd.SnagTimeSpan = si.ItemTimeSpan.ToString();
                    newMmd.IsSnagItem = true;
                    mediaLibraryItems.Add(newMmd);	

                }
            }

            return mediaLibraryItems;
        }

        /// <summary>
        /// Same expansion as BuildChannelAllSnags, limited to the snags of one item.
        /// </summary>
        public ArrayListDataSet BuildChannelFromSnags(Dalvatec.ClipShow.MediaMetaData parent)
        {

            ArrayListDataSet mediaLibraryItems = new ArrayListDataSet();
            
            string parentTitle = parent.Title;
            foreach (Dalvatec.ClipShow.SnagItem si in parent.SnagList)
            {

                Dalvatec.ClipShow.MediaMetaData newMmd = parent.Clone();
                newMmd.Title = string.Format("{0} ({1})", parentTitle, si.SnagName);
                if (File.Exists(si.ThumbnailUrl))
                {
                    newMmd.Thumbnail = new Image(BuildImagePath(si.ThumbnailUrl));
                }
                else
                {
                    newMmd.Thumbnail = new Image(BuildImagePath(newMmd.ThumbnailUrl));
                }
                newMmd.SnagClipLength = si.ClipLength;
                newMmd.SnagTimeSpan = si.ItemTimeSpan.ToString();
                newMmd.IsSnagItem = true;
                mediaLibraryItems.Add(newMmd);

            }

            return mediaLibraryItems;
        }

        /// <summary>
        /// Searches every library in the choice and skips items titled N/A. With ALL every
        /// remaining item is taken; otherwise the ';'-separated keywords are tried in turn, and the
        /// item is added on its first match unless it is already in the result. The thumbnail is
        /// loaded onto the library item itself before it is added.
        /// </summary>
        public ArrayListDataSet BuildChannelFromAll(string keyWords, Choice sourceLib)
        {
            ArrayListDataSet mediaLibraryItems = new ArrayListDataSet();
 

            foreach (Dalvatec.ClipShow.ClipShowContent cm in sourceLib.Options)
            {
                foreach (Dalvatec.ClipShow.MediaMetaData mmd in cm.MediaItems)
                {
                    if (!mmd.Title.Equals("N/A"))
                    {
                        if (keyWords.Equals("ALL"))
                        {
                            mmd.Thumbnail = new Image(BuildImagePath(mmd.ThumbnailUrl));
                            mediaLibraryItems.Add(mmd);
                        }
                        else
                        {
                            string[] parts = keyWords.Split(';');

                            foreach (string s in parts)
                            {
                                if (CheckForKeyword(mmd, s))
                                {
                                    if (mediaLibraryItems.Contains(mmd))
                                    {
                                        break;
                                    }
                                    mmd.Thumbnail = new Image(BuildImagePath(mmd.ThumbnailUrl));
                                    mediaLibraryItems.Add(mmd);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return mediaLibraryItems;
        }

        /// <summary>
        /// Single-library form of BuildChannelFromAll; it also records cm as the library that
        /// ChangeTopic later filters. With keywords "cats;dogs", an item matching both is added
        /// once, at the cats check.
        /// </summary>
        public ArrayListDataSet BuildChannel(string keyWords, Dalvatec.ClipShow.ClipShowContent cm)
        {

            _currentLibrary = cm;
            
            ArrayList mediaItems = cm.MediaItems;

            ArrayListDataSet mediaLibraryItems = new ArrayListDataSet();

            foreach (Dalvatec.ClipShow.MediaMetaData mmd in mediaItems)
            {
                if (!mmd.Title.Equals("N/A"))
                {
                    if (keyWords.Equals("ALL"))
                    {
                        mmd.Thumbnail = new Image(BuildImagePath(mmd.ThumbnailUrl));
                        mediaLibraryItems.Add(mmd);
                    }
                    else
                    {
                        string[] parts = keyWords.Split(';');

                        foreach (string s in parts)
                        {
                            if (CheckForKeyword(mmd, s))
                            {
                                if (mediaLibraryItems.Contains(mmd))
                                {
                                    break;
                                }
                                mmd.Thumbnail = new Image(BuildImagePath(mmd.ThumbnailUrl));
                                mediaLibraryItems.Add(mmd);
                                break;
                            }
                        }
                    }
                }
            }
            return mediaLibraryItems;
        }

        /// <summary>
        /// Wraps the media of one topic in a new content object and filters it by that topic's
        /// keywords, which leaves _currentLibrary holding only that topic's items.
        /// </summary>
        private ArrayListDataSet BuildChannel(Dalvatec.ClipShow.ClipCollection sourceChannel, int channelItemIndex)
        {
            Dalvatec.ClipShow.ClipItem channelItem = (Dalvatec.ClipShow.ClipItem)sourceChannel.Items[channelItemIndex];

            Dalvatec.ClipShow.ClipShowContent content = new Dalvatec.ClipShow.ClipShowContent();
            content.MediaItems.AddRange(channelItem.MediaItems);
            return BuildChannel(channelItem.Keywords, content);

        }

        /// <summary>
        /// Reads a content file through an XmlReader that rejects any DTD and has no resolver;
        /// FileMode.Open throws when the file does not exist.
        /// </summary>
        private Dalvatec.ClipShow.ClipShowContent GetContent(string sourceFilePath)
        {

            XmlSerializer s = new XmlSerializer(typeof(Dalvatec.ClipShow.ClipShowContent));
            using (FileStream fs = new FileStream(sourceFilePath, FileMode.Open))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                XmlReader reader = XmlReader.Create(fs, settings);

                Dalvatec.ClipShow.ClipShowContent content = (Dalvatec.ClipShow.ClipShowContent)s.Deserialize(reader);

                // The stream is closed on success and when Deserialize throws.
                return content;
            }
        }

        /// <summary>
        /// Steps the channel to its next clip length and stores it as the default, which
        /// CurrentChannel, ChangeChannel, CreateChannel and BuildTopics then apply to the next
        /// channel they set.
        /// </summary>
        private void ChangeClipLength()
        {
            _currentChannel.IncrementClipLength();
            ToplineStatus = string.Format("Play clip is {0}", _currentChannel.ClipLength);
            AppSettings.DefaultClipLength = _currentChannel.ClipLength;
            ClipNotification.Invoke();
        }

        /// <summary>
        /// Rebuilds the show from _currentLibrary with the topic's keywords and restarts at the
        /// first item. With forceReplay, the fade command fires before play, and the activity flag
        /// is set so the next CheckForRemoteActivity does not hide the controls.
        /// </summary>
        public void ChangeTopic(Dalvatec.ClipShow.ClipItem newChannel, bool forceReplay, int topicIndex)
        {

            VideoMetaData.Options = BuildChannel(newChannel.Keywords, _currentLibrary);
            _currentTopic = newChannel;
            CurrentFocusVideoIndex = 0;
            _currentShowingVideoIndex = 0;
            if (forceReplay)
            {
                 _fadeVideo.Invoke();
                _playVideo.Invoke();
                RemoteActivity = true;
                
            }
        }

        /// <summary>
        /// Gives the same length CurrentLength would, less NOTIFY_TIMER: with PlayClips off and a
        /// Duration of 65000, the result is 55000.
        /// </summary>
        public int NotifyLength
        {
            get
            {
                if (_currentChannel.PlayClips)
                {
                    return _currentChannel.ClipLengthInSeconds - NOTIFY_TIMER;
                }
                else
                {
                    Dalvatec.ClipShow.MediaMetaData mmd = (Dalvatec.ClipShow.MediaMetaData)VideoMetaData.Options[_currentShowingVideoIndex];
                    if (mmd.Duration.Equals(-1))
                    {
                        return _currentChannel.ClipLengthInSeconds - NOTIFY_TIMER;
                    }
                    return mmd.Duration - NOTIFY_TIMER;
                }
            }
        }

        /// <summary>
        /// The excerpt length when PlayClips is set, otherwise the item's Duration; a Duration of
        /// -1 marks it as unknown, and the channel's clip length is used instead.
        /// </summary>
        public int CurrentLength
        {
            
            get
            {
                if (_currentChannel.PlayClips)
                {
                    return _currentChannel.ClipLengthInSeconds;
                }
                else
                {
                    Dalvatec.ClipShow.MediaMetaData mmd = (Dalvatec.ClipShow.MediaMetaData)VideoMetaData.Options[_currentShowingVideoIndex];
                    if (mmd.Duration.Equals(-1))
                    {
                        return _currentChannel.ClipLengthInSeconds;
                    }
                    return mmd.Duration;
                }
            }
        }

        public string CurrentUrl
        {
            get
            {
                Dalvatec.ClipShow.MediaMetaData mmd = (Dalvatec.ClipShow.MediaMetaData)VideoMetaData.Options[_currentShowingVideoIndex];
                return mmd.Url;
            }
        }

        public string CurrentTitle
        {
            get
            {
                Dalvatec.ClipShow.MediaMetaData mmd = (Dalvatec.ClipShow.MediaMetaData)VideoMetaData.Options[_currentShowingVideoIndex];
                return GetDescriptionText(mmd, MetadataDescriptor.ItemTitle);
            }
        }

        /// <summary>
        /// Reading this has side effects: it records _lastStartPosition and, for a snag entry,
        /// replaces the channel's clip length with the snag's, ahead of any PlayClips check. For an
        /// excerpt, the start is a random whole number in [1, Duration - CurrentLength), turned
        /// into ticks by NOTIFY_TIMER. With Duration 120000 and length 30000, a draw of 45000 gives
        /// 45 seconds. When Duration - CurrentLength is 1 or less, or whole items play, the start
        /// is zero.
        /// </summary>
        public TimeSpan Skip
        {
            get
            {
                Dalvatec.ClipShow.MediaMetaData mmd = (Dalvatec.ClipShow.MediaMetaData)VideoMetaData.Options[_currentShowingVideoIndex];

                // if the link was initiated from a snag...
                if (mmd.IsSnagItem)
                {
                    _currentChannel.ClipLength = mmd.SnagClipLength;
                    _lastStartPosition = TimeSpan.Parse(mmd.SnagTimeSpan);
                    return _lastStartPosition;
                }

                if (_currentChannel.PlayClips)
                {
                    Random rand = new Random((int)DateTime.Now.Ticks);
                    int start = 1;
                    int end = mmd.Duration - CurrentLength;

                    if (start < end)
                    {
                        int clipStart = rand.Next(start, end);
                        TimeSpan ts = new TimeSpan((long)clipStart * NOTIFY_TIMER);
                        _lastStartPosition = ts;
                        return ts;
                    }
                    else
                    {
                        _lastStartPosition = new TimeSpan(0);
                        return new TimeSpan(0);
                    }
                }
                else
                {
                    _lastStartPosition = new TimeSpan(0);
                    return new TimeSpan(0);
                }
            }
        }

        public int FadeInterval
        {
            get
            {
                return 9000;
            }
        }

        /// <summary>
        /// Wraps to the first item after the last one. The finally block invokes the fader command
        /// on every read, including when the lookup fails.
        /// </summary>
        public string NextDescription
        {
            get
            {
                int nextIndex = _currentShowingVideoIndex + 1;
                if (nextIndex >= VideoMetaData.Options.Count)
                {
                    nextIndex = 0;
                }
                try
                {
                    Dalvatec.ClipShow.MediaMetaData mmd = (Dalvatec.ClipShow.MediaMetaData)VideoMetaData.Options[nextIndex];
                    return string.Format("Coming up next:{0}", GetDescriptionText(mmd, MetadataDescriptor.ItemTitle));
                }
                catch
                {
                    return "Description not available";
                }
                finally
                {
                    _goFader.Invoke();
                }
            }
        }

        /// <summary>
        /// When the description text equals the title, only the creation month and year are shown;
        /// otherwise they follow the description in parentheses. Any exception yields the fallback
        /// text.
        /// </summary>
        public string CurrentDescription
        {
            get
            {
                string returnValue = "";
                try
                {
                    Dalvatec.ClipShow.MediaMetaData mmd = (Dalvatec.ClipShow.MediaMetaData)VideoMetaData.Options[_currentShowingVideoIndex];
                    string descriptor = GetDescriptionText(mmd, MetadataDescriptor.ItemDescription);
                    if (descriptor.Equals(GetDescriptionText(mmd, MetadataDescriptor.ItemTitle)))
                    {
                        returnValue = string.Format("{0}", mmd.CreationDateTime.ToString("MMMM yyyy") );
                    }
                    else
                    {
                        returnValue = string.Format("{0} ({1})", GetDescriptionText(mmd, MetadataDescriptor.ItemDescription), mmd.CreationDateTime.ToString("MMMM yyyy"));
                    }
                }
                catch
                {
                    returnValue = "Description not available";
                }
                return returnValue;
            }
        }

        public string CurrentChannelTopic
        {
            get
            {
                return string.Format("{0}-{1}", _currentChannel.Name, _currentTopic.Name);
            }
        }

        /// <summary>
        /// The setter overrides whatever clip length the collection carries with the stored
        /// default. It uses an empty ClipItem as the topic when the collection has no items, so
        /// CurrentChannelTopic still has a topic to name.
        /// </summary>
        public Dalvatec.ClipShow.ClipCollection CurrentChannel
        {
            get
            {
                return _currentChannel;
            }
            set
            {
                _currentChannel = value;
                _currentChannel.ClipLength = AppSettings.DefaultClipLength;
                _currentTopic = _currentChannel.Items.Count > 0 ? (Dalvatec.ClipShow.ClipItem)_currentChannel.Items[0] : new Dalvatec.ClipShow.ClipItem();
                ToplineStatus = string.Format("Clip length {0}", _currentChannel.ClipLength);
            }
        }

        public Command PlayMedia
        {
            get
            {
                return _playVideo;
            }
        }

        /// <summary>
        /// Stops playback, then loads the first topic of the chosen stored collection; that
        /// collection must have at least one item.
        /// </summary>
        public void ChangeChannel()
        {
            StopPlayback();
            Dalvatec.ClipShow.ClipCollection newChannel = (Dalvatec.ClipShow.ClipCollection)(_myChannelSource.Chosen);

            VideoMetaData.Options = BuildChannel(newChannel, 0);
            CurrentFocusVideoIndex = 0;
            _currentShowingVideoIndex = 0;
            _currentChannel = newChannel;
            _currentChannel.ClipLength = AppSettings.DefaultClipLength;
            _currentTopic = (Dalvatec.ClipShow.ClipItem)newChannel.Items[0];
        }

        /// <summary>
        /// Called by the channel builder: the chosen items become the show as given, and the
        /// collection's first item becomes the topic.
        /// </summary>
        public void CreateChannel(Dalvatec.ClipShow.ClipCollection sourceChannel, Choice sourceItems)
        {
            VideoMetaData.Options = sourceItems.Options;
            CurrentFocusVideoIndex = 0;
            _currentShowingVideoIndex = 0;
            _currentChannel = sourceChannel;
            _currentChannel.ClipLength = AppSettings.DefaultClipLength;
            _currentTopic = (Dalvatec.ClipShow.ClipItem)sourceChannel.Items[0];
             
        }

        /// <summary>
        /// Wraps to 0 past the last item and always fires the play command, so with a single item
        /// that same item starts again.
        /// </summary>
        public void IncrementIndex()
        {

            _currentShowingVideoIndex++;
            if (_currentShowingVideoIndex >= VideoMetaData.Options.Count)
            {
                _currentShowingVideoIndex = 0;
            }
            _playVideo.Invoke();
        }

        /// <summary>
        /// Makes the focused tile the playing item and marks remote activity.
        /// </summary>
        public void FadeAndPlay()
        {
            _currentShowingVideoIndex = CurrentFocusVideoIndex;
            _playVideo.Invoke();
            RemoteActivity = true;
        }

        public int CurrentViewIndex
        {
            get
            {
                return _currentShowingVideoIndex;
            }
            set
            {
                _currentShowingVideoIndex = value;
            }
        }

        public Command FaderStart
        {
            get
            {
                return _goFader;
            }
        }

        public Command FadeVideo
        {
            get
            {
                return _fadeVideo;
            }
        }

        /// <summary>
        /// Lists the collection's topics as top-line choices and makes the collection current,
        /// without changing _currentTopic.
        /// </summary>
        public void BuildTopics(Dalvatec.ClipShow.ClipCollection source)
        {
            ArrayListDataSet topics = new ArrayListDataSet();
            foreach (Dalvatec.ClipShow.ClipItem topic in source.Items)
            {
                topics.Add(topic);
            }
            ToplineChoices.Options = topics;
            _currentChannel = source;
            _currentChannel.ClipLength = AppSettings.DefaultClipLength;
        }

        /// <summary>
        /// Hides the controls only when no activity was flagged since the previous call; a set flag
        /// is just cleared. FlagHidden keeps the dialog from being shown again while the controls
        /// stay hidden.
        /// </summary>
        public void CheckForRemoteActivity()
        {
            if (!RemoteActivity)
            {
                if (!FlagHidden)
                {
                    FlagHidden = true;
                    HideSelectionControls.Invoke();
                    ShowDialog(@"clipShow", "To return to menu click the remote 'OK' button or press the Enter key.", true);
                }
            }
            else
            {
                RemoteActivity = false;
            }
        }

        /// <summary>
        /// The playing item becomes the parent of a builder page that lists items sharing its topic
        /// keywords.
        /// </summary>
        public ChannelBuilderCodeBehind BuildRelatedPage()
        {
            Dalvatec.ClipShow.MediaMetaData mmd = (Dalvatec.ClipShow.MediaMetaData)VideoMetaData.Options[_currentShowingVideoIndex];
            return new ChannelBuilderCodeBehind(mmd);
        }

        /// <summary>
        /// Indices follow the command bar order built in the constructor: 0 Full, 2 Duration, 3
        /// Shuffle, 4 Snag, 6 Stop; 1 and 5 are not acted on here. A SystemException from any
        /// branch is shown in a dialog.
        /// </summary>
        public void ProcessCommand(int commandIndex)
        {
            try
            {
                if (commandIndex == 0)
                {
                    FlagHidden = true;
                    ShowDialog(@"clipShow", "Press the back button to return to clipShow", true);
                    Microsoft.MediaCenter.Hosting.AddInHost.Current.MediaCenterEnvironment.MediaExperience.GoToFullScreen();
                }
                if (commandIndex == 2)
                {
                    ChangeClipLength();
                }
                if (commandIndex == 3)
                {
                    ShuffleClips();
                }
                // Snagging works only on excerpts, since it records _lastStartPosition and the
                // current clip length.
                if (commandIndex == 4)
                {
                    if (_currentChannel.PlayClips)
                    {
                        Dalvatec.ClipShow.Storage st = new Dalvatec.ClipShow.Storage();
                        Dalvatec.ClipShow.ClipShowContent cs = st.GetSnagCollection();

                        Dalvatec.ClipShow.MediaMetaData mmd = (Dalvatec.ClipShow.MediaMetaData)VideoMetaData.Options[_currentShowingVideoIndex];
                        bool found = false;

                        // Appends to the first stored entry with the same Url and numbers the snag
                        // from that entry's snag count. With two snags and a thumbnail
                        // dir\beach.jpg, the new snag is "clip #3" with thumbnail dir\beach_clip
                        // #3.jpg.
                        foreach (Dalvatec.ClipShow.MediaMetaData cmmd in cs.MediaItems)
                        {
                            if (!cmmd.Title.Equals(SNAG_ALL_TITLE) && cmmd.Url.Equals(mmd.Url))
                            {
                                Dalvatec.ClipShow.SnagItem si = new Dalvatec.ClipShow.SnagItem();
                                si.SnagName = string.Format("clip #{0}", cmmd.SnagList.Count + 1);
                                si.ItemTimeSpan = _lastStartPosition.ToString();
                                si.ClipLength = _currentChannel.ClipLength;
                                si.ThumbnailUrl = string.Format("{0}\\{1}_{2}.jpg", Path.GetDirectoryName(mmd.ThumbnailUrl), Path.GetFileNameWithoutExtension(mmd.ThumbnailUrl),si.SnagName);
                                cmmd.SnagList.Add(si);
                                found = true;
                                break;
                            }
                        }

                        // No stored entry matched, so the playing item itself gets the first snag
                        // and is added to the collection.
                        if (!found)
                        {
                            Dalvatec.ClipShow.SnagItem si = new Dalvatec.ClipShow.SnagItem();
                            si.SnagName = "clip #1";
                            si.ItemTimeSpan = _lastStartPosition.ToString();
                            si.ClipLength = _currentChannel.ClipLength;
                            si.ThumbnailUrl = string.Format("{0}\\{1}_{2}.jpg", Path.GetDirectoryName(mmd.ThumbnailUrl), Path.GetFileNameWithoutExtension(mmd.ThumbnailUrl), si.SnagName);
                            mmd.SnagList.Add(si);
                            cs.MediaItems.Add(mmd);
                        }

                        // The whole snag collection is saved each time a snag is added.
                        st.PersistSnagCollection(cs);
                        ShowDialog(@"clipShow", "Clip has been snagged.", true);
                    }
                    else
                    {
                        ShowDialog(@"clipShow", "Please change Duration from 'All' to snag this clip.", true);
                    }
                }
                if (commandIndex == 6)
                {
                    StopPlayback();
                    Microsoft.MediaCenter.Hosting.AddInHost.Current.ApplicationContext.CloseApplication();
                }
            }
            catch (SystemException ex)
            {
                ShowDialog(@"clipShow", ex.Message, true);
            }
        }

        public Choice ChannelSources
        {
            get
            {
                return _myChannelSource;
            }
        }

        /// <summary>
        /// Acts only for whole-item play or an unknown Duration, where no excerpt length ends the
        /// clip. The show advances when the transport is finished, at play rate 0, or in an
        /// undefined state. An exception while reading the transport leaves the index unchanged.
        /// </summary>
        public void CheckForEnd()
        {
            Dalvatec.ClipShow.MediaMetaData mmd = (Dalvatec.ClipShow.MediaMetaData)VideoMetaData.Options[_currentShowingVideoIndex];
            if (_currentChannel.PlayClips.Equals(false) || mmd.Duration.Equals(-1))
            {
                try
                {
                    if (Microsoft.MediaCenter.Hosting.AddInHost.Current.MediaCenterEnvironment.MediaExperience.Transport.PlayState.Equals(Microsoft.MediaCenter.PlayState.Finished))
                    {
                        IncrementIndex();
                    }
                    else
                    {
                        if (Microsoft.MediaCenter.Hosting.AddInHost.Current.MediaCenterEnvironment.MediaExperience.Transport.PlayRate.Equals(0.0f))
                        {
                            IncrementIndex();
                        }
                        else
                        {
                            if (Microsoft.MediaCenter.Hosting.AddInHost.Current.MediaCenterEnvironment.MediaExperience.Transport.PlayState.Equals(Microsoft.MediaCenter.PlayState.Undefined))
                            {
                                IncrementIndex();
                            }
                        }
                    }
                }
                catch
                {
                }

            }
        }

    }

}
