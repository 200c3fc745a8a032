using System;
using System.Text;
using ClipShow2.MediaTypes;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;

using ClipShow2.Storage;

using ClipShow2.MediaFinder;
using ClipShow2.LibraryManager;

using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;


namespace ClipShowShell.Code
{
	/// <summary>
	/// View model behind the browse screen. It holds the library currently in view, the stack of
	/// applied filters (year, month, keyword, similar), the year/month timeline built from that
	/// library, and the working playlist queue. The Command fields are raised so the bound UI can
	/// react; they carry no data, so any value they announce must be stored before Invoke is
	/// called.
	/// </summary>
	public class BrowserShell : ModelItem
	{
        bool _dropdownPlaylist;
        Notifier _resetAvailable;

        ClipShowContent _filteredMediaItems;
        /// <summary>
        /// Order matters here: the last entry is treated as the enclosing filter. Month filtering,
        /// the "back" navigation and the month detail strings all read _appliedFilters[Count - 1]
        /// and expect a Year filter there.
        /// </summary>
        ArrayList _appliedFilters = new ArrayList();
        MediaList _mediaSelectionItems;
        /// <summary>
        /// -1 means nothing is selected. MediaSelectionCurrent returns an empty MediaListItem in
        /// that state rather than indexing the list.
        /// </summary>
        int _mediaSelectionIndex = -1;

        MediaFilter _currentFilter = new MediaFilter();
        bool _popupMenuOff = true, _playlistActive = false;
        CommandBarItem _currentContextMenuItem = new CommandBarItem("none");

        Command _mediaFilterRefreshed;
        Command _mediaSelectionNew;
        Command _popupMenuChangeState;
        Command _mediaListRefreshed;
        Command _menuContextChange, _menuContextShow;
        Command _refreshMediaItemSelected;
        Command _buttonSelected;
        Command _onscreenKeyboardShowing, _transitionMediaList;
        Command _menuDropdownShow, _showEditTextBox;

        Choice _popupMenuItems;
        Dictionary<int,MediaTimeLineYear> _mediaTimeLines;
        Choice _filterBar;

        Command _mediaFilterNew;
        Command _mediaFilterApply;
        string _buttonSelectedDescription;
        /// <summary>
        /// Holds ClipShowMetadata objects, not MediaListItem wrappers. Items are added and removed
        /// by reference from the context menu, and WatchPlaylist and SavePlaylist both read this
        /// list.
        /// </summary>
        ArrayList _workingQueue;
        EditTextTypeEnum _textType;
        Settings _shellSettings;

		public BrowserShell()
		{
			Initialize();
		}

        /// <summary>
        /// A library load failure leaves nothing to browse, so the user is told and the add-in
        /// closes itself.
        /// </summary>
        private void MediaAvailable_NotifierException(object sender, NotifierExceptionArgs e)
        {
            AddInHost.Current.MediaCenterEnvironment.Dialog(e.NotifierExceptionText,
                "Media Search", DialogButtons.Ok, 30000, true);

            AddInHost.Current.ApplicationContext.CloseApplication();
        }
        /// <summary>
        /// The notifier may raise this off the UI thread. DeferredInvoke moves the reload onto the
        /// application thread before any bound state is replaced.
        /// </summary>
        private void MediaAvailable_NotifierAlert(object sender, NotifierEventArgs e)
        {
            Application.DeferredInvoke(new DeferredHandler(InitializeListsFromReset), e);
        }
        public void InitializeListsFromReset(object Val)
        {
            NotifierEventArgs temp = (NotifierEventArgs)Val;
            _filteredMediaItems = temp.NotifierLibrary;
            Dictionary<int, MediaTimeLineYear> timeline = new Dictionary<int, MediaTimeLineYear>();
            // The timeline is grouped on a worker thread by PrepTimeline and handed back to
            // PostTimeline on the UI thread. A fresh dictionary is passed each time so the one the
            // UI already shows is not mutated while it is being read.
            Application.DeferredInvokeOnWorkerThread(new DeferredHandler(PrepTimeline), new DeferredHandler(PostTimeline), timeline);
            
        }
        public void InitializeLists(ClipShowContent source, string moreVideoContextUrl)
        {
            _filteredMediaItems = source;
            // An empty URL is a normal launch and builds the year timeline. Any other value is a
            // "more video" entry point that opens directly on items similar to that URL.
            if (moreVideoContextUrl.Equals(""))
            {
                Dictionary<int, MediaTimeLineYear> timeline = new Dictionary<int, MediaTimeLineYear>();
                Application.DeferredInvokeOnWorkerThread(new DeferredHandler(PrepTimeline), new DeferredHandler(PostTimeline), timeline);
            }
            else
                MoreVideoHook(moreVideoContextUrl);
        }

		public void Initialize()
		{
            _mediaFilterRefreshed = new Command();
            _mediaSelectionNew = new Command();
            _popupMenuChangeState = new Command();
            _mediaListRefreshed = new Command();
            _mediaFilterNew = new Command();
            _mediaFilterApply = new Command();
            _menuContextChange = new Command();
            _menuContextShow = new Command();
            _refreshMediaItemSelected = new Command();
            _buttonSelected = new Command();
            _onscreenKeyboardShowing = new Command();
            _transitionMediaList = new Command();
            _menuDropdownShow = new Command();
            _showEditTextBox = new Command();
            _mediaSelectionItems = new MediaList();
            _workingQueue = new ArrayList();
            _shellSettings = StorageEngine.GetSettings();
        }

