namespace ClipShow
{
    #region using directives

    using Dalvatec.ClipShow;
    using Dalvatec.WMVHelper;
    using Microsoft.MediaCenter;
    using Microsoft.MediaCenter.Hosting;
    using Microsoft.MediaCenter.UI;
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Threading;

    #endregion

    /// <summary>
    /// MediaBrowse adds properties and methods to the MediaBrowse page for 
    /// the interaction between the HTML and the business logic.
    /// </summary>
    public class MediaBrowseCodeBehind : CoreUICodeBehind
    {
        #region local storage
        private bool _haveLibraries;
        private Thread _thread;
        private int _thumbFlipIndex;
        private ArrayList _thumbFlips = new ArrayList();
        private bool _firstItemIn = true;
        private bool _showVideoSources = true;
        private Choice _myChosenContentItems;
        private string _parentTitle = "";
        private string _playListMessage = "Playlist (0 items)";
        private Command _changedPlaylist = new Command();
        private bool _linkedPlaylistMode;
       
        #endregion

        #region constructors

        /// <summary>
        /// MediaBrowseCodeBehind default constructor
        /// </summary>
        public MediaBrowseCodeBehind()
        {
            Storage storage = new Storage();
            // The library count is read once, at construction; CheckForLibraries does not see
            // libraries added later.
            _haveLibraries = storage.GetMediaLibraryCount() > 0;

            BuildLibraryOptions(true, true);
            BuildCommandBar(_showVideoSources);
           
            _myChosenContentItems = new Choice();

            BuildFilterBar(); 

            // Thumbnails are built on a background thread so that opening the page is not held up;
            // IsBackground lets the application close without waiting for it.
            _thread = new Thread(StartThumbnailBuild);
            _thread.Name = "mce_clipShow_ThumbBuildThread";
            _thread.IsBackground = true;
            _thread.Priority = ThreadPriority.Normal;
            _thread.Start();          
        }

        /// <summary>
        /// MediaBrowse alternative constructor uses backnavigation item passed
        /// from MediaPlay's Linked Media option 
        /// </summary>
        public MediaBrowseCodeBehind(MediaMetaData parent)
        {
            Storage storage = new Storage();
            _haveLibraries = storage.GetMediaLibraryCount() > 0;

            BuildLibraryOptions(false, true);
            _myChosenContentItems = new Choice();

            // get linked items...
            if (!BuildVideoChildren(parent,false,true))
            {
                MediaListItem mediaItem = new MediaListItem();
                mediaItem.SourceItem = parent;
                VideoMetaData3.Add(mediaItem);   
            }

            try
            {
                
                // Source commands are hidden in linked mode; the command bar then offers only
                // Browse and About.
                _showVideoSources = false;
                BuildCommandBar(_showVideoSources);
                BuildFilterBar();

                // turn off select placeholder
                _firstItemIn = false;

                // bypass the AddMediaItem() process... add parent for playlist filling
                ArrayListDataSet parentDataSet = new ArrayListDataSet();
                // The parent is the only entry in the chosen list, so playing in linked mode
                // starts from this item.
                parentDataSet.Add(parent);
                _myChosenContentItems.Options = parentDataSet;

                // set page up for linked items...
                _parentTitle = String.Format("Linked media to '{0}'", parent.Title);
                this.CurrentView = TileViewType.SingleMediaItem;
                LinkedPlaylistMode = true;
            }

            catch (SystemException se)
            {
                ShowDialog("clipShow Exception", se.Message, true);
            }    
        }

        /// <summary>
        /// MediaBrowse filter bar that is used to create media source for back-
        /// ground media 
        /// </summary>
        private void BuildFilterBar()
        {
            Storage storage = new Storage();

            // dynamically build for each library in mediaLibraries
            ArrayListDataSet options = new ArrayListDataSet();

            foreach (ClipShowContent source in storage.GetMediaLibraries())
            {
                options.Add(new FilterBarItem(source.ContentSourceName,
                    String.Format("view media in {0}", source.ContentSourceName),
                    TileViewType.SingleMediaItem));
            }

            // The playlist, snag and tag filters are added only when their content exists, so
            // empty views are never offered.
            if (storage.GetMyCollections().Count > 0)
            {
                options.Add(new FilterBarItem("my playlists", "view my playlists", 
                    TileViewType.PlayLists));
            }

            // Snags are optional
            ClipShowContent snagItems = storage.GetSnagCollection();
            if (snagItems.MediaItems.Count > 0)
            {
                options.Add(new FilterBarItem("my snags", 
                    "view my snagged clips", TileViewType.Snags));
            }

            if (this.TagsExist)
            {
                options.Add(new FilterBarItem("by tag", "view my media by tags", 
                    TileViewType.Topics));

                options.Add(new FilterBarItem("by tag thumbnails", 
                    "view my media by tag thumbnails", 
                    TileViewType.MediaItems));
            }

            options.Add(new FilterBarItem("by date", "view my media items by date",
                TileViewType.Timeline));

            // Date browsing is always offered, even when no other filter applies.
            base.AddMediaFilterItems(options);
         }

