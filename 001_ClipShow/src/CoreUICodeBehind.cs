/*
 * Backs the ClipShow Media Center pages with shared state: it loads media libraries, playlists and
 * snag collections from Storage, turns them into sorted tile lists, and tracks which screen area
 * and tile has focus. Markup binds to the Choice, list and Command properties; the Build methods
 * fill a list and then invoke the matching Show command so the bound view can react. The In*
 * methods record the focused area, index and source collection and then invoke UpdateStatusBar,
 * after which CurrentBrowseStatus reads those same fields to compose the status line.
 * BuildLibraryOptions must run before anything that walks MediaLibraries, since that Choice is
 * null until it is built. Settings are read from Storage at construction and written back by
 * SaveSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;

using Dalvatec.ClipShow;

namespace ClipShow
{
    /// <summary>
    /// Holds the browse state and the built tile lists for the pages that bind to it; several
    /// Choice fields stay null until their Add or Build method runs.
    /// </summary>
    public class CoreUICodeBehind: ModelItem
    {
        /// <summary>
        /// Returned by the static ApplicationName property.
        /// </summary>
        private const string APP_NAME = "clipShow";
        
        // internal commands
        private Command _updateStatusBar;
		/// <summary>
		/// Invoked by ProcessCommand only after LastCommandIndex is stored, so listeners read the
		/// clicked index from that property.
		/// </summary>
		private Command _commandBarClick;
        private Command _clippingOveride;
        /// <summary>
        /// Fired on every assignment to TextBoxValue.
        /// </summary>
        private Command _textBoxEnter;
        
        /// <summary>
        /// Each Show*Filter command is invoked once its tile list is filled; BuildMediaByFilter
        /// also stores it in _cachedTiles so a later request for the same view only re-invokes it.
        /// </summary>
        private Command _showTimelineFilter;
        private Command _showSnagFilter;
        private Command _showVisualTagFilter;
        private Command _showPlaylistFilter;
        private Command _showTagFilter;
        private Command _showSingleFilter;

        // UI Binding Options
        private Choice _commandBarItems;
		private Choice _myChannelTopics;
		/// <summary>
		/// Choice last passed to InChosenPlaylistTileArea or InToplineArea, or set through
		/// BrowseTiles; CurrentBrowseStatus indexes it for the playlist selection, preview and
		/// topline areas.
		/// </summary>
		private Choice _browseTiles;
        /// <summary>
        /// Rebuilt by BuildLibraryOptions and null before its first call.
        /// </summary>
        private Choice _myMediaLibraries;
        /// <summary>
        /// Tile choices for one library, filled by BuildMediaTopics.
        /// </summary>
        private Choice _myMediaContentItems;
        /// <summary>
        /// Set by AddMediaFilterItems or the MediaFilters setter.
        /// </summary>
        private Choice _myMediaFilters;
        private Command _hideSelections;

		//background program states
		private int _currentTopicIndex = -1;
		private int _currentFocusedVideoIndex = 0;
		/// <summary>
		/// Decides which branch of CurrentBrowseStatus builds the status text.
		/// </summary>
		private FocusAreas _currentFocusArea = FocusAreas.ToplineSelection;
		private int _currentMenuIndex = 0;
		private int _currentTileIndex = 0;
		private int _lastCommandIndex;
		/// <summary>
		/// Index into VideoMetaData3 of the clip shown in the video tile, read by the VideoTile
		/// status branch.
		/// </summary>
		internal int _currentShowingVideoIndex = 0;
        /// <summary>
        /// Set true by every read of CurrentBrowseStatus; RemoteTimerOn reports the opposite.
        /// </summary>
        private bool _remoteActivity = false;
        private bool _isInHidden = false; 
        /// <summary>
        /// When true, status texts say "add to playlist" instead of "watch", and some branches
        /// offer removal from the playlist instead.
        /// </summary>
        private bool _playlistCreation = false;
        /// <summary>
        /// Text passed to InMenuButton, returned unchanged while the button bar has focus.
        /// </summary>
        private string _buttonBarDescription;
        private TileViewType _currentView;
		private string _debugInfo = "";
        private string _textBoxValue = "";
        /// <summary>
        /// Library name last loaded into VideoMetaData3 for the single-item view; every other view
        /// clears it so that library is loaded again on the next request.
        /// </summary>
        private string _lastVideoSource;
        /// <summary>
        /// Maps a view type to the command that shows its already built tiles; BuildMediaByFilter
        /// checks it before rebuilding, and Dictionary.Add throws if a type is added twice.
        /// </summary>
        private Dictionary<TileViewType, Command> _cachedTiles = new Dictionary<TileViewType, Command>();
        /// <summary>
        /// Filtered media per library index, filled by the indexed PopulateMediaLibrary overload.
        /// </summary>
        private Dictionary<int, ArrayListDataSet> _cachedMediaItems = new Dictionary<int, ArrayListDataSet>();
        /// <summary>
        /// Replaced in the constructor by the settings read from Storage.
        /// </summary>
        private Dalvatec.ClipShow.Settings _settings = new Settings();
        /// <summary>
        /// _browseTiles3 and _browseTiles2 hold the collections the In* methods last received, one
        /// field per collection type, and CurrentBrowseStatus picks by focus area which one to
        /// index.
        /// </summary>
        private MediaList2 _browseTiles3 = null;
        private PreviewChannelItemList _browseTiles2 = null;
		/// <summary>
		/// Clip list used by the player views; BuildMediaByFilter refills it for a single library
		/// and ShuffleClips reorders it in place.
		/// </summary>
		private MediaList2 _wmvMetaDataV3 = new MediaList2();
        private PreviewChannelItemList _mySnagMediaContentVItems = new PreviewChannelItemList();
        private PreviewChannelItemList _myPlaylistMediaContentVItems = new PreviewChannelItemList();
        private PreviewChannelItemList _myTagMediaContentVItems = new PreviewChannelItemList();
        /// <summary>
        /// Maps each thumbnail URL already given to a playlist tile to its built image path;
        /// entries persist between calls, so later playlists get thumbnails not yet used.
        /// </summary>
        private Dictionary<string, string> _usedThumbs = new Dictionary<string, string>();
		private PreviewChannelItemList _myMediaVItems = new PreviewChannelItemList();
        private PreviewChannelItemList _myTimelineVItems = new PreviewChannelItemList();
       
        /// <summary>
        /// Creates the commands and the topic and content choices, then loads persisted settings;
        /// the command bar, library, filter and browse choices are left null for their own setup
        /// methods.
        /// </summary>
        public CoreUICodeBehind()
		{
            _myMediaContentItems = new Choice();
            _myChannelTopics = new Choice();
            _updateStatusBar = new Command();
            _commandBarClick = new Command();
            _textBoxEnter = new Command();
            _currentFocusArea = FocusAreas.ToplineSelection;
            _clippingOveride = new Command();
            _hideSelections = new Command();
            _showTimelineFilter = new Command();
            _showSnagFilter = new Command();
            _showVisualTagFilter = new Command();
            _showPlaylistFilter = new Command();
            _showTagFilter = new Command();
            _showSingleFilter = new Command();
            // A fresh Storage instance is used for each access here and elsewhere; the settings it
            // returns replace the default object from the field initializer.
            Storage db = new Storage();
            _settings = db.GetSettings();
		}

        public Settings AppSettings { get { return this._settings; } set { _settings = value; } }
        public FocusAreas CurrentFocusArea { get { return _currentFocusArea; } set { _currentFocusArea = value; } }
        public TileViewType CurrentView { get { return _currentView; } set { _currentView = value; } }
        
        public Command TextBoxCompleted { get { return _textBoxEnter; } }
        public string TextBoxValue { get 
        { 
            return _textBoxValue; 
        } 
        // Every assignment, even of the same text, first strips an RTF wrapper and then fires
        // TextBoxCompleted, so listeners always see the cleaned value.
        set 
        { 
            _textBoxValue = StripRTF(value);
            _textBoxEnter.Invoke();
        } 
        }
		
        public Command HideSelectionControls { get { return this._hideSelections; } }

        public Command ShowTimelineFilterItems { get { return this._showTimelineFilter; } }
        public Command ShowSnagFilterItems { get { return this._showSnagFilter; } }
        public Command ShowVisualTagFilterItems { get { return this._showVisualTagFilter; } }
        public Command ShowPlaylistFilterItems { get { return this._showPlaylistFilter; } }
        public Command ShowTagFilterItems { get { return this._showTagFilter; } }
        
        public Command ShowSingleFilterItems { get { return this._showSingleFilter; } }
		
        // Background state management
        public int CurrentTileIndex { get { return _currentTileIndex; } set { _currentTileIndex = value; } }
		public int LastCommandIndex  { get { return _lastCommandIndex; } set { _lastCommandIndex = value; } }
		public int CurrentToplineIndex { get { return _currentTopicIndex; } set { _currentTopicIndex = value; } }
		public int CurrentFocusVideoIndex { get { return _currentFocusedVideoIndex; } set { _currentFocusedVideoIndex = value; } }
		
        // Command definitions for parent and other items
        public Command UpdateStatusBar { get { return this._updateStatusBar; } }
		public Command ClipNotification { get { return this._clippingOveride; } }
        
        public Choice BrowseTiles { get { return this._browseTiles; } set { _browseTiles = value; } }
        public Choice CommandBarItems { get { return this._commandBarItems; } }
        public MediaList2 VideoMetaData3 { get { return _wmvMetaDataV3; } set { _wmvMetaDataV3 = value; } }
        public Choice ToplineChoices { get { return this._myChannelTopics; } }
        public static string ApplicationName { get { return CoreUICodeBehind.APP_NAME; } }
        public bool RemoteActivity  { get { return this._remoteActivity; } set { this._remoteActivity = value; } }
        /// <summary>
        /// Always the negation of RemoteActivity.
        /// </summary>
        public bool RemoteTimerOn { get { return !this._remoteActivity; } }
        public bool FlagHidden  { get { return this._isInHidden; } set { this._isInHidden = value; } }

        /// <summary>
        /// Returns display text with fallbacks: ItemDescription tries Description, then Title, then
        /// the Url's file name without extension; ItemTitle tries Title, then that file name. Any
        /// other descriptor, or any exception such as from a null field, leaves "Not available".
        /// Example: empty Title with Url "clips\beach.wmv" gives "beach".
        /// </summary>
        internal static string GetDescriptionText(MediaMetaData source, MetadataDescriptor target)
        {
            string retValue = "Not available";
            try
            {
                if (target.Equals(MetadataDescriptor.ItemDescription))
                {
                    if (source.Description.Length > 0)
                        retValue = source.Description;
                    else if (source.Title.Length > 0)
                        retValue = source.Title;
                    else
                        retValue = Path.GetFileNameWithoutExtension(source.Url);
                }

                if (target.Equals(MetadataDescriptor.ItemTitle))
                {
                    if (source.Title.Length > 0)
                        retValue = source.Title;
                    else
                        retValue = Path.GetFileNameWithoutExtension(source.Url);
                }
            }
            catch { }

            return retValue;
        }

        /// <summary>
        /// Each read creates a new, separate browse page.
        /// </summary>
        public static MediaBrowseCodeBehind ReturnNewBrowserPage
        { 
            get 
            { 
                return new MediaBrowseCodeBehind();
            } 
        }
        
        public bool CreatePlaylistMode { get { return _playlistCreation; } set { _playlistCreation = value; } }
        /// <summary>
        /// Status-bar text for the current focus. The first branch whose FocusAreas value matches
        /// returns; if none returns, the text is "ready". Each branch casts the item at the stored
        /// index of the collection the last In* call supplied.
        /// </summary>
        public string CurrentBrowseStatus
		{
			get
			{
				// playlistMessage prefixes most texts; e.g. in playlist mode a focused tag tile
				// named "beach" with 5 items reads "add to playlist clips tagged by 'beach' (5
				// items)".
				string playlistMessage = "watch";
                if (_playlistCreation)
                    playlistMessage = "add to playlist";
                // Reading the status counts as remote activity and clears the hidden flag, so even
                // a plain refresh has these side effects.
                RemoteActivity = true;
                FlagHidden = false;

                if (_currentFocusArea.Equals(FocusAreas.ButtonBar))
                {
                    return _buttonBarDescription;
                }
                if (_currentFocusArea.Equals(FocusAreas.VideoTile))
                {
                    // Uses the index of the clip being shown, not the focused one.
                    MediaListItem focusedItem = (MediaListItem)VideoMetaData3[_currentShowingVideoIndex];
                    return String.Format("watch '{0}' in full screen (click OK or hit Enter to return)", focusedItem.SourceItem.Title);
                }				
                if (_currentFocusArea.Equals(FocusAreas.LinkedTiles))
				{
					// Linked tiles index VideoMetaData3 with the tile index set by
					// InSingleMediaTileArea.
					MediaListItem focusedItem = (MediaListItem)VideoMetaData3[_currentTileIndex];
                    if(!_playlistCreation)
					    return String.Format("{0} '{1}' and create a playlist of linked media", playlistMessage, focusedItem.SourceItem.Title);
                    return String.Format("{0} '{1}'", playlistMessage, focusedItem.SourceItem.Title);
				}
                if (_currentFocusArea.Equals(FocusAreas.PlaylistSelectionTiles))
				{
					// Uses _currentFocusedVideoIndex, which InChosenPlaylistTileArea sets, rather
					// than the tile index.
					MediaMetaData focusedItem = (MediaMetaData)_browseTiles.Options[_currentFocusedVideoIndex];
                    if (_playlistCreation)
                        return String.Format("remove '{0}' from playlist", GetDescriptionText(focusedItem,MetadataDescriptor.ItemTitle));
					return GetDescriptionText(focusedItem,MetadataDescriptor.ItemTitle);
				}
                if (_currentFocusArea.Equals(FocusAreas.SnagTiles))
                {
                    PreviewChannelVItem chosenTile = (PreviewChannelVItem)_browseTiles2[_currentTileIndex];
                    // "ALL" is the keyword given to the combined "All snags" tile when snag tiles
                    // are built.
                    if (chosenTile.SourceItem.Keywords.Equals("ALL"))
                            return String.Format("{0} all snagged clips", playlistMessage);
                    return String.Format("{0} snagged clips from '{1}'", playlistMessage, chosenTile.SourceItem.Name);
				}
                if (_currentFocusArea.Equals(FocusAreas.TimelineTiles))
                {
                    PreviewChannelVItem chosenTile = (PreviewChannelVItem)_browseTiles2[_currentTileIndex];
                    // Year tiles are named with the year's digits while month tiles get a month
                    // label from MonthConvert, so a leading 1 or 2 marks a year tile; month tiles
                    // are described with month and year, e.g. month 3 of year Y reads "clips from
                    // March of Y".
                    if (chosenTile.SourceItem.Name.StartsWith("2") || chosenTile.SourceItem.Name.StartsWith("1"))
                        return String.Format("{0} clips from {1}",playlistMessage,chosenTile.SourceItem.Name);
                    return String.Format("{0} clips from {1} of {2}", playlistMessage, MonthConvert(chosenTile.SourceItem.TimelineMonth), chosenTile.SourceItem.TimelineYear);
                }
                if (_currentFocusArea.Equals(FocusAreas.TagTiles))
                {
                    PreviewChannelVItem chosenTile = (PreviewChannelVItem)_browseTiles2[_currentTileIndex];
                    return String.Format("{0} clips tagged by '{1}' ({2} items)", playlistMessage, chosenTile.SourceItem.Name, chosenTile.SourceItem.Count);
                }
                // Indexes the MediaList2 given to InChosenTileArea, again by
                // _currentFocusedVideoIndex.
                if (_currentFocusArea.Equals(FocusAreas.MediaPlayTiles))
				{
					MediaListItem focusedItem = (MediaListItem)_browseTiles3[_currentFocusedVideoIndex];
                    if (CreatePlaylistMode)
                        return String.Format("remove '{0}' from playlist", GetDescriptionText(focusedItem.SourceItem,MetadataDescriptor.ItemTitle));
					return String.Format("play '{0}'", GetDescriptionText(focusedItem.SourceItem,MetadataDescriptor.ItemTitle));
				}
                if (_currentFocusArea.Equals(FocusAreas.SelectionTiles))
                {
                    PreviewChannelVItem selectedPlaylist = (PreviewChannelVItem)_browseTiles2[_currentTileIndex];
                    return String.Format("{0} '{1}' playlist ({2} items)", playlistMessage, selectedPlaylist.SourceItem.Name, selectedPlaylist.SourceItem.Count);
                }
                if (_currentFocusArea.Equals(FocusAreas.PreviewTiles))
				{
                    // Items are told apart by full type-name string; a MediaMetaData item gives
                    // its title, otherwise _browseTiles2 at the same index is tried, and if
                    // neither matches control falls through to the later checks.
                    if(_browseTiles.Options[_currentTileIndex].GetType().ToString().Equals("Dalvatec.ClipShow.MediaMetaData"))
                    {
                        MediaMetaData focusedItem = (MediaMetaData)_browseTiles.Options[_currentTileIndex];
                        return GetDescriptionText(focusedItem, MetadataDescriptor.ItemTitle);
                    }
					// The type test on _browseTiles2 runs before the index check, so the index
					// must already be valid when this line is reached.
					if(_browseTiles2[_currentTileIndex].GetType().ToString().Equals("ClipShow.PreviewChannelVItem") && _currentTileIndex >= 0)
                    {
						PreviewChannelVItem selectedPlaylist = (PreviewChannelVItem)_browseTiles2[_currentTileIndex];
                        return String.Format("{0} '{1}' playlist",playlistMessage, selectedPlaylist.SourceItem.Name);
					}
				}
                if (_currentFocusArea.Equals(FocusAreas.ToplineSelection))
                {
                    // Topline entries can be filter items, topic tiles or whole libraries, each
                    // recognized by its full type name.
                    if (_browseTiles.Options[_currentTopicIndex].GetType().ToString().Equals("ClipShow.FilterBarItem"))
                    {
                        FilterBarItem focusedTopic = (FilterBarItem)_browseTiles.Options[_currentTopicIndex];
                        return  focusedTopic.FilterDescription;
                    }
                    if (_browseTiles.Options[_currentTopicIndex].GetType().ToString().Equals("ClipShow.PreviewChannelItem"))
                    {
						ClipItem focusedTopic = (ClipItem)_browseTiles.Options[_currentTopicIndex];
                        return String.Format("watch '{0}' clips ({1} items)", focusedTopic.Name, focusedTopic.Count);
					}
					if (_browseTiles.Options[_currentTopicIndex].GetType().ToString().Equals("Dalvatec.ClipShow.ClipShowContent"))
					{
						ClipShowContent focusedTopic = (ClipShowContent)_browseTiles.Options[_currentTopicIndex];
                        // The two named pseudo-libraries get fixed texts; any other library shows
                        // its number of keyword categories.
                        if (focusedTopic.ContentSourceName.Equals("my snags"))
                            return "browse your snagged clips";
                        if(focusedTopic.ContentSourceName.Equals("my playlists"))
                            return "browse your playlists";
						return String.Format("browse '{0}' playlist ({1} categories)", focusedTopic.ContentSourceName, focusedTopic.KeywordItems.Count);
					}
				}
                if (_currentFocusArea.Equals(FocusAreas.Debug))
				{
					return _debugInfo;
				}
                if (_currentFocusArea.Equals(FocusAreas.MenuBar))
                {
                    // Menu entries come from the command bar choice at _currentMenuIndex.
                    CommandBarItem focusedItem = (CommandBarItem)_commandBarItems.Options[_currentMenuIndex];
                    if (focusedItem.CommandName.Equals("Duration"))
                    {
                        // Shows the length the settings would switch to next, not the current one.
                        return string.Format("change current playback duration to {0}", AppSettings.NextClipLength);
                    }
                    // For these commands CommandDescription is a format string whose {0} becomes
                    // the title of the clip at CurrentFocusVideoIndex.
                    if (focusedItem.CommandName.Equals("Linked") || focusedItem.CommandName.Equals("Snag") || focusedItem.CommandName.Equals("Full"))
                    {
                        MediaListItem foundItem = (MediaListItem)VideoMetaData3[CurrentFocusVideoIndex];
                        return String.Format(focusedItem.CommandDescription, foundItem.SourceItem.Title);
                    }
                    return focusedItem.CommandDescription;
                }
                return "ready";
			}
		}

        public Choice MediaFilters { get { return this._myMediaFilters; } set{ _myMediaFilters = value; } }
        public Choice MediaLibraries { get { return this._myMediaLibraries; } }
        public Choice MediaLibraryItems { get { return this._myMediaContentItems; } }
        public PreviewChannelItemList MediaLibraryItems2 { get { return this._myMediaVItems; } }
        public PreviewChannelItemList TimelineMediaLibraryItems2 { get { return this._myTimelineVItems; } }
        public PreviewChannelItemList SnagMediaLibraryItems2 { get { return this._mySnagMediaContentVItems; } }
        public PreviewChannelItemList PlaylistMediaLibraryItems2 { get { return this._myPlaylistMediaContentVItems; } }
        public PreviewChannelItemList TagMediaLibraryItems2 { get { return this._myTagMediaContentVItems; } }

        // hooks for MediaExperience
        public Command CommandBarClicked { get { return this._commandBarClick; } }
        /// <summary>
        /// Returns the instance itself so markup can reach it through a property.
        /// </summary>
        public CoreUICodeBehind CoreUI{ get { return this; } }
        public int CurrentMenuIndex { get { return this._currentMenuIndex; } }
        public PageSession MySession { get{ return PageSession.Current; } }

        /// <summary>
        /// Case-sensitive ordinal substring test; true if Description, Title or Url contains the
        /// keyword. All three must be non-null, since Contains is called on each.
        /// </summary>
        internal static bool CheckForKeyword(MediaMetaData source, string keyword)
        {
            bool retValue = false;
            retValue = source.Description.Contains(keyword) || 
                  source.Title.Contains(keyword) || 
                  source.Url.Contains(keyword);
            return retValue;
        }

        /// <summary>
        /// Each read builds a new player page over every clip of every library, except those titled
        /// "N/A", in random order, and starts playback before returning it. MediaLibraries must
        /// already be built.
        /// </summary>
        public MediaPlayCodeBehind ResultPageAll
        {
            get
            {
                ClipCollection currentStream = new ClipCollection();
                currentStream.ClipLength = MediaClipLengths.ReallyLong;
                currentStream.Name = "All Video";

                ArrayListDataSet allClips = new ArrayListDataSet();
                foreach (ClipShowContent mediaLibrary in MediaLibraries.Options)
                {
                    foreach (MediaMetaData item in mediaLibrary.MediaItems)
                    {
                        if (!item.Title.Equals("N/A"))
                        {
                            allClips.Add(item);
                        }
                    }
                }
                // Casting Ticks to int keeps only its low 32 bits in the default unchecked
                // context, giving a time-based seed.
                Random generator = new Random((int)DateTime.Now.Ticks);
                RandomizeArrayListDataSet(allClips, generator);

                MediaPlayCodeBehind newPage = new MediaPlayCodeBehind();
                // The clips are wrapped as MediaListItem; the "All Video" collection becomes both
                // the page's channel and its only topline choice.
                newPage.VideoMetaData3 = AddItems(allClips);
                newPage.CurrentChannel = currentStream;

                ArrayListDataSet temp = new ArrayListDataSet();
                temp.Add(currentStream);
                newPage.ToplineChoices.Options = temp;
                newPage.PlayClip();
                return newPage;
            }
        }

        /// <summary>
        /// Wraps each MediaMetaData in a new MediaListItem, keeping order; every element of source
        /// must be a MediaMetaData or the foreach cast throws InvalidCastException.
        /// </summary>
        public static MediaList2 AddItems(ArrayListDataSet source)
        {
            MediaList2 retValue = new MediaList2();
            foreach(MediaMetaData item in source)
            {
                MediaListItem newItem = new MediaListItem();
                newItem.SourceItem = item;
                retValue.Add(newItem);
            }
            return retValue;
        }

		/// <summary>
		/// Shows an OK-only Media Center dialog; note the host call takes the message before the
		/// caption. Any exception from the call is swallowed.
		/// </summary>
		public void ShowDialog (string dialogCaption, string dialogMessage, bool isModal)
		{
            try
            { AddInHost.Current.MediaCenterEnvironment.Dialog(dialogMessage,
                                                              dialogCaption,
                                                              DialogButtons.Ok,
                                                              15000,
                                                              isModal);
            }
            catch { }
		}

        /// <summary>
        /// Shuffles VideoMetaData3 in place with a time-seeded generator.
        /// </summary>
        public void ShuffleClips()
        {
            Random generator = new Random((int)DateTime.Now.Ticks);
            RandomizeMediaList(VideoMetaData3, generator);
        }

        /// <summary>
        /// Fills MediaLibraryItems with tiles for the library at libraryIndex, chosen by name: "my
        /// snags" gives one tile per media item plus an "All snags" tile, "my playlists" gives one
        /// tile per stored collection, and any other library one tile per keyword item. All but the
        /// playlist branch sort with PciComparer.
        /// </summary>
        public void BuildMediaTopics(int libraryIndex)
        {
            ClipShowContent libraryItem = (ClipShowContent)MediaLibraries.Options[libraryIndex];
            if (libraryItem.ContentSourceName.Equals("my snags"))
            {
                ArrayListDataSet vSnagTiles = new ArrayListDataSet();
                long totalSnags = 0;
                foreach (MediaMetaData sourceItem in libraryItem.MediaItems)
                {
                    PreviewChannelItem vTile = new PreviewChannelItem();
                    // Each tile counts that item's snags and the running total feeds the combined
                    // tile, e.g. items with 2, 0 and 4 snags give tiles of 2, 0 and 4 and an "All
                    // snags" tile of 6.
                    vTile.Count = (long)sourceItem.SnagList.Count;
                    totalSnags += sourceItem.SnagList.Count;
                    vTile.Keywords = sourceItem.Title;
                    vTile.Thumbnail = new Image(BuildImagePath(sourceItem.ThumbnailUrl));
                    vTile.Name = sourceItem.Title;
                    vTile.MediaItems.Add(sourceItem);
                    vSnagTiles.Add(vTile);
                }
                PreviewChannelItem allSnagsTile = new PreviewChannelItem();
                allSnagsTile.Name = "All snags";
                // The library needs at least one media item, since the first one supplies the
                // combined tile's thumbnail.
                MediaMetaData firstSnag = (MediaMetaData)libraryItem.MediaItems[0];
                allSnagsTile.ThumbnailUrl = firstSnag.ThumbnailUrl;
                allSnagsTile.Count = totalSnags;
                allSnagsTile.Thumbnail = new Image(BuildImagePath(firstSnag.ThumbnailUrl));
                // This is the keyword CurrentBrowseStatus tests to describe the combined tile.
                allSnagsTile.Keywords = "ALL";
                allSnagsTile.MediaItems.Add(firstSnag);
                vSnagTiles.Add(allSnagsTile);

                IComparer vComparer = new PciComparer();
                vSnagTiles.Sort(vComparer);
                
                _myMediaContentItems.Options = vSnagTiles;
            }
            else if (!libraryItem.ContentSourceName.Equals("my playlists"))
            {
                ArrayListDataSet topics = new ArrayListDataSet();
                // Keyword categories map one to one onto topic tiles, carrying over count,
                // keywords, name and thumbnail.
                foreach (ClipItem item in libraryItem.KeywordItems)
                {
                    PreviewChannelItem vTopic = new PreviewChannelItem();
                    vTopic.Count = item.Count;
                    vTopic.Keywords = item.Keywords;
                    vTopic.Thumbnail = new Image(BuildImagePath(item.ThumbnailUrl));
                    vTopic.Name = item.Name;
                    topics.Add(vTopic);
                }
                IComparer vComparer = new PciComparer();
                topics.Sort(vComparer);
                _myMediaContentItems.Options = topics;
            }
            else
            {
                ArrayListDataSet topics = new ArrayListDataSet();
                Storage db = new Storage();
                foreach (ClipCollection item in db.GetMyCollections())
                {
                    PreviewChannelItem vTopic = new PreviewChannelItem();
                    // Count and keywords come from the collection's first item, so each stored
                    // collection needs at least one item.
                    ClipItem firstCollectionItem = (ClipItem)item.Items[0];
                    vTopic.Count = firstCollectionItem.Count;
                    vTopic.Keywords = firstCollectionItem.Keywords;
                    vTopic.MediaChannelUri = item.MediaSourceFilePath;
                    // Thumbnail chosen to differ from those already used by earlier playlist
                    // tiles.
                    vTopic.Thumbnail = new Image(GetUniqueThumbnail(item));
                    vTopic.Name = item.Name;
                    topics.Add(vTopic);
                }
                _myMediaContentItems.Options = topics;
            }
        }
        /// <summary>
        /// Picks a thumbnail path for a playlist tile. The very first call takes the first item's
        /// thumbnail and records it; later calls take the first item whose URL is not yet in
        /// _usedThumbs and record it, and if every URL is taken they reuse the first item's without
        /// recording. Example: two collections both starting with thumbnail A, the second also
        /// holding B, get A and then B.
        /// </summary>
        private string GetUniqueThumbnail(ClipCollection source)
        {
            string retValue = "";
            if (_usedThumbs.Count > 0)
            {
                Boolean foundUnusedThumb = false;
                foreach (ClipItem item in source.Items)
                {
                    if (!_usedThumbs.ContainsKey(item.ThumbnailUrl))
                    {
                        retValue = BuildImagePath(item.ThumbnailUrl);
                        _usedThumbs.Add(item.ThumbnailUrl, retValue);
                        foundUnusedThumb = true;
                        break;
                    }
                }
                if (!foundUnusedThumb)
                {
                    ClipItem firstCollectionItem = (ClipItem)source.Items[0];
                    retValue = BuildImagePath(firstCollectionItem.ThumbnailUrl);
                }
            }
            else
            {
                ClipItem firstCollectionItem = (ClipItem)source.Items[0];
                retValue = BuildImagePath(firstCollectionItem.ThumbnailUrl);
                _usedThumbs.Add(firstCollectionItem.ThumbnailUrl, retValue);
            }
            return retValue;       
        }
        
        /// <summary>
        /// Merges the keyword categories of every library except "my playlists" into one tag list,
        /// skipping "ALL"; tags with equal Keywords are combined by adding counts, keeping the
        /// first one's name and thumbnail. E.g. "beach" with 3 in one library and 2 in another
        /// gives one tile of 5. Only when at least one tag exists is the list published, shown and
        /// cached under Topics.
        /// </summary>
        public void BuildMediaTags()
        {
            ArrayListDataSet vTagTiles = new ArrayListDataSet();
            foreach(ClipShowContent info in MediaLibraries.Options)
            {
                if (!info.ContentSourceName.Equals("my playlists"))
                {
                    foreach (ClipItem source in info.KeywordItems)
                    {
                        if (!source.Keywords.Equals("ALL"))
                        {
                            bool foundItem = false;
                            foreach (PreviewChannelItem myItem in vTagTiles)
                            {
                                if (myItem.Keywords.Equals(source.Keywords))
                                {
                                    myItem.Count += source.Count;
                                    foundItem = true;
                                    break;
                                }
                            }
                            if (!foundItem)
                            {
                                PreviewChannelItem vTag = new PreviewChannelItem();
                                vTag.Count = source.Count;
                                vTag.Keywords = source.Keywords;
                                vTag.Thumbnail = new Image(BuildImagePath(source.ThumbnailUrl));
                                vTag.Name = source.Name;
                                vTagTiles.Add(vTag);
                            }
                        }
                    }
                }
            }
            if (vTagTiles.Count > 0)
            {
                IComparer vComparer = new PciComparer();
                vTagTiles.Sort(vComparer);
                TagMediaLibraryItems2.Source = vTagTiles;
                
                this._showTagFilter.Invoke();
                // BuildMediaByFilter checks _cachedTiles for Topics before calling here, so along
                // that path this key is added only once.
                _cachedTiles.Add(TileViewType.Topics, this._showTagFilter);
            }
        }

        /// <summary>
        /// Switches the browse view to the filter's type, reusing built tiles where possible. In
        /// order: same view with a non-empty cache does nothing; a cached type re-invokes its show
        /// command; a single-item filter for a new library reloads VideoMetaData3; otherwise the
        /// tiles for Snags, PlayLists, Timeline, MediaItems or Topics are built, their show command
        /// cached and invoked.
        /// </summary>
        public void BuildMediaByFilter(FilterBarItem source)
        {
            // Don't rebuild the page unless the user is requesting something different
            // and that we have a saved result
            if (source.FilterType.Equals(CurrentView) && !CurrentView.Equals(TileViewType.SingleMediaItem) && this._cachedTiles.Count > 0)
            {
                return;
            }

            // Cached views only switch CurrentView and re-fire the stored command; their lists
            // keep the content they were built with.
            if (this._cachedTiles.ContainsKey(source.FilterType))
            {
                CurrentView = source.FilterType;
                this._cachedTiles[source.FilterType].Invoke();
                return;
            }

            // A single-item filter naming the library already loaded falls to the else branch,
            // where no type test matches, so nothing changes. Single-item views are never entered
            // into _cachedTiles.
            if (source.FilterType.Equals(TileViewType.SingleMediaItem) && !source.FilterName.Equals(_lastVideoSource))
            {
                Storage db = new Storage();
                CurrentView = TileViewType.SingleMediaItem;
 
                foreach(ClipShowContent content in db.GetMediaLibraries())
                {
                    if (source.FilterName.Equals(content.ContentSourceName))
                    {
                        // Sorts the library's items with MediaComparer before they replace the
                        // contents of VideoMetaData3.
                        IComparer vComparer = new MediaComparer();
                        content.MediaItems.Sort(vComparer);
                        VideoMetaData3.Clear();
                        foreach (MediaMetaData item in content.MediaItems)
                        {
                            MediaListItem mItem = new MediaListItem(item);
                            VideoMetaData3.Add(mItem);
                        }
                        break;
                    }
                }
                // Recorded even when no library by that name was found, in which case
                // VideoMetaData3 keeps its previous contents.
                _lastVideoSource = source.FilterName;
                _showSingleFilter.Invoke();
            }
            else
            {
                if (source.FilterType.Equals(TileViewType.Snags))
                {
                    // Clearing the last source lets a later single-item request for the same
                    // library load it again.
                    _lastVideoSource = "";
                    Storage db = new Storage();
                    CurrentView = TileViewType.Snags;
                    ArrayListDataSet vSnagTiles = new ArrayListDataSet();
                    // Read fresh from Storage rather than from MediaLibraries; it must hold at
                    // least one item for the "All snags" tile below.
                    ClipShowContent snagCollection = db.GetSnagCollection();
                    long totalSnags = 0; 
                    foreach (MediaMetaData sourceItem in snagCollection.MediaItems)
                    {
                        PreviewChannelItem vTile = new PreviewChannelItem();
                        vTile.Count = (long)sourceItem.SnagList.Count;
                        totalSnags += sourceItem.SnagList.Count;
                        vTile.Keywords = sourceItem.Title;
                        vTile.Thumbnail = new Image(BuildImagePath(sourceItem.ThumbnailUrl));
                        vTile.Name = sourceItem.Title;
                        vTile.MediaItems.Add(sourceItem);
                        vSnagTiles.Add(vTile);
                    }
                    PreviewChannelItem allSnagsTile = new PreviewChannelItem();
                    allSnagsTile.Name = "All snags";
                    MediaMetaData firstSnag = (MediaMetaData)snagCollection.MediaItems[0];
                    allSnagsTile.ThumbnailUrl = firstSnag.ThumbnailUrl;
                    allSnagsTile.Count = totalSnags;
                    allSnagsTile.Thumbnail = new Image(BuildImagePath(firstSnag.ThumbnailUrl));
                    allSnagsTile.Keywords = "ALL";
                    allSnagsTile.MediaItems.Add(firstSnag);
                    vSnagTiles.Add(allSnagsTile);

                    IComparer vComparer = new PciComparer();
                    vSnagTiles.Sort(vComparer);
                    _mySnagMediaContentVItems.Source = vSnagTiles;
                    _cachedTiles.Add(source.FilterType, this._showSnagFilter);
                    this._showSnagFilter.Invoke();
                }

                if (source.FilterType.Equals(TileViewType.PlayLists))
                {
                    _lastVideoSource = "";
                    CurrentView = TileViewType.PlayLists;
                    ArrayListDataSet playlists = new ArrayListDataSet();
                    Storage db = new Storage();
                    // Same per-collection tile building as the playlist branch of
                    // BuildMediaTopics, but here the list is sorted and cached.
                    foreach (ClipCollection item in db.GetMyCollections())
                    {
                        PreviewChannelItem vTopic = new PreviewChannelItem();
                        ClipItem firstCollectionItem = (ClipItem)item.Items[0];
                        vTopic.Count = firstCollectionItem.Count;
                        vTopic.Keywords = firstCollectionItem.Keywords;
                        vTopic.MediaChannelUri = item.MediaSourceFilePath;
                        vTopic.Thumbnail = new Image(GetUniqueThumbnail(item));
                        vTopic.Name = item.Name;
                        playlists.Add(vTopic);
                    }
                    IComparer vComparer = new PciComparer();
                    playlists.Sort(vComparer);
                    _myPlaylistMediaContentVItems.Source = playlists;
                    _cachedTiles.Add(source.FilterType, this._showPlaylistFilter);
                    this._showPlaylistFilter.Invoke();
                }

                if (source.FilterType.Equals(TileViewType.Timeline))
                {
                    _lastVideoSource = "";
                    CurrentView = TileViewType.Timeline;
                    Storage db = new Storage();
                    ArrayListDataSet timelineChoices = new ArrayListDataSet();
                    
                    // Build a 2D Dictionary which records Month, Year, then fills in MediaMetaData
                    Dictionary<string, TimelineMetaData> timelineFilter = new Dictionary<string,TimelineMetaData>();
                    foreach(ClipShowContent content in db.GetMediaLibraries())
                    {
                        foreach(MediaMetaData media in content.MediaItems)
                        {
                            string monthMarker = String.Format("{0}:{1}", media.CreationDateTime.Year,media.CreationDateTime.Month);
                            string yearMarker = media.CreationDateTime.Year.ToString();
                            // Check to see if there's already an entry
                            if (!timelineFilter.ContainsKey(monthMarker))
                            {
                                TimelineMetaData months = new TimelineMetaData();
                                months.MediaMonth = media.CreationDateTime.Month;
                                months.MediaYear = media.CreationDateTime.Year;
                                months.TimelineMediaItems.Add(media);
                                timelineFilter.Add(monthMarker, months);
                            }
                            else
                            {
                                TimelineMetaData months = timelineFilter[monthMarker];
                                months.TimelineMediaItems.Add(media);
                            }
                            // Do it twice for YEAR
                            // Check to see if there's already an entry
                            if (!timelineFilter.ContainsKey(yearMarker))
                            {
                                TimelineMetaData months = new TimelineMetaData();
                                // Month 0 marks a year entry; MonthConvert(0) returns an empty
                                // string.
                                months.MediaMonth = 0;
                                months.MediaYear = media.CreationDateTime.Year;
                                months.TimelineMediaItems.Add(media);
                                timelineFilter.Add(yearMarker, months);
                            }
                            else
                            {
                                TimelineMetaData months = timelineFilter[yearMarker];
                                months.TimelineMediaItems.Add(media);
                            }

                        }
                    }

                    // Create a view
                    foreach(string times in timelineFilter.Keys)
                    {
                        PreviewChannelItem newItem = new PreviewChannelItem();
                        string names = "";
                        // Keys with a colon are month entries labelled by month, the rest are year
                        // entries labelled by the year digits, which the timeline status text
                        // relies on.
                        if (times.Contains(":"))
                        {
                            names = String.Format("{0}", MonthConvert(timelineFilter[times].MediaMonth));
                        }
                        else
                            names = timelineFilter[times].MediaYear.ToString();
                        
                        newItem.Name = names;
                        newItem.TimelineMonth = timelineFilter[times].MediaMonth;
                        newItem.TimelineYear = timelineFilter[times].MediaYear;
                        // Every entry got a clip when it was created, so index 0 always exists.
                        MediaMetaData firstCollectionItem = (MediaMetaData)timelineFilter[times].TimelineMediaItems[0];
                        newItem.MediaItems.AddRange(timelineFilter[times].TimelineMediaItems);
                        newItem.ThumbnailUrl = firstCollectionItem.ThumbnailUrl;
                        newItem.Count = timelineFilter[times].TimelineMediaItems.Count;
                        timelineChoices.Add(newItem);
                    }

                    // Timeline tiles are ordered by PciTimelineComparer rather than PciComparer.
                    IComparer vComparer = new PciTimelineComparer();
                    timelineChoices.Sort(vComparer);
                    _myTimelineVItems.Source = timelineChoices;
                    this._cachedTiles.Add(source.FilterType, this._showTimelineFilter);
                    this._showTimelineFilter.Invoke();
                }

                if (source.FilterType.Equals(TileViewType.MediaItems))
                {
                    _lastVideoSource = "";
                    CurrentView = TileViewType.MediaItems;
                    ArrayListDataSet mediaTargets = new ArrayListDataSet();
                    // Tiles come from the already built MediaLibraries, skipping the playlist
                    // pseudo-library, so BuildLibraryOptions must have run.
                    foreach (ClipShowContent content in this.MediaLibraries.Options)
                    {
                        // Media items are actually keywords so we should iterate on that as well
                        if (!content.ContentSourceName.Equals("my playlists"))
                        {
                            foreach (ClipItem item in content.KeywordItems)
                            {
                                PreviewChannelItem newTag = new PreviewChannelItem();
                                // The "ALL" category becomes a library-wide tile whose
                                // MediaChannelUri carries the library name.
                                if (item.Keywords.Equals("ALL"))
                                {
                                    newTag.Name = String.Format("All media in {0}", content.ContentSourceName);
                                    newTag.MediaChannelUri = content.ContentSourceName;
                                }
                                else
                                {
                                    newTag.Name = item.Name;
                                }

                                newTag.Count = item.Count;
                                newTag.Keywords = item.Keywords;
                                newTag.ThumbnailUrl = item.ThumbnailUrl;
                                mediaTargets.Add(newTag);
                            }
                        }
                    }
                    IComparer vComparer = new PciComparer();
                    mediaTargets.Sort(vComparer);
                    _myMediaVItems.Source = mediaTargets;
                    this._showVisualTagFilter.Invoke();
                    _cachedTiles.Add(source.FilterType, this._showVisualTagFilter);
                }
                if (source.FilterType.Equals(TileViewType.Topics))
                {
                    _lastVideoSource = "";
                    CurrentView = TileViewType.Topics;
                    // BuildMediaTags publishes, shows and caches the tag tiles itself, and does
                    // none of that when no tags are found.
                    this.BuildMediaTags();
                }
            }
        }

        /// <summary>
        /// Replaces MediaLibraries with a new Choice: stored libraries in order, then a "my
        /// playlists" entry if requested and any collection exists, then the snag collection if
        /// requested and non-empty. With no stored libraries the list holds one empty
        /// ClipShowContent, so the Choice is never empty, and neither extra entry is added.
        /// </summary>
        public void BuildLibraryOptions(bool includeChannels, bool includeSnags)
		{
			_myMediaLibraries = new Choice();
			ArrayListDataSet topics = new ArrayListDataSet();
			Storage db = new Storage();
			ArrayList libraries = db.GetMediaLibraries();
            if (libraries.Count > 0)
            {
                foreach (ClipShowContent library in libraries)
                {
                    topics.Add(library);
                }
                if (includeChannels && db.GetMyCollections().Count > 0)
                {
                    ClipShowContent addChannels = new ClipShowContent();
                    // This name is what BuildMediaTopics, BuildMediaTags, BuildMediaByFilter and
                    // the topline status text test for.
                    addChannels.ContentSourceName = "my playlists";
                    topics.Add(addChannels);
                }
                if (includeSnags && db.GetSnagCollection().MediaItems.Count > 0)
                {
                    topics.Add(db.GetSnagCollection());

                }
            }
            else
            {
                topics.Add(new ClipShowContent());
            }
			_myMediaLibraries.Options = topics;
		}

		/// <summary>
		/// Each call swaps in a new Choice over the given list rather than updating the previous
		/// one.
		/// </summary>
		public void AddCommandBarItems(ArrayListDataSet source)
		{
			_commandBarItems = new Choice();
			_commandBarItems.Options = source;
		}

        public void AddMediaFilterItems(ArrayListDataSet source)
        {
            this._myMediaFilters = new Choice();
            _myMediaFilters.Options = source;
        }

		/// <summary>
		/// Sets the transport play rate to 0 and ignores any failure; the finally block saves
		/// settings whether or not that worked.
		/// </summary>
		public void StopPlayback ()
		{
            try
            {
                AddInHost.Current.MediaCenterEnvironment.MediaExperience.Transport.PlayRate = 0;
            }
            catch { }
            finally
            { 
                SaveSettings();
            }
		}

        /// <summary>
        /// Writes the current settings through Storage. A SystemException is logged to the event
        /// log under "clipShow.SaveSettings" and shown in a modal dialog; other exception types
        /// propagate.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                Storage db = new Storage();
                db.PersistSettings(_settings);
            }
            catch (SystemException ex)
            {
                EventLog.WriteEntry("clipShow.SaveSettings", ex.Message);
                ShowDialog("Exception saving settings", ex.Message, true);
            }
        }

		/// <summary>
		/// Only the focus area changes; the status text then uses _currentShowingVideoIndex.
		/// </summary>
		public void InVideoArea()
		{
			this._currentFocusArea = FocusAreas.VideoTile;
			this._updateStatusBar.Invoke();
		}

        /// <summary>
        /// The In* methods share one pattern: store the focused index and source collection in the
        /// fields CurrentBrowseStatus reads for that area, set the area, then fire UpdateStatusBar
        /// so the status is read again. The stores must precede the invoke.
        /// </summary>
        public void InChosenTimelineTileArea2(int tileIndex, PreviewChannelItemList sourceTiles)
        {
            _currentTileIndex = tileIndex;
            _currentFocusArea = FocusAreas.TimelineTiles;
            _browseTiles2 = sourceTiles;
            _updateStatusBar.Invoke();
        }
        /// <summary>
        /// Wraps the Choice's options in a new PreviewChannelItemList; the options must be an
        /// ArrayListDataSet or the cast throws.
        /// </summary>
        public void InChosenTimelineTileArea(int tileIndex, Choice sourceTiles)
        {
            _currentTileIndex = tileIndex;
            _currentFocusArea = FocusAreas.TimelineTiles;
            _browseTiles2 = new PreviewChannelItemList();
            _browseTiles2.Source = (ArrayListDataSet)sourceTiles.Options;
            _updateStatusBar.Invoke();
        }
        /// <summary>
        /// Stores the index in _currentFocusedVideoIndex, which the PlaylistSelectionTiles status
        /// branch reads.
        /// </summary>
        public void InChosenPlaylistTileArea(int tileIndex, Choice sourceTiles)
        {
            _currentFocusedVideoIndex = tileIndex;
            _currentFocusArea = FocusAreas.PlaylistSelectionTiles;
            _browseTiles = sourceTiles;
            _updateStatusBar.Invoke();
        }

        /// <summary>
        /// The index addresses the given MediaList2, read by the MediaPlayTiles status branch.
        /// </summary>
        public void InChosenTileArea(int tileIndex, MediaList2 sourceTiles)
        {
            _currentFocusedVideoIndex = tileIndex;
            _currentFocusArea = FocusAreas.MediaPlayTiles;
            _browseTiles3 = sourceTiles;
            _updateStatusBar.Invoke();
        }

        /// <summary>
        /// Linked tiles are read from VideoMetaData3, so only the index is stored.
        /// </summary>
        public void InSingleMediaTileArea(int tileIndex)
        {
            _currentTileIndex = tileIndex;
            _currentFocusArea = FocusAreas.LinkedTiles;
            _updateStatusBar.Invoke();
        }
        /// <summary>
        /// Choice variant of InTagTileArea2, with the same ArrayListDataSet cast rule as the
        /// timeline version.
        /// </summary>
        public void InTagTileArea(int tileIndex, Choice sourceTiles)
        {
            _currentTileIndex = tileIndex;
            _currentFocusArea = FocusAreas.TagTiles;
            _browseTiles2 = new PreviewChannelItemList();
            _browseTiles2.Source = (ArrayListDataSet)sourceTiles.Options;
            _updateStatusBar.Invoke();
        }
        public void InTagTileArea2(int tileIndex, PreviewChannelItemList sourceTiles)
        {
            _currentTileIndex = tileIndex;
            _currentFocusArea = FocusAreas.TagTiles;
            _browseTiles2 = sourceTiles;
            _updateStatusBar.Invoke();
        }

        public void InSnagTileArea(int tileIndex, PreviewChannelItemList sourceTiles)
        {
            _currentTileIndex = tileIndex;
            _currentFocusArea = FocusAreas.SnagTiles;
            _browseTiles2 = sourceTiles;
            _updateStatusBar.Invoke();
        }

        public void InPlaylistTileArea(int tileIndex, PreviewChannelItemList sourceTiles)
        {
            _currentTileIndex = tileIndex;
            _currentFocusArea = FocusAreas.SelectionTiles;
            _browseTiles2 = sourceTiles;
            _updateStatusBar.Invoke();
        }

        /// <summary>
        /// Topic index and Choice are both read by the ToplineSelection status branch.
        /// </summary>
        public void InToplineArea(int topicIndex, Choice sourceTiles)
		{
			this._currentTopicIndex = topicIndex;
			this._currentFocusArea = FocusAreas.ToplineSelection;
			this._browseTiles = sourceTiles;
			this._updateStatusBar.Invoke();
		}

        /// <summary>
        /// The menu index selects the CommandBarItem whose description the status shows.
        /// </summary>
        public void InMenuBar(int menuIndex)
        {
            this._currentMenuIndex = menuIndex;
            this._currentFocusArea = FocusAreas.MenuBar;
            this._updateStatusBar.Invoke();
        }

        /// <summary>
        /// The given description is shown verbatim while the button bar has focus.
        /// </summary>
        public void InMenuButton(string description)
        {
            this._currentFocusArea = FocusAreas.ButtonBar;
            this._buttonBarDescription = description;
            this._updateStatusBar.Invoke();
        }

		/// <summary>
		/// The index is stored before the command fires so CommandBarClicked handlers can read
		/// LastCommandIndex.
		/// </summary>
		public void ProcessCommand (int commandIndex)
		{
			_lastCommandIndex = commandIndex;
			_commandBarClick.Invoke();
		}

        /// <summary>
        /// Visits each position once and swaps it with a random position anywhere in the list,
        /// possibly itself; a null list is ignored.
        /// </summary>
        internal static void RandomizeMediaList(MediaList2 arrayList, Random random)
        {
            if (arrayList == null)
                return;
            int arraySize = arrayList.Count;
            for (int index = 0; index < arraySize; index++)
            {
                MediaListItem temp = (MediaListItem)arrayList[index];
                int otherIndex = random.Next(arraySize);
                arrayList[index] = arrayList[otherIndex];
                arrayList[otherIndex] = temp;
            }
        }
        /// <summary>
        /// Moves each position's item to a random place: after RemoveAt the list holds arraySize-1
        /// items, so random.Next(arraySize) yields 0 to arraySize-1, each a valid Insert index, the
        /// largest meaning the end. The count is unchanged.
        /// </summary>
        internal static void RandomizeArrayListDataSet(ArrayListDataSet arrayList, Random random)
        {
            if (arrayList == null)
                return;

            int arraySize = arrayList.Count;
            for (int index = 0; index < arraySize; index++)
            {
                object temp = arrayList[index];
                arrayList.RemoveAt(index);
                arrayList.Insert(random.Next(arraySize), temp);
            }
        }

        internal static string BuildImagePath(string sourceUrl)
        {
            if (sourceUrl.StartsWith("http"))
                return sourceUrl;

            if (File.Exists(sourceUrl))
                return String.Format("file://{0}", sourceUrl);
            return "resx://ClipShow/ClipShow.Resources/clipShow_glyph";

        }

        /// <summary>
        /// Removes the five-character "{\rtf" prefix and the final character, then trims; e.g.
        /// "{\rtf hello}" becomes "hello". Text without that prefix is returned unchanged.
        /// </summary>
        private static string StripRTF(string source)
        {
            if (source.StartsWith(@"{\rtf"))
            {
                string scrubbedText = source.Remove(0, 5);
                return scrubbedText.Substring(0, scrubbedText.Length - 1).Trim();
            }
            return source;
        }

        /// <summary>
        /// Collects the items of every library except those titled "N/A", building each one's
        /// Thumbnail image on the way; an item that throws is skipped rather than stopping the
        /// loop.
        /// </summary>
        internal ArrayListDataSet PopulateMediaLibrary()
        {
            ArrayListDataSet mediaItems = new ArrayListDataSet();
            foreach (ClipShowContent library in this.MediaLibraries.Options)
            {
                ArrayList libraryItems = library.MediaItems;

                foreach (MediaMetaData item in libraryItems)
                {
                    try
                    {
                        if (!item.Title.Equals("N/A"))
                        {
                            item.Thumbnail = new Image(BuildImagePath(item.ThumbnailUrl));
                            mediaItems.Add(item);
                        }
                    }
                    catch { }
                }
            }
            return mediaItems;
		}

        /// <summary>
        /// Returns the filtered items of one library, computing them once per index and serving the
        /// cached set afterwards; the cache is keyed by index alone. Unlike the other overload it
        /// builds no thumbnails.
        /// </summary>
        private ArrayListDataSet PopulateMediaLibrary(int libraryIndex)
        {
            if (_cachedMediaItems.ContainsKey(libraryIndex))
            {
                return _cachedMediaItems[libraryIndex];
            }

            ClipShowContent library = (ClipShowContent)MediaLibraries.Options[libraryIndex];
            ArrayList libraryItems = library.MediaItems;
            ArrayListDataSet mediaItems = new ArrayListDataSet();
            foreach (MediaMetaData item in libraryItems)
            {
                if (!item.Title.Equals("N/A"))
                {
                    mediaItems.Add(item);
                }
            }
            _cachedMediaItems.Add(libraryIndex, mediaItems);
            return mediaItems;
        }

        /// <summary>
        /// Maps 1 to 12 to short month labels, some abbreviated and some full; any other value,
        /// including the 0 of timeline year entries, gives an empty string.
        /// </summary>
        internal static string MonthConvert(int Month)
        {
            switch (Month)
            {
                case 1:
                    return "Jan";
                case 2:
                    return "Feb";
                case 3:
                    return "March";
                case 4:
                    return "April";
                case 5:
                    return "May";
                case 6:
                    return "June";
                case 7:
                    return "July";
                case 8:
                    return "Aug";
                case 9:
                    return "Sept";
                case 10:
                    return "Oct";
                case 11:
                    return "Nov";
                case 12:
                    return "Dec";
                default:
                    return "";
            }
        }
    }
}