        #region Prep Media
        /// <summary>
        /// Builds a "similar" search. parentTopics is a ';'-separated topic list. Keyword filters
        /// already applied are ANDed together, the topics are ORed together, and the last Year
        /// filter adds a date range. For example, topics "beach;dog" with an applied keyword
        /// "summer" give "(summer) AND (beach OR dog)".
        /// </summary>
        internal static ClipShowContent BuildMediaList(string parentTopics, ClipShowContent source, ArrayList parentFilter)
        {
            ClipShowContent temp = new ClipShowContent();
            string[] data = parentTopics.Split(new char[] { ';' });

            if (data.Length > 0)
            {
                StringBuilder keywordBuilder = new StringBuilder();
                StringBuilder filterBuilder = new StringBuilder();
                string keywordSearch = "", filterSearch = "";
                foreach (MediaFilter filter in parentFilter)
                {
                    if (filter.Type.Equals(FilterTypeEnum.Keyword))
                    {
                        filterBuilder.AppendFormat("{0} AND ",filter.Value);
                    }
                    else if(filter.Type.Equals(FilterTypeEnum.Year))
                    {
                        DateTime begin = new DateTime(Convert.ToInt32(filter.Value), 1, 1);
                        DateTime end = new DateTime(Convert.ToInt32(filter.Value), 12, 31);

                        // Only one date clause is kept: if several Year filters are present, the
                        // last one wins.
                        filterSearch = string.Format("date:{0}..{1} ", begin, end);
                    }
                }

                foreach (string keyword in data)
                {
                    keywordBuilder.AppendFormat("{0} OR ", keyword);
                }
                // Drops the trailing " OR " (4 characters) left by the loop above, so "beach OR
                // dog OR " becomes "beach OR dog".
                keywordBuilder.Remove(keywordBuilder.Length - 4, 4);

                if (filterBuilder.Length > 1)
                {
                    // Drops the trailing " AND " (5 characters). The guard above means this only
                    // runs when at least one keyword was appended.
                    filterBuilder.Remove(filterBuilder.Length - 5, 5);
                    keywordSearch = string.Format("({0}) AND ({1})", filterBuilder.ToString(), keywordBuilder.ToString());
                }
                else
                    keywordSearch = keywordBuilder.ToString();

                if (filterSearch.Length > 0)
                {
                    keywordSearch = string.Format("{0} {1}", keywordSearch, filterSearch);
                }

                temp = SearchEngine.SearchLocalCatalog(keywordSearch);
            }
            
            return temp;
        }
        internal static ArrayListDataSet BuildMediaList(ClipShowContent source, ArrayListDataSet temp)
        {
            temp.CopyFrom(source.MediaItems);
            return temp;
        }
        /// <summary>
        /// Both bounds are inclusive and compared as full DateTime values, including the time of
        /// day. Matching items are appended to temp, which is returned so the caller can pass it
        /// straight on.
        /// </summary>
        internal static ArrayListDataSet BuildMediaList(DateTime startDate, DateTime endDate, ClipShowContent source, ArrayListDataSet temp)
        {
            foreach (ClipShowMetadata item in source.MediaItems)
                if (DateTime.Compare(item.CreationDateTime, startDate) >= 0)
                    if (DateTime.Compare(item.CreationDateTime, endDate) <= 0)
                        temp.Add(item);
            return temp;
        }
        /// <summary>
        /// sourceDuration is in milliseconds; multiplying by 10000 converts it to ticks. The offset
        /// is picked from the largest unit that has more than one whole step. For 5,400,000 ms
        /// (1h30m), Hours is 1, so the minutes branch runs and gives a start between 0:00:00 and
        /// 0:28:58, because Random.Next excludes its upper bound. Any exception thrown here yields
        /// a zero offset, so playback then starts at the beginning.
        /// </summary>
        internal static TimeSpan SetSkip(long sourceDuration, int clipLength)
        {
            // Seeded from the clock, so two calls made within the same tick produce the same
            // offset.
            Random ran = new Random((int)DateTime.Now.Ticks);
            try
            {
                TimeSpan full = new TimeSpan(sourceDuration * 10000);
                int min = 0, sec = 0, hr = 0;

                if (full.Hours > 1)
                {
                    hr = ran.Next(0, full.Hours - 1);
                    min = ran.Next(0, 59);
                    sec = ran.Next(0, 59);
                }
                else if (full.Minutes > 1)
                {
                    min = ran.Next(0, full.Minutes - 1);
                    sec = ran.Next(0, 59);
                }
                else
                    sec = ran.Next(0, full.Seconds);

                TimeSpan skip = new TimeSpan(hr, min, sec);

                return skip;
            }
            catch
            {
                return new TimeSpan(0);
            }
        }
        /// <summary>
        /// Swaps each position with a random position anywhere in the list. The list is reordered
        /// in place, which changes what the browse screen shows as well as the playback order. A
        /// null list is ignored.
        /// </summary>
        internal static void ShuffleMediaList(MediaList arrayList, Random random)
        {
            if (arrayList == null)
                return;
            int index = arrayList.Count;
            for (int rep = 0; rep < index; ++rep)
            {
                MediaListItem obj = (MediaListItem)arrayList[rep];
                int num1 = random.Next(index);
                arrayList[rep] = arrayList[num1];
                arrayList[num1] = obj;
            }
        }
        /// <summary>
        /// Builds a keyword search from the applied filters: all Keyword filters are ANDed
        /// together, and the last Year filter becomes a trailing date range.
        /// </summary>
        internal static ClipShowContent BuildMediaList(ClipShowContent source, ArrayList parentFilter)
        {
            StringBuilder keywordBuilder = new StringBuilder();
            string keywordSearch = "", filterSearch = "";

            if (parentFilter.Count > 0)
            {
                foreach (MediaFilter filter in parentFilter)
                {
                    if (filter.Type.Equals(FilterTypeEnum.Keyword))
                    {
                        keywordBuilder.AppendFormat("{0} AND ", filter.Value);
                    }
                    else if (filter.Type.Equals(FilterTypeEnum.Year))
                    {
                        DateTime begin = new DateTime(Convert.ToInt32(filter.Value), 1, 1);
                        DateTime end = new DateTime(Convert.ToInt32(filter.Value), 12, 31);

                        filterSearch = string.Format("date:{0}..{1} ", begin, end);
                    }
                }
            }

            // Removes the trailing " AND ". This assumes at least one Keyword filter is in
            // parentFilter; with none, the builder is empty and the length passed to Remove would
            // be negative.
            keywordBuilder.Remove(keywordBuilder.Length - 5, 5);

            if (filterSearch.Length > 0)
            {
                keywordBuilder.AppendFormat(" {0}", filterSearch);
            }
            return SearchEngine.SearchLocalCatalog(keywordBuilder.ToString());
        }
        /// <summary>
        /// Wraps each metadata item in a MediaListItem so the list can be bound to the UI.
        /// </summary>
        internal static MediaList AddItems(ArrayListDataSet source)
        {
            MediaList temp = new MediaList();

            ArrayListDataSet buff = new ArrayListDataSet();
            foreach (ClipShowMetadata item in source)
            {
                MediaListItem registerItem = new MediaListItem();
                registerItem.SourceItem = item;
                buff.Add(registerItem);
            }
            temp.Source = buff;

            return temp;
        }
        /// <summary>
        /// Runs on a worker thread. It only writes to the dictionary passed in and only reads
        /// _filteredMediaItems, so the timeline can be built without touching UI-bound state. Years
        /// and months are keyed by the item's creation date. A repeat month calls IncrementMedia;
        /// the first item of a month only constructs the month object.
        /// </summary>
        protected internal void PrepTimeline(object args)
        {
            Dictionary<int, MediaTimeLineYear> timeline = (Dictionary<int,MediaTimeLineYear>)args;

            foreach (ClipShowMetadata item in _filteredMediaItems.MediaItems)
            {
                if (!timeline.ContainsKey(item.CreationDateTime.Year))
                {
                    MediaTimeLineYear year = new MediaTimeLineYear(item.CreationDateTime.Year);
                    MediaTimeLineMonth month = new MediaTimeLineMonth(item.CreationDateTime.Month);
                    year.AvailableMonths.Add(item.CreationDateTime.Month, month);

                    timeline.Add(item.CreationDateTime.Year, year);
                }
                else
                {
                    if (timeline[item.CreationDateTime.Year].AvailableMonths.ContainsKey(item.CreationDateTime.Month))
                        timeline[item.CreationDateTime.Year].AvailableMonths[item.CreationDateTime.Month].IncrementMedia();
                    else
                    {
                        MediaTimeLineMonth month = new MediaTimeLineMonth(item.CreationDateTime.Month);
                        timeline[item.CreationDateTime.Year].AvailableMonths.Add(item.CreationDateTime.Month,month);
                    }
                    
                }
            }
        }
        /// <summary>
        /// Runs back on the UI thread. An empty library leaves the old filter bar in place, because
        /// PopulateYearTimeline is not called.
        /// </summary>
        protected internal void PostTimeline(object args)
        {
            _mediaTimeLines = (Dictionary<int, MediaTimeLineYear>)args;

            //Build out the timeline choice
            if (_mediaTimeLines.Count > 0)
                PopulateYearTimeline(0);
        }
        #endregion