        /// <summary>
        /// Get other video items that Appear to be associated with the parent item passed
        /// from the Linked Media feature
        /// </summary>
        /// <param name="sourceItem">movie name root of chldren searched</param>
        private bool BuildVideoChildren(MediaMetaData sourceItem, bool includeSelfInList, 
            bool includeDirectoryFiles)
        {
            // fold out multiple keywords
            Topics topics = new Topics();
            string topicSearchText = topics.BuildSingleTopic(sourceItem);

            ArrayListDataSet allRows = PopulateMediaLibrary();

            // array to hold video items with matching name start string    
            ArrayListDataSet children = new ArrayListDataSet();

            // array list to hold files in current directory in library
            ArrayListDataSet directoryFiles = new ArrayListDataSet();

            // add self back so we can see what we've selected if self is only one in list
            if (includeSelfInList)
            {
                MediaListItem mediaListItem = new MediaListItem();
                mediaListItem.SourceItem = sourceItem;
                children.Add(mediaListItem);
                directoryFiles.Add(mediaListItem);
            }
            
            // find videos with the same first letters in the name...
            for (int i = 0; i < allRows.Count; i++)
            {
                MediaMetaData rowItem = (MediaMetaData) allRows[i];

                MediaListItem mediaListItem = new MediaListItem();
                mediaListItem.SourceItem = rowItem;

                // cache source file information for later
                // (a self added above is not added again)
                if (includeDirectoryFiles && !(includeSelfInList && rowItem.Url.Equals(sourceItem.Url)) && Path.GetDirectoryName(sourceItem.Url).
                    Equals(Path.GetDirectoryName(rowItem.Url)))
                {
                    directoryFiles.Add(mediaListItem);
                }

                // The keyword string is split again for every row, giving the same result each
                // time.
                string[] topicArray = topicSearchText.Split(';');

                foreach (string c in topicArray)
                {
                    if (CheckForKeyword(rowItem, c))
                    {
                        // The source item itself is never counted as a child, because
                        // self-inclusion is controlled by includeSelfInList.
                        if (rowItem.Url.Equals(sourceItem.Url))
                        {
                            break;
                        }
                        children.Add(mediaListItem);
                        break;
                    }
                }    
            }
          
            // transfer to media browse array list
            if (children.Count > 1)
            {
                foreach (MediaListItem child in children)
                {
                    this.VideoMetaData3.Add(child);    
                }

                return true;
            }

            // If too few keyword matches are found, the files from the same folder are used, and
            // true is returned even when that list is empty.
            if (includeDirectoryFiles)
            {
                foreach( MediaListItem directoryFile in directoryFiles)
                {
                    this.VideoMetaData3.Add(directoryFile);
                }

                return true;
            }

            return false;
        }

        #endregion

        #region logic 

        /// <summary>
        /// Thumbnail build method, thread startup;
        /// build thumbnails for sources then for movies where
        /// thumbnail item (url) does not exist.
        /// </summary>
        private void StartThumbnailBuild()
        {
            try
            {
                Reader wmvReader = new Reader();
                wmvReader.BuildThumbnails();
            }

            catch (SystemException se)
            {
                // Failures on the thread are written to the event log, because an unhandled
                // exception on this thread would end the process.
                EventLog.WriteEntry("clipShow.MediaBrowse.StartThumbnailBuild", se.Message);
            }
        }
      
        /// <summary>
        /// Helper to build the command bar using relatively big blocks indiscriminately of video content
        /// </summary>
        /// <param name="ShowVideoResources">True to use commands table, false to use browse commands</param>
        private void BuildCommandBar(bool ShowVideoResources)
        {
            if (ShowVideoResources)
            {
                ArrayListDataSet options = new ArrayListDataSet();
                options.Add(new CommandBarItem("Shuffle All", "shuffle and play all my media"));
                options.Add(new CommandBarItem("Settings", "view/change configuration settings"));    
                options.Add(new CommandBarItem("About", "about clipShow"));
                base.AddCommandBarItems(options);
            }
            else
            {
                ArrayListDataSet options = new ArrayListDataSet();
                options.Add(new CommandBarItem("Browse", "Browse my media"));
                options.Add(new CommandBarItem("About", "about clipShow"));
                base.AddCommandBarItems(options);
            }
        }
    

        /// <summary>
        /// Select timeline month and use current instance as container 
        /// for media play page (Since multiple months can be contained)
        /// </summary>
        public MediaPlayCodeBehind ResultPageWithChannelFromTimeline
        {
            get
            {
                // CurrentTileIndex has to point into the timeline tile list; a wrong view here
                // causes an invalid cast or an out-of-range index.
                PreviewChannelVItem item = 
                    (PreviewChannelVItem)TimelineMediaLibraryItems2[CurrentTileIndex];
               
                MediaPlayCodeBehind mpcb = new MediaPlayCodeBehind();   

                try
                {
                    // create channel where name == mediaPlayback playlist title
                    ClipCollection playlistChannel = new ClipCollection();

                    // set clip length for entire playlist; may be reset for individual clips later
                    playlistChannel.ClipLength = AppSettings.DefaultClipLength;
                  
                    playlistChannel.Name = item.SourceItem.Name;
                    playlistChannel.Items.Add(item.SourceItem);
                  
                    // create data source to use for viewing all items
                    ArrayListDataSet mmdOptions = new ArrayListDataSet();
                   
                    MediaListItem mediaListItem;

                    // now add all month items to the command bar and to the flat MediaListItem collection
                    foreach (MediaMetaData mmd in item.SourceItem.MediaItems)
                    {
                        mediaListItem = new MediaListItem();
                        mediaListItem.SourceItem = mmd;
                        mpcb.VideoMetaData3.Add(mediaListItem);
                        mmdOptions.Add(mmd);
                    }
                   
                    // set the media play page fields (fullscreen play)
                    mpcb.CurrentChannel = playlistChannel;

                    ArrayListDataSet channelOptions = new ArrayListDataSet();
                    channelOptions.Add(playlistChannel);
                    mpcb.ToplineChoices.Options = channelOptions;
                   
                    // custom title inserted in media play top line
                    // check for 1910's for year only
                    if (item.SourceItem.Name.StartsWith("1") || item.SourceItem.Name.StartsWith("2"))
                    {
                        mpcb.ClipSessionTitle =
                            String.Format("{0}", item.SourceItem.TimelineYear);    
                    }
                    else
                    {
                        mpcb.ClipSessionTitle =
                            String.Format("{0} {1}", MonthConvert(item.SourceItem.TimelineMonth),
                            item.SourceItem.TimelineYear);
                    }

                    // start play...
                    mpcb.PlayClip();                    
                }

                catch (SystemException se)
                {
                    ShowDialog("clipShow exception", se.Message, true);
                }
               
                return mpcb;

            }
        }

        /// <summary>
        /// Create clip channel from currently selected channel
        /// </summary>
        public MediaPlayCodeBehind ResultPageWithChannel
        {
            get
            {
                MediaPlayCodeBehind mpcb = new MediaPlayCodeBehind();

                // handle playlist creation
                if (CreatePlaylistMode.Equals(true))
                {
                    foreach (MediaMetaData mmd in this._myChosenContentItems.Options)
                    {
                        MediaListItem item = new MediaListItem();
                        item.SourceItem = mmd;
                        mpcb.VideoMetaData3.Add(item);
                    }

                    ClipCollection playlistChannel = new ClipCollection();

                    playlistChannel.ClipLength =
                        AppSettings.DefaultClipLength;

                    playlistChannel.Name = "playlist";

                    mpcb.CurrentChannel = playlistChannel;

                    ArrayListDataSet channelOptions = new ArrayListDataSet();
                    channelOptions.Add(playlistChannel);
                    mpcb.ToplineChoices.Options = channelOptions;
                    mpcb.ClipSessionTitle = "Custom Playlist";
                    mpcb.PlayClip();
                    return mpcb;
                }

                // linked items single item
                if (this.CurrentView.Equals(TileViewType.SingleMediaItem))
                {
                    if (LinkedPlaylistMode.Equals(true))
                    {
                        foreach (MediaMetaData mmd in this._myChosenContentItems.Options)
                        {
                            MediaListItem item = new MediaListItem();
                            item.SourceItem = mmd;
                            mpcb.VideoMetaData3.Add(item);
                        }


                        ClipCollection playlistChannel = new ClipCollection();

                        ArrayListDataSet channelOptions = new ArrayListDataSet();
                        channelOptions.Add(playlistChannel);
                        mpcb.ToplineChoices.Options = channelOptions;
                        mpcb.CurrentChannel = playlistChannel;
                        mpcb.ClipSessionTitle = "Linked";

                        mpcb.PlayClip();
                    }
                    else
                    {
                        // set backnavigation item
                        MediaListItem parentMedia =
                            (MediaListItem)this.VideoMetaData3[this.CurrentTileIndex];

                        // The current list is cleared before it is refilled with children, and
                        // that refilled list is then handed to the play page.
                        this.VideoMetaData3.Clear();

                        if (!BuildVideoChildren(parentMedia.MmdSourceItem, true, true))
                        {
                            // A MediaMetaData is added here, while the other paths add
                            // MediaListItem wrappers.
                            mpcb.VideoMetaData3.Add(parentMedia.MmdSourceItem);
                        }
                        else
                        {
                            mpcb.VideoMetaData3 = this.VideoMetaData3;                                
                            mpcb.ClipSessionTitle = String.Format("Linked media to '{0}'", 
                                parentMedia.MmdSourceItem.Title);
                        }
                 
                        ClipCollection playlistChannel = new ClipCollection();
                        // Linked playback plays whole clips instead of the default clip length.
                        playlistChannel.ClipLength = MediaClipLengths.All;

                        ArrayListDataSet channelOptions = new ArrayListDataSet();
                        channelOptions.Add(playlistChannel);
                        mpcb.ToplineChoices.Options = channelOptions;
                        mpcb.CurrentChannel = playlistChannel;

                        mpcb.PlayClip();
                    }
                }

                // clip collection from playlists
                else if (this.CurrentView.Equals(TileViewType.PlayLists))
                {
                    PreviewChannelVItem item =
                        (PreviewChannelVItem)this.PlaylistMediaLibraryItems2[this.CurrentTileIndex];

                    Storage sg = new Storage();
              
                    ClipCollection playlistChannel =
                        sg.GetClipCollection(item.SourceItem.MediaChannelUri);

                    // A saved playlist keeps all of its media in the first ClipItem of the
                    // collection.
                    ClipItem relatedItem = (ClipItem)playlistChannel.Items[0];

                    foreach (MediaMetaData mmd in relatedItem.MediaItems)
                    {
                        MediaListItem mmdItem = new MediaListItem();
                        mmdItem.SourceItem = mmd;
                        mpcb.VideoMetaData3.Add(mmdItem);
                    }
                  
                    ArrayListDataSet channelOptions = new ArrayListDataSet();
                    channelOptions.Add(playlistChannel);
                    mpcb.ToplineChoices.Options = channelOptions;
                    mpcb.CurrentChannel = playlistChannel;
                    mpcb.ClipSessionTitle = item.SourceItem.Name;

                    // start the media play session; default perClip display length
                    // will be added input setup.
                    mpcb.PlayClip();
                }

                else if (this.CurrentView.Equals(TileViewType.Snags))
                {
                    PreviewChannelVItem item =
                        (PreviewChannelVItem)this.SnagMediaLibraryItems2[this.CurrentTileIndex];

                    // create channel where name == mediaPlayback source name
                    ClipCollection viewChannel = new ClipCollection();
                    viewChannel.ClipLength = AppSettings.DefaultClipLength;

                    viewChannel.Name = item.SourceItem.Name;

                    viewChannel.Items.Add(item.SourceItem);
                  
                    // The "All snags" tile collects snags from every video; any other tile uses
                    // only the first item's snags.
                    if (item.SourceItem.Name.Equals("All snags"))
                    {
                        // use all snags from all playlists
                        mpcb.VideoMetaData3 = AddItems(MediaPlayCodeBehind.BuildChannelAllSnags());
                    }
                    else
                    {
                        // use only snags related to single video
                        MediaMetaData mmd = (MediaMetaData)item.SourceItem.MediaItems[0];
                        mpcb.VideoMetaData3 = AddItems(MediaPlayCodeBehind.BuildChannelFromSnags(mmd));
                    }

                    ArrayListDataSet channelOptions = new ArrayListDataSet();
                    channelOptions.Add(viewChannel);
                    mpcb.ToplineChoices.Options = channelOptions;
                    mpcb.CurrentChannel = viewChannel;
                    mpcb.ClipSessionTitle = item.SourceItem.Name;

                    // start the media play session; default perClip display length
                    // will be added input setup.
                    mpcb.PlayClip();
                }

                else if (this.CurrentView.Equals(TileViewType.MediaItems))
                {
                    try
                    {
                        PreviewChannelVItem item =
                            (PreviewChannelVItem)this.MediaLibraryItems2[this.CurrentTileIndex];


                        // create channel where name == mediaPlayback source name
                        ClipCollection viewChannel = new ClipCollection();
                       
                        viewChannel.ClipLength = AppSettings.DefaultClipLength;

                        viewChannel.Name = item.SourceItem.Name;
                        viewChannel.Items.Add(item.SourceItem);

                        // special case when choice was all
                        if (item.SourceItem.Keywords.Equals("ALL"))
                        {
                            foreach (ClipShowContent source in this.MediaLibraries.Options)
                            {
                                if (source.ContentSourceName.Equals(item.SourceItem.MediaChannelUri))
                                {
                                    foreach (MediaMetaData mmd in source.MediaItems)
                                    {
                                        MediaListItem mediaListItem = new MediaListItem();
                                        mediaListItem.SourceItem = mmd;
                                        mpcb.VideoMetaData3.Add(mediaListItem);
                                    }

                                    break;
                                }
                            }

                        }
                        else
                        {
                            mpcb.VideoMetaData3 = 
                                AddItems(MediaPlayCodeBehind.BuildChannelFromAll(item.SourceItem, this.MediaLibraries));
                        }

                        mpcb.CurrentChannel = viewChannel;

                        ArrayListDataSet channelOptions = new ArrayListDataSet();
                        channelOptions.Add(viewChannel);
                        // session wide...
                        mpcb.ToplineChoices.Options = channelOptions;
                        mpcb.ClipSessionTitle = item.SourceItem.Name;

                        // start the media play session; default perClip display length
                        // will be added in input setup...
                        mpcb.PlayClip();
                    }

                    catch (SystemException se)
                    {
                        ShowDialog("clipShow exception", se.Message, true);
                    }

                }

                return mpcb;
            }
        }