        /// <summary>
        /// Rebuilds the filter bar with one Year entry per timeline year. prevYear 0 means a fresh
        /// build. Any other value means the user came back from that year's months, so that year is
        /// preselected.
        /// </summary>
        internal void PopulateYearTimeline(int prevYear)
        {
            _filterBar = new Choice();
            int loadPos = 0;

            ArrayListDataSet temp = new ArrayListDataSet();
            foreach (int key in _mediaTimeLines.Keys)
            {
                MediaFilter filter = new MediaFilter(key.ToString(), FilterTypeEnum.Year, key.ToString());
                temp.Add(filter);
            }

            SortFilterList(temp, _shellSettings.MediaSortOption);

            // "All" is offered only on a fresh build, when a keyword or similar search has
            // narrowed the library and more than one year remains. Once inserted, it shifts every
            // year entry down by one.
            if (prevYear == 0)
                foreach (MediaFilter item in _appliedFilters)
                    if (item.Type.Equals(FilterTypeEnum.Keyword) || item.Type.Equals(FilterTypeEnum.Similar))
                        if (_mediaTimeLines.Count > 1)
                        {
                            temp.Insert(0, new MediaFilter("All", FilterTypeEnum.All, "All"));
                            break;
                        }

            if (!prevYear.Equals(0))
            {
                // The search starts at 1. When "All" is present, it sits at index 0 and its Value
                // cannot be parsed as a year.
                for (int index = 1; index < temp.Count; index++)
                {
                    MediaFilter filter = (MediaFilter)temp[index];
                    if (Convert.ToInt32(filter.Value).Equals(prevYear))
                    {
                        loadPos = index;
                        break;
                    }
                }
            }
                
            _filterBar.Options = temp;
            if (!prevYear.Equals(0))
                _filterBar.DefaultIndex = loadPos;
            _mediaFilterRefreshed.Invoke();
        }

        #region Sorting
        /// <summary>
        /// The sort options are checked one after another without else. Only one will match, so
        /// each call does exactly one sort.
        /// </summary>
        internal static void SortList(ArrayListDataSet source, SortOptions targetOption)
        {
            if (targetOption.Equals(SortOptions.DateReverse))
            {
                MediaByDateReverseComparer compare = new MediaByDateReverseComparer();
                source.Sort(compare);
            }
            if (targetOption.Equals(SortOptions.Date))
            {
                MediaByDateComparer compare = new MediaByDateComparer();
                source.Sort(compare);
            }
            if (targetOption.Equals(SortOptions.Name))
            {
                MediaByNameComparer compare = new MediaByNameComparer();
                source.Sort(compare);
            }
        }
        /// <summary>
        /// The Name option sorts filters in reverse year order, the same as DateReverse.
        /// </summary>
        internal static void SortFilterList(ArrayListDataSet source, SortOptions targetOption)
        {
            if (targetOption.Equals(SortOptions.DateReverse))
            {
                YearReverseComparer compare = new YearReverseComparer();
                source.Sort(compare);
            }
            if (targetOption.Equals(SortOptions.Date))
            {
                YearComparer compare = new YearComparer();
                source.Sort(compare);
            }
            if (targetOption.Equals(SortOptions.Name))
            {
                YearReverseComparer compare = new YearReverseComparer();
                source.Sort(compare);
            }
        }
        #endregion