        /// <summary>
        /// HTML Script bool that indicates availability of library sources
        /// </summary>
        public bool CheckForLibraries
        {
            get { return this._haveLibraries; }     
        }

        /// <summary>
        /// Shows the missing playlist dialog and closes the application
        /// </summary>
        public static void Shutdown()
        {
            // The dialog closes itself after 30000 ms, and then the application is closed.
            AddInHost.Current.MediaCenterEnvironment.Dialog("You must first use the clipShow playlist creator to create a playlist.", "Missing playlist", DialogButtons.Ok, 30000, true);
            AddInHost.Current.ApplicationContext.CloseApplication();
        }

        /// <summary>
        /// Bool that indicates whether any tagged media exists in the libraries
        /// </summary>
        public bool TagsExist
        {
            get
            {
                // don't count auto playlists
                long count = 0;
                foreach (ClipShowContent media in MediaLibraries.Options)
                {
                    // Library entries named "my playlists" are skipped, as are "ALL" keyword
                    // buckets, so only real tags are counted.
                    if (!media.ContentSourceName.Equals("my playlists"))
                    {
                        foreach (ClipItem item in media.KeywordItems)
                        {
                            if (!item.Keywords.Equals("ALL"))
                             {
                                 count += item.Count;
                             }
                        }
                    }
                }

                return count > 0;
            }
        }

        /// <summary>
        /// Bool to set/retrieve linked items media play mode
        /// </summary>
        public bool LinkedPlaylistMode
        {
            set { this._linkedPlaylistMode = value; }
            get { return this._linkedPlaylistMode; }
        }