        #region Filtering
        /// <summary>
        /// Runs on a worker thread. args is a one-item list holding the filter to apply. That same
        /// list is cleared and refilled with the result, and PostFilter receives it. For a Month
        /// filter, the year comes from the last applied filter, so the Year filter must still be on
        /// top of _appliedFilters.
        /// </summary>
        protected internal void PrepFilter(object args)
        {
            ArrayListDataSet filters = (ArrayListDataSet)args;

            MediaFilter filter = (MediaFilter)filters[0];
            filters.Clear();

            if (filter.Type.Equals(FilterTypeEnum.Similar))
            {
                // Similar and keyword searches query the catalog rather than the in-memory list,
                // so the results depend on the search index.
                filters.CopyFrom(BuildMediaList(filter.Value, _filteredMediaItems, _appliedFilters).MediaItems);
                args = filters;
            }
            if (filter.Type.Equals(FilterTypeEnum.Keyword))
            {
                filters.CopyFrom(BuildMediaList(_filteredMediaItems, _appliedFilters).MediaItems);
                args = filters;
            }
            if (filter.Type.Equals(FilterTypeEnum.All))
                args = BuildMediaList(_filteredMediaItems, filters);

            if (filter.Type.Equals(FilterTypeEnum.Year))
            {
                DateTime begin = new DateTime(Convert.ToInt32(filter.Value), 1, 1);
                DateTime end = new DateTime(Convert.ToInt32(filter.Value), 12, 31);

                args = BuildMediaList(begin, end, _filteredMediaItems, filters);
            }
            if(filter.Type.Equals(FilterTypeEnum.Month))
            {
                int i = _appliedFilters.Count - 1;
                MediaFilter yearFilter = (MediaFilter)_appliedFilters[i];
                DateTime begin = new DateTime(Convert.ToInt32(yearFilter.Value), Convert.ToInt32(filter.Value), 1);
                // The last day of the month. For February 2008: Feb 1 + 1 month = Mar 1, minus 1
                // day = Feb 29.
                DateTime end = begin.AddMonths(1).AddDays(-1);

                args = BuildMediaList(begin, end, _filteredMediaItems, filters);
            }
        }
        /// <summary>
        /// Runs on the UI thread. It reads _currentFilter, which ChangeViewByFilter set right after
        /// queueing the worker, to decide how to treat the result.
        /// </summary>
        protected internal void PostFilter(object args)
        {
            Debug.WriteLine(string.Format("Entered Post:{0}",DateTime.Now),"PostFilter");
            if (_currentFilter.Type.Equals(FilterTypeEnum.Keyword) || _currentFilter.Type.Equals(FilterTypeEnum.Similar))
            {
                ArrayListDataSet targetFill = (ArrayListDataSet)args;
                ArrayListDataSet selectionList = new ArrayListDataSet();

                if (targetFill.Count > 0)
                {
                    SortList(targetFill, _shellSettings.MediaSortOption);

                    // A keyword or similar result replaces the contents of the working library, so
                    // later year/month browsing and further searches only see the matching items.
                    // ResetFilter reloads the full library.
                    _filteredMediaItems.MediaItems.Clear();
                    _filteredMediaItems.MediaItems.AddRange(targetFill);
                    foreach (ClipShowMetadata item in targetFill)
                    {                        
                        MediaListItem selectionItem = new MediaListItem(item);
                        selectionList.Add(selectionItem);
                    }
                    MediaSelectionList.Clear();
                    MediaSelectionList.Source = selectionList;

                    Dictionary<int, MediaTimeLineYear> MediaTimeLines = new Dictionary<int, MediaTimeLineYear>();
                    // The timeline is rebuilt because the library just shrank. The year bar then
                    // only lists years that still have matches.
                    Application.DeferredInvokeOnWorkerThread(new DeferredHandler(PrepTimeline), new DeferredHandler(PostTimeline), MediaTimeLines);

                    _mediaListRefreshed.Invoke();
                    _mediaFilterApply.Invoke();
                    _mediaFilterNew.Invoke();
                }
                else
                {
                    // An empty search is undone: the filter is taken back off the stack, so the
                    // filter text and the previous view stay as they were.
                    _appliedFilters.Remove(_currentFilter);
                    try
                    {
                        AddInHost.Current.MediaCenterEnvironment.Dialog(string.Format("No media items were found matching '{0}'",_currentFilter.Value),
                        "clipShow Search", DialogButtons.Ok, 30000, true);
                    }
                    catch { }
                }
            }
            else
            {
                ArrayListDataSet targetFill = (ArrayListDataSet)args;
                SortList(targetFill,_shellSettings.MediaSortOption);
                ArrayListDataSet selectionList = new ArrayListDataSet();
                foreach (ClipShowMetadata item in targetFill)
                {
                    MediaListItem selectionItem = new MediaListItem(item);
                    selectionList.Add(selectionItem);
                }
                MediaSelectionList.Clear();
                MediaSelectionList.Source = selectionList;

                _mediaListRefreshed.Invoke();
            }
            Debug.WriteLine(string.Format("Exit Post:{0}", DateTime.Now), "PostFilter");
        }
        #endregion

        /// <summary>
        /// Writes source as an ASX file under the given name. A failure is reported in a dialog and
        /// not thrown further.
        /// </summary>
        internal static void SavePlaylist(string playListName, ArrayList source)
        {
            try
            {
                StorageEngine.CreateASX(source, playListName);
            }
            catch
            {
                AddInHost.Current.MediaCenterEnvironment.Dialog("Exception when saving the playlist",
                    "Playlist", DialogButtons.Ok, 30000, true);
            }
        }
        public void SaveSettings()
        {
            try
            {
                StorageEngine.PersistSettings(_shellSettings);
                // Resetting after saving reloads the library, so a changed sort option or other
                // setting is applied to the whole view.
                ResetFilter();
            }
            catch (SystemException ex)
            {
                AddInHost.Current.MediaCenterEnvironment.Dialog(ex.Message,
                    "Save Settings", DialogButtons.Ok, 30000, true);
            }
        }

        /// <summary>
        /// A length of 0 means play items in full; any other value is a clip length in seconds.
        /// _dropdownPlaylist, set by PlayMenuOptions, picks between the working playlist and the
        /// current browse list.
        /// </summary>
        public void ProcessDropdownMenuItem(CommandBarItem current)
        {
            if (!current.CommandLength.Equals(ClipLengths.Cancel))
            {
                int length = (int)current.CommandLength;
                if (_dropdownPlaylist)
                {
                    if (length == 0)
                    {
                        //save the playlist
                        try
                        {
                            DialogResult result = AddInHost.Current.MediaCenterEnvironment.Dialog("Save this playlist?",
                                "Playlist options", DialogButtons.Cancel | DialogButtons.Yes | DialogButtons.No, 30000, true);

                            // An Ok result closes the menu and returns without playing or saving.
                            if (result.Equals(DialogResult.Ok))
                            {
                                _menuContextChange.Invoke();
                                return;
                            }
                            if (result.Equals(DialogResult.Yes))
                            {
                                //this prompts for a filename, then saves and returns to browse
                                _showEditTextBox.Invoke();
                            }

                            if (result.Equals(DialogResult.No))
                            {
                                _menuContextChange.Invoke();
                                WatchPlaylist(length);
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        WatchPlaylist(length);
                        _menuContextChange.Invoke();
                    }
                }
                else
                {
                    WatchFilter(length);
                    _menuContextChange.Invoke();
                }
            }
            else
                _menuContextChange.Invoke();
        }
        /// <summary>
        /// Dispatches on the display text of the chosen item. These strings must match the labels
        /// built in CheckMediaItemContext exactly. The selected item comes from
        /// _mediaSelectionIndex, so an item must be selected before this is called.
        /// </summary>
        public void ProcessContextMenuItem(CommandBarItem current)
        {
            _currentContextMenuItem = current;
            MediaListItem temp = (MediaListItem)MediaSelectionList[_mediaSelectionIndex];

            if(!current.CommandName.Equals("Cancel"))
            {
                if (current.CommandName.Equals("Remove from playlist"))
                {
                    temp.SourceItem.IsPlaylistItem = false;
                    _workingQueue.Remove(temp.SourceItem);
                    _refreshMediaItemSelected.Invoke();
                    // The playlist button stays active only while something is left in the queue.
                    _playlistActive = _workingQueue.Count > 0;
                }
                if (current.CommandName.Equals("Add to playlist"))
                {
                    temp.SourceItem.IsPlaylistItem = true;
                    _workingQueue.Add(temp.SourceItem);
                    _refreshMediaItemSelected.Invoke();
                    _playlistActive = true;
                }

                if (current.CommandName.Equals("Watch video"))
                {
                    PlaySingleMediaItem(temp.SourceItem.Url);
                    _refreshMediaItemSelected.Invoke();
                }

                if (current.CommandName.Equals("Add to Now Playing"))
                {
                    MediaCollection playing = new MediaCollection();
                    AddInHost.Current.MediaCenterEnvironment.MediaExperience.GetMediaCollection(playing);

                    //if nothing is playing, play current item immediatly
                    if (playing.IsActive)
                    {
                        MediaCollectionItem item = new MediaCollectionItem();
                        item.Media = temp.SourceItem.Url;
                        item.PlaybackFlags = MediaItemPlaybackCapabilities.Mutable
                        | MediaItemPlaybackCapabilities.Seek
                        | MediaItemPlaybackCapabilities.PlayRate
                        | MediaItemPlaybackCapabilities.Download
                        | MediaItemPlaybackCapabilities.Pause;

                        playing.Add(item);
                    }
                    else
                        PlaySingleMediaItem(temp.SourceItem.Url);

                    _refreshMediaItemSelected.Invoke();
                }

                if (current.CommandName.Equals("Find like media"))
                {
                    // At most one Similar filter is kept. The break is required: removing from an
                    // ArrayList while a foreach enumerates it would throw on the next step.
                    foreach (MediaFilter filter in _appliedFilters)
                    {
                        if (filter.Type.Equals(FilterTypeEnum.Similar))
                        {
                            _appliedFilters.Remove(filter);
                            break;
                        }
                    }

                    Topics indexer = new Topics();
                    string keywords = indexer.BuildSingleTopic(temp.SourceItem);
                    MediaFilter filter1 = new MediaFilter(temp.SourceItem.Title, FilterTypeEnum.Similar, keywords);

                    _appliedFilters.Add(filter1);
                    ChangeViewByFilter(filter1);
                }
            }
            else
                _refreshMediaItemSelected.Invoke();

            _menuContextChange.Invoke();
        }

        /// <summary>
        /// Entry point used by "more video". The URL is converted to a local path and matched
        /// against the library by path. No match shows a dialog and closes the add-in, since there
        /// is nothing to browse.
        /// </summary>
        public void MoreVideoHook(string sourceUrl)
        {
            Uri temp = new Uri(sourceUrl);
            ClipShowMetadata item = new ClipShowMetadata();
            foreach (ClipShowMetadata cSItem in _filteredMediaItems.MediaItems)
            {
                if (cSItem.Url.Equals(temp.LocalPath))
                {
                    item = cSItem;
                    break;
                }
            }
            if (item.Url != null)//We found this in our library
            {
                Topics indexer = new Topics();
                string keywords = indexer.BuildSingleTopic(item);
                // _currentFilter is set to a value that differs from filter1, so
                // ChangeViewByFilter does not skip the search.
                _currentFilter = new MediaFilter("All",FilterTypeEnum.All,"All");
                MediaFilter filter1 = new MediaFilter(item.Title, FilterTypeEnum.Similar, keywords);

                _appliedFilters.Add(filter1);
                ChangeViewByFilter(filter1);
            }
            else
            {
                AddInHost.Current.MediaCenterEnvironment.Dialog(
                    "Media item was not found in clipShow library",
                    "More Video", DialogButtons.Ok, 30000, true);

                AddInHost.Current.ApplicationContext.CloseApplication();
            }
        }

        
        /// <summary>
        /// "All" is ignored here; selecting it does nothing in this method. A Year filter pushes
        /// itself onto the stack and swaps the bar to that year's months, with "back" at index 0
        /// and the first month preselected.
        /// </summary>
        public void ApplyFilter(MediaFilter Filter)
        {
            if (!Filter.Name.Equals("All"))
            {
                if (Filter.Type.Equals(FilterTypeEnum.Year))
                {
                    _appliedFilters.Add(Filter);

                    _filterBar.Options.Clear();
                    ArrayListDataSet monthFilters = new ArrayListDataSet();

                    foreach (int key in _mediaTimeLines[Convert.ToInt32(Filter.Value)].AvailableMonths.Keys)
                    {
                        MediaTimeLineMonth month = _mediaTimeLines[Convert.ToInt32(Filter.Value)].AvailableMonths[key];
                        MediaFilter monthFilter = new MediaFilter(month.MonthAbbr, FilterTypeEnum.Month, key.ToString());
                        monthFilters.Add(monthFilter);
                    }

                    SortFilterList(monthFilters, _shellSettings.MediaSortOption);
                    monthFilters.Insert(0, new MediaFilter("back", FilterTypeEnum.Navigation, "back"));

                    _filterBar.Options = monthFilters;
                    _filterBar.DefaultIndex = 1;

                    _mediaFilterApply.Invoke();
                    _mediaFilterRefreshed.Invoke();
                }

                // "back" pops the top filter. If that filter is a Year, the year bar is rebuilt
                // with that year selected. For any other filter, the view is re-run with it before
                // it is removed.
                if (Filter.Type.Equals(FilterTypeEnum.Navigation))
                {
                    //go back
                    int i = _appliedFilters.Count - 1;
                    MediaFilter year = (MediaFilter)_appliedFilters[i];

                    if (year.Type.Equals(FilterTypeEnum.Year))
                    {
                        _appliedFilters.RemoveAt(i);
                        PopulateYearTimeline(Convert.ToInt32(year.Value));
                        _mediaFilterApply.Invoke();
                    }
                    else
                    {
                        ChangeViewByFilter(year);
                        _appliedFilters.RemoveAt(i);
                    }
                }
            }
        }
         
        /// <summary>
        /// An empty string does nothing, which also covers a cancelled keyboard entry. EditTextType
        /// decides whether the text is a search keyword or a playlist file name.
        /// </summary>
        public void ProcessEditText(string TextValue)
        {
            if (!TextValue.Equals(""))
            {
                if (EditTextType.Equals(EditTextTypeEnum.Search))
                {
                    //Build a keyword search off the background data
                    ChangeViewByKeyword(TextValue);
                }

                if (EditTextType.Equals(EditTextTypeEnum.Playlist))
                {
                    //Save the playlist
                    SavePlaylist(TextValue, _workingQueue);
                    // A saved playlist is played in full, without clips.
                    WatchPlaylist(0);
                    //we need to watch it, once we are done we can press back to get back to
                    //the normal clipshow
                    _menuContextChange.Invoke();

                    AddInHost.Current.MediaCenterEnvironment.Dialog(
                        "Saved playlist can be found in Public Videos in the 'clipShow playlists' folder",
                        "Saved playlist", DialogButtons.Ok, 15000, false);
                }
            }
        }
        public void ChangeViewByKeyword(string Keyword)
        {
            MediaFilter filter = new MediaFilter(Keyword, FilterTypeEnum.Keyword, Keyword);

            _appliedFilters.Add(filter);
            ChangeViewByFilter(filter);
        }
        /// <summary>
        /// Re-applying the current filter skips the search but still raises _mediaFilterNew. The
        /// search runs on a worker thread, and _currentFilter is set immediately so PostFilter sees
        /// the new filter when the results arrive.
        /// </summary>
        public void ChangeViewByFilter(MediaFilter FilterValue)
        {
            if (!_currentFilter.Equals(FilterValue))
            {
                _transitionMediaList.Invoke();
                ArrayListDataSet temp = new ArrayListDataSet();
                temp.Add(FilterValue);

                Application.DeferredInvokeOnWorkerThread(new DeferredHandler(PrepFilter), new DeferredHandler(PostFilter), temp);

                _currentFilter = FilterValue;
            }
            _mediaFilterNew.Invoke();
        }
        /// <summary>
        /// Clears the playlist, selection and filters, then reloads the library through a new
        /// Notifier. Its alert handler rebuilds the lists and timeline when loading finishes, and
        /// its exception handler closes the add-in.
        /// </summary>
        public void ResetFilter()
        {            
            _playlistActive = false;
            _workingQueue.Clear();
            MediaSelectionList.Clear();
            _appliedFilters.Clear();
            _mediaFilterApply.Invoke();
            _refreshMediaItemSelected.Invoke();

            _resetAvailable = new Notifier();
            _resetAvailable.NotifierAlert += new NotifierEventHandler(MediaAvailable_NotifierAlert);
            _resetAvailable.NotifierException += new NotifierExceptionHandler(MediaAvailable_NotifierException);
            _resetAvailable.Start();
        }
        public void ShowOnScreenKeyboard(EditableText editText)
        {
            try
            {
                AddInHost.Current.MediaCenterEnvironment.ShowOnscreenKeyboard(editText, false, 30);
                _onscreenKeyboardShowing.Invoke();
            }
            catch
            {
                Console.Write("Showing onscreen keyboard");
            }
        }
        /// <summary>
        /// ContinueOnError lets playback go on past items that fail to open.
        /// </summary>
        public void PlaySingleMediaItem(string sourceUrl)
        {
            try
            {
                MediaCollection episodes = new MediaCollection();
                episodes.ContinueOnError = true;

                MediaCollectionItem item = new MediaCollectionItem();
                item.Media = sourceUrl;
                item.PlaybackFlags = MediaItemPlaybackCapabilities.Mutable
                | MediaItemPlaybackCapabilities.Seek
                | MediaItemPlaybackCapabilities.PlayRate
                | MediaItemPlaybackCapabilities.Download
                | MediaItemPlaybackCapabilities.Pause;

                episodes.Add(item);

                AddInHost.Current.MediaCenterEnvironment.PlayMedia(MediaType.Video, episodes, false);
                AddInHost.Current.MediaCenterEnvironment.MediaExperience.GoToFullScreen();
            }
            catch
            {
                Console.Write(String.Format("Playing '{0}'", sourceUrl));
            }
        }
        public void PlayMediaCollection(MediaCollection source)
        {
            try
            {
                AddInHost.Current.MediaCenterEnvironment.PlayMedia(MediaType.Video, source, false);
                AddInHost.Current.MediaCenterEnvironment.MediaExperience.GoToFullScreen();
            }
            catch
            {
                Console.Write("Playing media collection");
            }
        }
        /// <summary>
        /// Any error while querying the player is treated as "not playing".
        /// </summary>
        bool IsMediaCollectionPlaying()
        {
            bool retVal = false;
            MediaCollection playing = new MediaCollection();
            try
            {
                AddInHost.Current.MediaCenterEnvironment.MediaExperience.GetMediaCollection(playing);
                retVal = playing.IsActive;
            }
            catch { }
            return retVal;
        }

        /// <summary>
        /// The first entry depends on playback state: "Add to Now Playing" while a collection is
        /// active, otherwise "Watch video". The second entry toggles playlist membership based on
        /// the item's flag.
        /// </summary>
        public void CheckMediaItemContext(MediaListItem source)
        {
            CommandBarItem item = new CommandBarItem();
            if (source.SourceItem.IsPlaylistItem)
                item.CommandName = "Remove from playlist";
            else
                item.CommandName = "Add to playlist";

            _popupMenuItems = new Choice();
            ArrayListDataSet container = new ArrayListDataSet();
            if (IsMediaCollectionPlaying())
                container.Add(new CommandBarItem("Add to Now Playing"));
            else
                container.Add(new CommandBarItem("Watch video"));
            container.Add(item);
            container.Add(new CommandBarItem("Find like media"));
            container.Add(new CommandBarItem("Cancel"));

            _popupMenuItems.Options = container;
        }
        /// <summary>
        /// The values in the ClipLengths enum are used as clip lengths in seconds by WatchPlaylist
        /// and WatchFilter, with 0 meaning the whole item.
        /// </summary>
        public void PlayMenuOptions(bool isPlayList)
        {
            _dropdownPlaylist = isPlayList;
            ArrayListDataSet temp = new ArrayListDataSet();
            temp.Add(new CommandBarItem("In its entirety", ClipLengths.All));
            temp.Add(new CommandBarItem("45 second clips", ClipLengths.Short));
            temp.Add(new CommandBarItem("90 second clips", ClipLengths.Medium));
            temp.Add(new CommandBarItem("2 minute clips", ClipLengths.Long));
            temp.Add(new CommandBarItem("Cancel", ClipLengths.Cancel));

            _popupMenuItems = new Choice();
            _popupMenuItems.Options = temp;

            _menuDropdownShow.Invoke();
        }

        public void InMenuButton(string description, string buttonName)
        {
            string buttonDescription = "";
            if(buttonName.Equals("play"))
                buttonDescription = string.Format("view these {0} in a playlist", MediaFilterCurrentDetail);
            else
                if(buttonName.Equals("watch"))
                    buttonDescription = string.Format("view {0} items in a playlist", _workingQueue.Count);
            else
                buttonDescription = description;

            _buttonSelectedDescription = buttonDescription;
            _buttonSelected.Invoke();
        }
        /// <summary>
        /// A nonzero clipLength turns each item into a window of that many seconds starting at a
        /// random offset. For 45, End = Start + 45s. The order of the queue is kept.
        /// </summary>
        void WatchPlaylist(int clipLength)
        {
            bool shuffle = !clipLength.Equals(0);

            MediaCollection targetPlaylist = new MediaCollection();
            targetPlaylist.ContinueOnError = true;

            foreach (ClipShowMetadata item in _workingQueue)
            {
                MediaCollectionItem collectionItem = new MediaCollectionItem();
                collectionItem.Media = item.Url;
                collectionItem.PlaybackFlags = MediaItemPlaybackCapabilities.Mutable
                | MediaItemPlaybackCapabilities.Seek
                | MediaItemPlaybackCapabilities.PlayRate
                | MediaItemPlaybackCapabilities.Download
                | MediaItemPlaybackCapabilities.Pause;

                if (shuffle)
                {
                    collectionItem.Start = SetSkip(item.Duration, clipLength);
                    collectionItem.End = collectionItem.Start;
                    collectionItem.End = collectionItem.End.Add(TimeSpan.FromSeconds(clipLength));
                }
                targetPlaylist.Add(collectionItem);
            }
            PlayMediaCollection(targetPlaylist);
        }
        /// <summary>
        /// The shuffle question applies only to the order of items. Clip windows depend on
        /// clipLength alone. An Ok result returns without playing. If the dialog throws, playback
        /// continues unshuffled.
        /// </summary>
        public void WatchFilter(int clipLength)
        {
            try
            {
                DialogResult result = AddInHost.Current.MediaCenterEnvironment.Dialog("Shuffle playback of selected media?",
                    "Playback options", DialogButtons.Cancel | DialogButtons.Yes | DialogButtons.No, 30000, true);

                if (result.Equals(DialogResult.Ok))
                {
                    return;
                }

                //Determine if we need to shuffle 
                if (result.Equals(DialogResult.Yes))
                {
                    Random ran = new Random((int)DateTime.Now.Ticks);
                    ShuffleMediaList(MediaSelectionList, ran);
                }
            }
            catch { }

            bool shuffle = !clipLength.Equals(0);

            MediaCollection targetPlaylist = new MediaCollection();
            targetPlaylist.ContinueOnError = true;

            foreach (MediaListItem item in MediaSelectionList)
            {
                MediaCollectionItem collectionItem = new MediaCollectionItem();
                collectionItem.Media = item.SourceItem.Url;
                collectionItem.PlaybackFlags = MediaItemPlaybackCapabilities.Mutable
                | MediaItemPlaybackCapabilities.Seek
                | MediaItemPlaybackCapabilities.PlayRate
                | MediaItemPlaybackCapabilities.Download
                | MediaItemPlaybackCapabilities.Pause;

                if (shuffle)
                {
                    collectionItem.Start = SetSkip(item.SourceItem.Duration, clipLength);
                    collectionItem.End = collectionItem.Start;
                    collectionItem.End = collectionItem.End.Add(TimeSpan.FromSeconds(clipLength));
                }

                targetPlaylist.Add(collectionItem);
            }
            PlayMediaCollection(targetPlaylist);
        }
        #region Bound Components
        public bool IsNowPlaying
        {
            get
            {
                try
                {
                    return AddInHost.Current.MediaCenterEnvironment.MediaExperience.Transport.PlayState.Equals(PlayState.Playing);
                }
                catch
                {
                    return false;
                }
            }
        }
        public Settings UISettings
        {
            get { return _shellSettings; }
        }
        /// <summary>
        /// Color(0) is fully transparent when the Transparent setting is on; otherwise the
        /// background is black.
        /// </summary>
        public Microsoft.MediaCenter.UI.Color UIBackground
        {
            get 
            {
                if (_shellSettings.Transparent)
                    return new Microsoft.MediaCenter.UI.Color(0);
                else
                    return new Microsoft.MediaCenter.UI.Color(Microsoft.MediaCenter.UI.Colors.Black);
            }
        }
        public Command ShowEditTextBox
        {
            get { return _showEditTextBox; }
        }
        public string CurrentMediaCounterStr
        {
            // The index is shown 1-based; with no selection (-1), this reads "0 of N".
            get { return string.Format("{0} of {1} media items", MediaSelectionIndex+1,MediaSelectionList.Count); }
        }
        public Command OnScreenKeyboardActive
        {
            get { return _onscreenKeyboardShowing; }
        }
        public Command ButtonActive
        {
            get { return _buttonSelected; }
        }
        public bool ActivePlaylist
        {
            get { return _playlistActive; }
        }
        public Command RefreshMediaItemSelected
        {
            get { return _refreshMediaItemSelected; }
        }
        public string CurrentMenuButtonStr
        {
            get { return _buttonSelectedDescription; }
        }
        /// <summary>
        /// Builds a sentence from the filter stack. For two or more keywords, each name is followed
        /// by a comma and the final comma is cut off. With no filters, a single space is returned.
        /// </summary>
        public string CurrentFilterStr
        {
            get
            {
                if (_appliedFilters.Count > 0)
                {
                    int keywordCount = 0;
                    foreach (MediaFilter filter in _appliedFilters)
                    {
                        if (filter.Type.Equals(FilterTypeEnum.Keyword))
                        {
                            keywordCount++;
                        }
                    }
                    StringBuilder build = new StringBuilder();
                    build.Append("Media ");
                    StringBuilder keyBuilder = new StringBuilder();
                    foreach (MediaFilter filter in _appliedFilters)
                    {
                        if (filter.Type.Equals(FilterTypeEnum.Year))
                            build.AppendFormat("from the year {0} ", filter.Value);

                        if (filter.Type.Equals(FilterTypeEnum.Similar))
                            build.AppendFormat("like '{0}' ", filter.Name);

                        if (filter.Type.Equals(FilterTypeEnum.Keyword))
                        {
                            if (keywordCount > 1)
                            {
                                keyBuilder.AppendFormat("'{0}',", filter.Name);
                            }
                            else
                            {
                                keyBuilder.AppendFormat("'{0}'", filter.Name);
                            }
                        }
                    }
                    if (keywordCount > 1)
                        build.AppendFormat("with the search filters {0}", keyBuilder.ToString().Substring(0, keyBuilder.Length - 1));
                    else if (keywordCount == 1)
                        build.AppendFormat("with the search filter {0}", keyBuilder.ToString());

                    return build.ToString();
                }
                else
                    return " ";
            }
        }
        public Command TransitionMediaList
        {
            get { return _transitionMediaList; }
        }
        public Command MenuDropdownShow
        {
            get { return _menuDropdownShow; }
        }
        public Command MenuContextShow
        {
            get { return _menuContextShow; }
        }
        public Command MediaFilterApplied
        {
            get { return _mediaFilterApply; }
        }
        public Command MenuContextChange
        {
            get { return _menuContextChange; }
        }
        public Choice FilterList
        {
            get { return _filterBar; }
        }
        public Choice PopupMenuList
        {
            get { return _popupMenuItems; }
        }
        public MediaList MediaSelectionList
        {
            get { return _mediaSelectionItems; }
            set { _mediaSelectionItems = value; }
        }
        public Command MediaFilterRefreshed
        {
            get { return _mediaFilterRefreshed; }
        }
        public Command MediaFilterNew
        {
            get { return _mediaFilterNew; }
        }
        public Command MediaSelectionNew
        {
            get { return _mediaSelectionNew; }
        }
        public Command PopupMenuChangeState
        {
            get { return _popupMenuChangeState; }
        }
        public Command MediaListRefreshed
        {
            get { return _mediaListRefreshed; }
        }

        public bool MultipleInput
        {
            get { return _popupMenuOff; }
            set 
            { 
                _popupMenuOff = value;
                _popupMenuChangeState.Invoke();
            }
        }

        public int MediaSelectionIndex
        {
            get { return _mediaSelectionIndex; }
            set 
            { 
                _mediaSelectionIndex = value;
                _mediaSelectionNew.Invoke();
            }
        }
        /// <summary>
        /// A missing or wrong-typed selection is swallowed, and an empty string is returned.
        /// </summary>
        public string MediaFilterCurrentInstruction
        {
            get
            {
                string message = "";
                try
                {
                    MediaFilter filter = (MediaFilter)_filterBar.Chosen;
                    if (filter.Type.Equals(FilterTypeEnum.Navigation))
                        message = "Click for previous navigation options";
                    if (filter.Type.Equals(FilterTypeEnum.Year))
                    {
                        if (filter.Name.Equals("All"))
                            message = "";
                        else
                            message = "Click to filter by month";
                    }
                }
                catch { }
                
                return message;
            }
        }
        /// <summary>
        /// Item counts come from the timeline month totals rather than from the current selection
        /// list.
        /// </summary>
        public string MediaFilterCurrentDetail
        {
            get
            {
                string result = "";
                try
                {
                    MediaFilter filter = (MediaFilter)_filterBar.Chosen;

                    if (filter.Type.Equals(FilterTypeEnum.Month))
                    {
                        int i = _appliedFilters.Count - 1;
                        MediaFilter year = (MediaFilter)_appliedFilters[i];

                        if (year.Type.Equals(FilterTypeEnum.Year))
                        {
                            long count = _mediaTimeLines[Convert.ToInt32(year.Value)].AvailableMonths[Convert.ToInt32(filter.Value)].Count;
                            result = string.Format("{0} media items", count);
                        }
                        else
                            result = "TOBE";
                    }
                    if (filter.Type.Equals(FilterTypeEnum.Year))
                    {
                        if (filter.Name.Equals("All"))
                        {
                            long count = _filteredMediaItems.MediaItems.Count;
                            result = string.Format("{0} media items", count);
                        }
                        else
                        {
                            long count = 0;
                            foreach (MediaTimeLineMonth item in _mediaTimeLines[Convert.ToInt32(filter.Value)].AvailableMonths.Values)
                                count = count + item.Count;
                            result = string.Format("{0} media items", count);
                        }
                    }
                }
                catch { }

                return result;
            }
        }
        public string MediaFilterCurrentDescription
        {
            get
            {
                string result = "";
                try
                {
                    MediaFilter filter = (MediaFilter)_filterBar.Chosen;

                    if (filter.Type.Equals(FilterTypeEnum.Month))
                    {
                        int i = _appliedFilters.Count - 1;
                        MediaFilter year = (MediaFilter)_appliedFilters[i];

                        if (year.Type.Equals(FilterTypeEnum.Year))
                        {
                            string month = _mediaTimeLines[Convert.ToInt32(year.Value)].AvailableMonths[Convert.ToInt32(filter.Value)].MonthLong;
                            result = string.Format("browse media from {0} {1}", month, year.Name);
                        }
                        else
                            result = "TOBE";
                    }
                    if (filter.Type.Equals(FilterTypeEnum.All))
                    {
                        result = "browse all discovered media";
                    }
                    if (filter.Type.Equals(FilterTypeEnum.Year))
                    {
                        result = string.Format("browse media from {0}", filter.Name);
                    }
                }
                catch { }

                return result;
            }
        }
        public MediaListItem MediaSelectionCurrent
        {
            get 
            {
                if (_mediaSelectionIndex.Equals(-1))
                    return new MediaListItem();
                return (MediaListItem)_mediaSelectionItems[_mediaSelectionIndex];
            }
        }
        /// <summary>
        /// Duration is in milliseconds, and -1 means unknown. Hours are folded into minutes:
        /// 4,500,000 ms is 1h15m and shows as "|75 minutes". Under one minute, seconds are shown
        /// instead.
        /// </summary>
        public string MediaTimeLength
        {
            get
            {
                ClipShowMetadata temp = MediaSelectionCurrent.SourceItem;
                if (temp.Duration.Equals(-1))
                    return " ";

                string amount = "";
                string descriptor = "minutes";
                TimeSpan span = TimeSpan.FromMilliseconds(temp.Duration);
                if (span.Hours.Equals(0))
                {
                    amount = span.Minutes.ToString();
                    if (span.Minutes.Equals(0))
                    {
                        amount = span.Seconds.ToString();
                        descriptor = "seconds";
                    }
                    else
                        if (span.Minutes.Equals(1))
                            descriptor = "minute";
                }
                else
                    amount = ((span.Hours * 60) + span.Minutes).ToString();

                string retVal = string.Format("|{0} {1}", amount, descriptor);
                
                return retVal;
            }
        }
        public EditTextTypeEnum EditTextType
        {
            get { return _textType; }
            set { _textType = value; }
        }
        #endregion
    }
}