        /// <summary>
        /// Bool to set/retrieve command bar action visible/not visible HTML state;
        /// default is visible; note that individual videos being playlist set 
        /// generation will not be visible.
        /// </summary>
        public bool ShowVideoSource
        {
            get { return this._showVideoSources; }
        }

        /// <summary>
        /// HTML Script choice; chosen media items to play
        /// </summary>
        public Choice ChosenMediaItems
        {
            get { return this._myChosenContentItems; }
        }

        /// <summary>
        /// Select a tag related keyword and build a playable media list for linear 
        /// play like in snags; searches have to be "organized" differently for
        /// thumbnail vs. text views.
        /// </summary>
        public MediaPlayCodeBehind ResultPageWithChannelFromTag
        {
            get
            {
                PreviewChannelVItem item =
                    (PreviewChannelVItem)this.TagMediaLibraryItems2[this.CurrentTileIndex];

                // create channel where name == mediaPlayback source name
                ClipCollection viewChannel = new ClipCollection();
                viewChannel.ClipLength = AppSettings.DefaultClipLength;

                viewChannel.Name = item.SourceItem.Name;

                viewChannel.Items.Add(item.SourceItem);

                MediaPlayCodeBehind mpcb = new MediaPlayCodeBehind();

                // VideoMetaData3 == MediaPlay video items screening collection, not actual collection
                mpcb.VideoMetaData3 = AddItems(MediaPlayCodeBehind.BuildChannelFromAll(item.SourceItem, this.MediaLibraries));

                // set the media play page fields
                mpcb.CurrentChannel = viewChannel;

                ArrayListDataSet channelOptions = new ArrayListDataSet();
                channelOptions.Add(viewChannel);
                mpcb.ToplineChoices.Options = channelOptions;
                mpcb.ClipSessionTitle = item.SourceItem.Name;
                
                mpcb.PlayClip();
                return mpcb;
            }
        }

        /// <summary>
        /// Method for image hovering in treeview; allows user to enter single item of 
        /// collection selected and then flip through and see thumb-images for all collections.
        /// </summary>
        public Image FlipThumb
        {
            get
            {
                // The index is advanced before use, so each read returns the next entry;
                // BuildThumbList2 sets it to 1, so the first read shows entry 2.
                _thumbFlipIndex++;
                // Wraps to 1, not 0, because entry 0 is the Image fallback and the rest are path
                // strings. Example: with 4 entries the sequence is 2, 3, 1, 2, 3, 1.
                if (_thumbFlipIndex == _thumbFlips.Count)
                    _thumbFlipIndex = 1;
                try
                {
                    string url = BuildImagePath((string)_thumbFlips[_thumbFlipIndex]);
                    // A path that still resolves to a resource uri has no file to load, so the
                    // fallback image at index 0 is shown instead.
                    if (url.StartsWith("resx"))
                    {
                        return (Image)_thumbFlips[0];
                    }
                    return new Image(url);
                }
                catch
                {
                    return (Image) _thumbFlips[0];
                }
            }
        }

        /// <summary>
        /// Used in the about command/menu item to display version meta data for clipShow.
        /// </summary>
        public static string AboutText
        {
            get
            {
                // top header line, media module and version
                StringBuilder textBuilder = new StringBuilder();
                textBuilder.Append("clipShow version 1.0.1021 (Beta 3)");
                return textBuilder.ToString();
            }
        }

        /// <summary>
        /// Helper method for playlist building, to clear the items collected or built
        /// that compose the playlist.
        /// </summary>
        public void ClearList()
        {
            try
            {
                this._myChosenContentItems.Options.Clear();

                ArrayListDataSet options = new ArrayListDataSet();

                MediaMetaData temp = new MediaMetaData();
                // The glyph entry is the placeholder that the next AddMediaItem call removes.
                temp.Thumbnail = new Image("resx://ClipShow/ClipShow.Resources/clipShow_glyph");

                options.Add(temp);
                this._myChosenContentItems.Options = options;
                _firstItemIn = true;
                PlaylistChanged();
            }

            catch (SystemException se)
            {
                EventLog.WriteEntry("clipShow.ClearList", se.Message);
            }
        }

        /// <summary>
        /// Starts playlist creation process
        /// </summary>
        public void InitializeList()
        {
            CreatePlaylistMode = true;
            FillPlaceholder(new Image("resx://ClipShow/ClipShow.Resources/clipShow_glyph"));
            
        }

        /// <summary>
        /// Command for passed event function calls for HTML Script which reacts 
        /// when a playlist's enclosed items have changed.
        /// </summary>
        public Command ChangedPlaylist
        {
            get { return this._changedPlaylist; }
        }

        /// <summary>
        /// Bool that indicates whether playlist actions should occur.
        /// </summary>
        public bool VideosAdded
        {
            get { return ! _firstItemIn; }
        }

        /// <summary>
        /// Media play page after passing back a playlist build command, this
        /// starts a video save session whereby the chosen playable items during
        /// playlist build are saved to the server underyling it.
        /// </summary>
        public ChannelTextBox ResultPageToSave
        {
            get
            {
                ClipCollection playlistChannel = new ClipCollection();
                // A saved playlist is given a ninety-minute clip length, not the default.
                playlistChannel.ClipLength = MediaClipLengths.NinetyMinutes;
                playlistChannel.Name = "Clip Name";
                
                ClipItem clipItem = new ClipItem();

                // The "ALL" keyword and the "my playlists" name mark this as a saved playlist,
                // which TagsExist leaves out of its count.
                clipItem.Keywords = "ALL";
                clipItem.Name = "my playlists";

                // Options[0] is read for the thumbnail, so the list must not be empty; while only
                // the placeholder is present, that placeholder is what gets saved.
                MediaMetaData mmd = 
                    (MediaMetaData) this._myChosenContentItems.Options[0];

                clipItem.ThumbnailUrl = mmd.ThumbnailUrl;
                clipItem.Count = this._myChosenContentItems.Options.Count;

                foreach (MediaMetaData item in this._myChosenContentItems.Options)
                {
                    clipItem.MediaItems.Add(item);
                }

                playlistChannel.Items.Add(clipItem);

                ChannelTextBox ctb = new ChannelTextBox();
                ctb.SourceChannel = playlistChannel;
                ctb.ChannelItems = this._myChosenContentItems;

                return ctb;
            }
        }

        /// <summary>
        /// Playlist build helper method
        /// </summary>
        /// <param name="placeholder">A media image for background inidcating initializtion of playlist build session.</param>
        public void FillPlaceholder(Image placeholder)
        {
            // The placeholder is set only when there are no options yet; a list that already
            // exists is kept as it is.
            if (this._myChosenContentItems.Options == null)
            {
                ArrayListDataSet options = new ArrayListDataSet();

                MediaMetaData initialMmd = new MediaMetaData();
                initialMmd.Thumbnail = placeholder;
                options.Add(initialMmd);
                this._myChosenContentItems.Options = options;
            }
        }

        /// <summary>
        /// Playlist builder helper method
        /// </summary>
        public void AddAllMedia()
        {
            ArrayListDataSet newOptions = new ArrayListDataSet();

            foreach (MediaListItem mediaList in this.VideoMetaData3)
            {
                newOptions.Add(mediaList.SourceItem);
            }

            // The chosen list is replaced outright, so no placeholder is left in it.
            this._myChosenContentItems.Options = newOptions;
            _firstItemIn = false;
            PlaylistChanged();
        }

        /// <summary>
        /// Playlist build internal plumbing method
        /// </summary>
        /// <param name="itemToAdd"></param>
        public void AddMediaItem2(MediaListItem itemToAdd)
        {
            this._myChosenContentItems.Options.Add(itemToAdd.SourceItem);

            // remove initializing placeholder item since we have actual content now
            if (_firstItemIn)
            {
                _firstItemIn = false;
                // Same ordering as AddMediaItem: add first, then drop the placeholder at index 0,
                // so the list never holds zero items between the two steps.
                this._myChosenContentItems.Options.RemoveAt(0);
            }
            PlaylistChanged();
        }

        /// <summary>
        /// Playlist build internal plumbing method; handles playlist build by member
        /// property 'CurrentView'.
        /// </summary>
        /// <param name="itemToAdd"></param>
        public void AddMediaItem(ClipItem itemToAdd)
        {
            // topic view passes all info, since source url would vary...
            if (this.CurrentView.Equals(TileViewType.Topics))
            {
                string searchCriteria = itemToAdd.Keywords;
                
                foreach (ClipShowContent source in this.MediaLibraries.Options)
                {
                    foreach (MediaMetaData mmd in source.MediaItems)
                    {
                        // Items titled "N/A" are never added to the playlist.
                        if (! mmd.Title.Equals("N/A"))
                        {
                            // The keyword "ALL" adds every titled item without keyword matching.
                            if (searchCriteria.Equals("ALL"))
                            {
                                // set image to actual Thumbnail for all action
                                mmd.Thumbnail =
                                    new Image(
                                    BuildImagePath(mmd.ThumbnailUrl));
                                 
                                this._myChosenContentItems.Options.Add(mmd);
                            }
                            else
                            {
                                // check for matching topic in the multi-topic string ';delimited
                                string[] topicArray = searchCriteria.Split(';');

                                foreach (string c in topicArray)
                                {
                                    if (CheckForKeyword(mmd, c))
                                    {
                                        // skip members already included in the selected topic(s) 
                                        if (this._myChosenContentItems.Options.Contains(mmd))
                                        {
                                            break;
                                        }

                                        // set image to actual Thumbnail for individual topic cases
                                        mmd.Thumbnail =
                                            new Image(
                                            BuildImagePath(mmd.ThumbnailUrl));

                                        this._myChosenContentItems.Options.Add(mmd);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (this.CurrentView.Equals(TileViewType.Timeline))
            {
                foreach (MediaMetaData mmd in itemToAdd.MediaItems)
                {
                    // timeline view passes all info, since source url would vary...
                    mmd.Thumbnail =
                        new Image(
                        BuildImagePath(mmd.ThumbnailUrl));

                    this._myChosenContentItems.Options.Add(mmd);
                }
            }

            // playlist view
            else if (this.CurrentView.Equals(TileViewType.PlayLists))
            {
                 // create stored clip collection from saved playlist
                 Storage sg = new Storage();
              
                 ClipCollection playlistChannel =
                     sg.GetClipCollection(itemToAdd.MediaChannelUri);

                 ClipItem relatedItem = (ClipItem)playlistChannel.Items[0];

                 foreach (MediaMetaData mmd in relatedItem.MediaItems)
                 {
                     // set image to actual Thumbnail
                     mmd.Thumbnail =
                         new Image(
                         BuildImagePath(mmd.ThumbnailUrl));

                     // store individual MediaMetaData item...
                     this._myChosenContentItems.Options.Add(mmd);
                 }
            }

            // Snag cases
            else if (this.CurrentView.Equals(TileViewType.Snags))
            {
                // snag collection to "FROM" clause
                if (itemToAdd.Name.Equals("All snags"))
                {
                        Storage storage = new Storage();
                        ClipShowContent snagItems = storage.GetSnagCollection();

                        foreach (MediaMetaData bigMmd in snagItems.MediaItems)
                        {
                            // require new instance for MMD array list -> HTML creation causes error re: method call on MMD
                            foreach (SnagItem snag in bigMmd.SnagList)
                            {
                                // set big (parent) mmd fields that apply to snags all
                                MediaMetaData mmd = bigMmd.Clone();
                                mmd.Title = String.Format("{0} ({1})", bigMmd.Title, snag.SnagName);

                                // any individual user snags type thumbnails created?
                                if (System.IO.File.Exists(snag.ThumbnailUrl))
                                {
                                    mmd.Thumbnail =
                                        new Image(
                                        BuildImagePath(snag.ThumbnailUrl));
                                }
                                else
                                {
                                    mmd.Thumbnail =
                                        new Image(
                                        BuildImagePath(mmd.ThumbnailUrl));
                                }

                                mmd.SnagClipLength = snag.ClipLength;
                                mmd.SnagTimeSpan = snag.ItemTimeSpan.ToString();
                                mmd.IsSnagItem = true;

                                this._myChosenContentItems.Options.Add(mmd);
                            }
                        }
                }
                else
                {
                    // single snag item chosen - build name of collection to use for clip titles
                    MediaMetaData bigMmd = (MediaMetaData)itemToAdd.MediaItems[0];
                    string bigCommonTitle = bigMmd.Title; // temp for "bigMmd"

                    foreach (SnagItem snag in bigMmd.SnagList)
                    {
                        MediaMetaData mmd = bigMmd.Clone();
                        mmd.Title = String.Format("{0} ({1})", bigCommonTitle, snag.SnagName);

                        // any individual user snags type thumbnails created?
                        if (System.IO.File.Exists(snag.ThumbnailUrl))
                        {
                            mmd.Thumbnail =
                                new Image(
                                BuildImagePath(snag.ThumbnailUrl));
                        }
                        else
                        {
                            mmd.Thumbnail =
                                new Image(
                                BuildImagePath(mmd.ThumbnailUrl));
                        }

                        mmd.SnagClipLength = snag.ClipLength;
                        mmd.SnagTimeSpan = snag.ItemTimeSpan.ToString();
                        mmd.IsSnagItem = true;

                        this._myChosenContentItems.Options.Add(mmd);
                    }
                }
            }

            // view from collections or library tags...
            else if (this.CurrentView.Equals(TileViewType.MediaItems))
            {
                // choosing all collection or library?
                if (itemToAdd.Keywords.Equals("ALL"))
                {
                    foreach (ClipShowContent source in this.MediaLibraries.Options)
                    {
                        // content from a library or collection?
                        if (source.ContentSourceName.Equals(itemToAdd.MediaChannelUri))
                        {
                            foreach (MediaMetaData mmd in source.MediaItems)
                            {
                                // set image to actual Thumbnail for all action
                                mmd.Thumbnail =
                                    new Image(
                                    BuildImagePath(mmd.ThumbnailUrl));

                                this._myChosenContentItems.Options.Add(mmd);
                            }

                            break;
                        }
                    }
                }

                // only used when generating playlist from one tag thumbnails
                else
                {
                    string searchCriteria = itemToAdd.Keywords;

                    foreach (ClipShowContent source in this.MediaLibraries.Options)
                    {
                        foreach (MediaMetaData mmd in source.MediaItems)
                        {
                            if (!mmd.Title.Equals("N/A"))
                            {
                                if (searchCriteria.Equals("ALL"))
                                {
                                    // set image to actual Thumbnail for all action
                                    mmd.Thumbnail =
                                        new Image(
                                        BuildImagePath(mmd.ThumbnailUrl));

                                    this._myChosenContentItems.Options.Add(mmd);
                                }
                                else
                                {
                                    // check for matching topic in the multi-topic string ';delimited
                                    string[] topicArray = searchCriteria.Split(';');

                                    foreach (string c in topicArray)
                                    {
                                        if (CheckForKeyword(mmd, c))
                                        {
                                            // skip members already included in the selected topic(s) 
                                            if (this._myChosenContentItems.Options.Contains(mmd))
                                            {
                                                break;
                                            }

                                            // set image to actual Thumbnail for individual topic cases
                                            mmd.Thumbnail =
                                                new Image(
                                                BuildImagePath(mmd.ThumbnailUrl));

                                            this._myChosenContentItems.Options.Add(mmd);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // remove initializing placeholder item since we have actual content now
            if (_firstItemIn)
            {
                _firstItemIn = false;
                // The chosen item has just been appended, so index 0 is still the glyph
                // placeholder that ClearList, FillPlaceholder or RemoveMediaItem put there;
                // removing it only after the append keeps the list from being briefly empty.
                this._myChosenContentItems.Options.RemoveAt(0);
            }

            PlaylistChanged();
        }
        #endregion

        /// <summary>
        /// Shows the playlist's count and tells the page that its items have changed; a
        /// placeholder alone counts as no items.
        /// </summary>
        private void PlaylistChanged()
        {
            _playListMessage = String.Format("Playlist ({0})",
                VideosAdded ? _myChosenContentItems.Options.Count : 0);

            _changedPlaylist.Invoke();
        }

        public void RemoveMediaItem(int mediaIndex)
        {
           // While _firstItemIn is true the only entry is the placeholder, so nothing is removed;
           // the count check below then rebuilds a fresh placeholder list.
           if (! _firstItemIn)
            this._myChosenContentItems.Options.RemoveAt(mediaIndex);

            // if no other content add placeholder back
            if (this._myChosenContentItems.Options.Count.Equals(0))
            {
                ArrayListDataSet options = new ArrayListDataSet();

                MediaMetaData temp = new MediaMetaData();
                temp.Thumbnail = new Image("resx://ClipShow/ClipShow.Resources/clipShow_glyph");

                options.Add(temp);
                this._myChosenContentItems.Options = options;
                _firstItemIn = true;
            }
            PlaylistChanged();
        }

        public string PlaylistMessage
        {
            set { 
                _playListMessage = value;
            }

            get { return _playListMessage; }
        }    

        /// <summary>
        /// Helper method to build thumbnail flips for media hovering
        /// </summary>
        /// <param name="item">PreviewChannelVItem passed by HTML Binding</param>
        public void BuildThumbList2(PreviewChannelVItem item)
        {
              // Index 0 always holds the tile's own Image; every later entry is a thumbnail path
              // string, which FlipThumb relies on when casting.
              _thumbFlips.Clear();
              _thumbFlips.Add(item.SourceItem.Thumbnail);
              _thumbFlipIndex = 1;

              // avoid calls to file which would delay animation sequence for selecting large songs, etc. 
              // sources have already self-assigned potentially song urls a real url.
              if (this.CurrentView.Equals(TileViewType.Snags))
              {
                  // get list of snags from store
                  Storage storage = new Storage();
                  ClipShowContent snags = storage.GetSnagCollection();

                  if (item.SourceItem.Keywords.Equals("ALL"))
                  {
                      // get from snag collection
                      foreach (MediaMetaData mmd in snags.MediaItems)
                      {

                          // check for thumbs for individual snags
                          foreach (SnagItem snag in mmd.SnagList)
                          {
                              _thumbFlips.Add( snag.ThumbnailUrl);
                          }
                      }

                  }
                  else
                  {
                      // get only from single instance metadata collection in snags
                      foreach (MediaMetaData mmd in snags.MediaItems)
                      {
                          // The snag parent is matched by its title against the tile name, and
                          // only the first match is used.
                          if (item.SourceItem.Name.Equals(mmd.Title))
                          {
                              _thumbFlips.Add(mmd.ThumbnailUrl);

                              // check for thumbs for individual snags
                              foreach (SnagItem snag in mmd.SnagList)
                              {
                                  _thumbFlips.Add( snag.ThumbnailUrl);
                              }

                              break;
                          }
                      }
                  }
              }

              else if (this.CurrentView.Equals(TileViewType.PlayLists))
              // get or filter media metadata from all libraries
              {
                  Storage storage = new Storage();

                  foreach (ClipCollection collection in storage.GetMyCollections())
                  {
                      if (collection.Name.Equals(item.SourceItem.Name))
                      {
                          // Only the first ClipItem of the playlist whose name matches is read,
                          // since that is where saved playlists keep their media.
                          ClipItem relatedItem = (ClipItem)collection.Items[0];

                          foreach (MediaMetaData mmd in relatedItem.MediaItems) 
                          {
                              _thumbFlips.Add( mmd.ThumbnailUrl);
                          }

                          break;
                      }
                  }
              }

              else if (this.CurrentView.Equals(TileViewType.Timeline))
              // get or filter media metadata from all libraries
              {
                  // Timeline tiles already carry their month's items, so no storage lookup is
                  // made.
                  foreach (MediaMetaData mmd in item.SourceItem.MediaItems)
                  {
                      _thumbFlips.Add(mmd.ThumbnailUrl);
                  }
              }

              else if (this.CurrentView.Equals(TileViewType.MediaItems))
              // get or filter media metadata from all libraries
              {
                  string searchCriteria = item.SourceItem.Keywords;

                  foreach (ClipShowContent source in MediaLibraries.Options)
                  {
                      foreach (MediaMetaData mmd in source.MediaItems)
                      {
                          if (!mmd.Title.Equals("N/A"))
                          {
                              if (searchCriteria.Equals("ALL"))
                              {
                                  _thumbFlips.Add(mmd.ThumbnailUrl);
                              }
                              else
                              {
                                  // check for matching topic in the multi-topic string ';delimited
                                  string[] topicArray = searchCriteria.Split(';');

                                  // Keywords are ';'-delimited; the first matching keyword adds
                                  // the item and ends the inner loop.
                                  foreach (string c in topicArray)
                                  {
                                      if (CheckForKeyword(mmd, c))
                                      {
                                          // skip members already included in the selected topic(s) 
                                          if (_thumbFlips.Contains(mmd.ThumbnailUrl))
                                          {
                                              break;
                                          }

                                          _thumbFlips.Add(mmd.ThumbnailUrl);
                                          break;
                                      }
                                  }
                              }
                          }
                      }
                  }
              }
        }

    }


}
