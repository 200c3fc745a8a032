/*
 * Runs the browsing side of a Media Center add-in: it gathers a video library through a Notifier,
 * builds a year and month filter bar from it, turns year, month, keyword, similar and "All"
 * filters into the list the user browses, and plays single items, timed clips or a user playlist.
 * Library data arrives through MediaAvailable_NotifierAlert, is moved onto the UI thread by
 * InitializeListsFromSearch, and the timeline is built by PrepTimeline on a worker thread and
 * published by PostTimeline, which calls PopulateYearTimeline. A filter choice goes through
 * ChangeViewByFilter, which either reuses a cached list or runs PrepFilter on a worker thread and
 * PostFilter on the UI thread. _filteredMediaItems, _appliedFilters, _currentFilter and the two
 * list caches are shared by all of these paths. The UI learns of every change only through the
 * Command fields, which are invoked after the state they describe has been updated.
 */
namespace ClipShowShell.Code {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using ClipShow2.MediaFinder;
    using ClipShow2.MediaTypes;
    using ClipShow2.LibraryManager;
    using ClipShow2.Storage;
    using Microsoft.MediaCenter;
    using Microsoft.MediaCenter.Hosting;
    using Microsoft.MediaCenter.UI;
    
    /// <summary>
    /// Holds the whole browsing state for the add-in's UI and exposes it through properties and
    /// Commands that markup binds to.
    /// </summary>
    public class BrowserShell : ModelItem {
        /// <summary>
        /// Only year and month lists with more than this many items are kept in _mediaListCache;
        /// smaller lists are rebuilt by PrepFilter each time they are chosen.
        /// </summary>
        private const long MEDIALIST_CACHE_SETTING = 100;
        
        /// <summary>
        /// Position of the selected entry in MediaSelectionList; -1 means nothing is selected, and
        /// MediaSelectionCurrent then returns an empty item.
        /// </summary>
        private int _mediaSelectionIndex = -1;
        
        /// <summary>
        /// Exposed as MultipleInput; every change through that setter also fires
        /// _popupMenuChangeState.
        /// </summary>
        private bool _popupMenuOff = true;

        /// <summary>
        /// Built lists keyed by year, as "2008", or by year and month, as "2008:2"; PostFilter
        /// fills it and ChangeViewByFilter reads it.
        /// </summary>
        private Dictionary<string, ArrayListDataSet> _mediaListCache;
        
        /// <summary>
        /// Total play time for each key in _mediaListCache, so a cache hit can restore the "play
        /// all" length without walking the list again.
        /// </summary>
        private Dictionary<string, TimeSpan> _mediaListCacheTS;
        
        /// <summary>
        /// Set by PlayMenuOptions: true when the clip-length dropdown was opened for the user's
        /// playlist, false when it was opened for the current filtered list.
        /// </summary>
        private bool _dropdownPlaylist;
        
        /// <summary>
        /// Filters in the order they were applied; navigation and the detail texts read the last
        /// entry, and month lookups use the first Year entry.
        /// </summary>
        private ArrayList _appliedFilters = new ArrayList();
        
        /// <summary>
        /// Filter whose result is on screen; ChangeViewByFilter compares against it and PostFilter
        /// chooses its branch from it.
        /// </summary>
        private MediaFilter _currentFilter = new MediaFilter();
        
        /// <summary>
        /// Base set that year and month filters select from; keyword and similar searches replace
        /// it with their results.
        /// </summary>
        private ClipShowContent _filteredMediaItems;
        
        private MediaList _mediaSelectionItems;
        
        /// <summary>
        /// Each Command below is a signal for the UI: Invoke tells the bound markup that the
        /// matching part of the state has changed.
        /// </summary>
        private Command _mediaFilterRefreshed;
        
        private Command _mediaSelectionNew;
        
        private Command _popupMenuChangeState;
        
        private Command _mediaListRefreshed;
        
        private Command _menuContextChange;
        
        private Command _menuContextShow;
        
        private CommandBarItem _currentContextMenuItem = new CommandBarItem("none");
        
        private Command _refreshMediaItemSelected;
        
        private Command _buttonSelected;
        
        private Command _onscreenKeyboardShowing;
        
        private Command _transitionMediaList;
        
        private Command _menuDropdownShow;

        private Command _flipThumbs;

        private Command _showEditTextBox;

        private Command _showWaiting;

        private Command _mediaGatheringCompleted;
        
        private Choice _popupMenuItems;
        
        /// <summary>
        /// Becomes true on the first playlist add or remove and is cleared by ResetFilter.
        /// </summary>
        private bool _playlistActive = false;

        /// <summary>
        /// The user's playlist; group entries are queued as their member clips, never as the group
        /// item itself.
        /// </summary>
        private ArrayList _workingQueue;

        /// <summary>
        /// Year to month breakdown of _filteredMediaItems, replaced as a whole by PostTimeline.
        /// </summary>
        private Dictionary<int, MediaTimeLineYear> _mediaTimeLines;

        /// <summary>
        /// Read through CurtainCounter, whose getter increments it on every read.
        /// </summary>
        private int _curtainCounter = 0;

        /// <summary>
        /// The filter bar shown to the user: years, or "back" followed by months once a year is
        /// opened.
        /// </summary>
        private Choice _filterBar;

        private Command _mediaFilterNew;

        private Command _mediaFilterApply;

        /// <summary>
        /// Tells ProcessEditText whether the entered text is a search or a playlist name.
        /// </summary>
        private EditTextTypeEnum _textType;

        private String _buttonSelectedDescription;

        private bool _mediaSearchFinished = false;

        /// <summary>
        /// Total length of the listed items, shown by CurrentPlayAllStr.
        /// </summary>
        private TimeSpan _contentDuration = new TimeSpan();

        private Settings _shellSettings;

        Notifier _resetAvailable;

        /// <summary>
        /// Initialize runs first so that the Commands and settings exist before the notifier can
        /// report anything; the notifier is then wired and started, and ResetFilter repeats the
        /// same start sequence.
        /// </summary>
        public BrowserShell() {

            this.Initialize();
            
            // media available
            _mediaListCache = new Dictionary<string, ArrayListDataSet>();

            _mediaListCacheTS = new Dictionary<string, TimeSpan>();

            Notifier _mediaFinder = new Notifier();

            _mediaFinder.NotifierAlert += new NotifierEventHandler(this.MediaAvailable_NotifierAlert);
            
            _mediaFinder.NotifierException += new NotifierExceptionHandler(this.MediaAvailable_NotifierException);

            _mediaFinder.Start();

            _filteredMediaItems = new ClipShowContent();
        }

        /// <summary>
        /// Completion comes with the notifier's alert (InitializeListsFromSearch); a "Finish" text
        /// marks it too. Any other text is an error: it is shown and the add-in closes.
        /// </summary>
        private void MediaAvailable_NotifierException(object sender, NotifierExceptionArgs e) {
            if (e.NotifierExceptionText.Equals("Finish")) {
                _mediaSearchFinished = true;
                _mediaGatheringCompleted.Invoke();
            }
            else {
                // The dialog is shown before the application is closed, so the user sees the
                // message first.
                AddInHost.Current.MediaCenterEnvironment.Dialog(e.NotifierExceptionText, "Media Search", DialogButtons.Ok, 30000, true);
                AddInHost.Current.ApplicationContext.CloseApplication();
            }
        }

        /// <summary>
        /// The notifier raises this on its own thread, so the work is handed to the UI thread
        /// through DeferredInvoke with the event arguments.
        /// </summary>
        private void MediaAvailable_NotifierAlert(object sender, NotifierEventArgs e) {
            // need to invoke this on the UI thread
            Application.DeferredInvoke(new DeferredHandler(this.InitializeListsFromSearch), e);
        }

        /// <summary>
        /// Runs on the UI thread with the library the search reports, which replaces the current
        /// set and completes the gathering; the cached year and month lists are dropped because they
        /// are now stale. The timeline is built into a new dictionary on a worker thread and swapped
        /// in by PostTimeline, so the live timeline is never half-filled.
        /// </summary>
        public void InitializeListsFromSearch(object Val) {
            NotifierEventArgs eventArgs = (NotifierEventArgs)Val;

            try {
                // The new set is filled before it is swapped in, since a worker may be reading the set.
                ClipShowContent gathered = new ClipShowContent();
                // Copies the reported items into the new set rather than keeping the notifier's
                // list itself.
                gathered.MediaItems.AddRange(eventArgs.NotifierLibrary.MediaItems);
                _filteredMediaItems = gathered;
                _mediaListCache.Clear();
                
                // media timelines
                Dictionary<int, MediaTimeLineYear> _timeWork = new Dictionary<int, MediaTimeLineYear>();
                // PrepTimeline fills _timeWork on a worker thread, then PostTimeline runs on the
                // UI thread with the same dictionary.
                Application.DeferredInvokeOnWorkerThread(new DeferredHandler(this.PrepTimeline), new DeferredHandler(this.PostTimeline), _timeWork);

                // A Thumbs object is started on the reported library.
                new Thumbs(eventArgs.NotifierLibrary).Start();

                // The gathered library is handed to StorageEngine to be saved.
                StorageEngine.PersistMediaLibrary(_filteredMediaItems);
            }
            catch (SystemException ex) {
                // A failure is reported but does not stop the gathering from being marked complete
                // below.
                Debug.WriteLine(ex.Message);
                AddInHost.Current.MediaCenterEnvironment.Dialog(ex.Message, "Media Search", DialogButtons.Ok, 30000, true);
            }
            _mediaSearchFinished = true;
            _mediaGatheringCompleted.Invoke();
        }

        /// <summary>
        /// Takes a library that is already known, replaces the base set with that same object and
        /// rebuilds the timeline; unlike a fresh search it does not clear the list cache.
        /// </summary>
        public void InitializeListsFromReset(object Val)
        {
            NotifierEventArgs temp = (NotifierEventArgs)Val;
            _filteredMediaItems = temp.NotifierLibrary;
            Dictionary<int, MediaTimeLineYear> timeline = new Dictionary<int, MediaTimeLineYear>();
            Application.DeferredInvokeOnWorkerThread(new DeferredHandler(PrepTimeline), new DeferredHandler(PostTimeline), timeline);
            
        }
        /// <summary>
        /// Starts the browser from a given library: with an empty URL it builds the timeline as
        /// usual, otherwise it jumps straight to media like the item at that URL through
        /// MoreVideoHook, without rebuilding the timeline here.
        /// </summary>
        public void InitializeLists(ClipShowContent source, string moreVideoContextUrl)
        {
            _filteredMediaItems = source;
            if (moreVideoContextUrl.Equals(""))
            {
                Dictionary<int, MediaTimeLineYear> timeline = new Dictionary<int, MediaTimeLineYear>();
                Application.DeferredInvokeOnWorkerThread(new DeferredHandler(PrepTimeline), new DeferredHandler(PostTimeline), timeline);
            }
            else
                MoreVideoHook(moreVideoContextUrl);
        }

        /// <summary>
        /// Creates every Command and the working lists, and loads the settings that sorting and the
        /// background colour read; it must run before any Command is invoked.
        /// </summary>
        public void Initialize() {            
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

            _flipThumbs = new Command();

            _showWaiting = new Command();

            _mediaGatheringCompleted = new Command();

            _shellSettings = StorageEngine.GetSettings();
        }
        
        /// <summary>
        /// Adds up the durations (milliseconds) of a list, skipping items marked -1; a group counts
        /// its own Duration plus GroupDuration. Example: two clips of 40 and 50 minutes give
        /// "(1h30m)".
        /// </summary>
        internal static String MediaListLength(ArrayList source) {
            TimeSpan timeWork = new TimeSpan();
            
            foreach (ClipShowMetadata media in source) {   
                if (!media.Duration.Equals(-1)) {
                    if (media.IsGroupItem) {
                        timeWork += TimeSpan.FromMilliseconds(media.Duration + media.GroupDuration);
                    }
                    else {
                        timeWork += TimeSpan.FromMilliseconds(media.Duration);
                    }
                }
            }

            return TimeLengthInd(timeWork);
        }

        /// <summary>
        /// Formats a length as a short label. Examples: 45 minutes gives "(45m)", 2 hours gives
        /// "(2h)", 26 hours 5 minutes gives "(26h5m)", anything under a minute gives an empty
        /// string.
        /// </summary>
        internal static String TimeLengthInd(TimeSpan source) {
            String lengthWork = "";
            
            if (((int)source.TotalHours).Equals(0))
            {
                if (source.Minutes.Equals(0))
                {
                    lengthWork = "";
                }
                else
                {
                    // Only the second argument is referenced in the format, so the hours argument
                    // is ignored here; the hour count is 0 in this branch anyway.
                    lengthWork = (String.Format("({1}m)", source.Hours, source.Minutes));
                }       
            }
            else
            {
                if (source.Minutes.Equals(0))
                {
                    lengthWork = (String.Format("({0}h)", (int)source.TotalHours));
                }
                else
                {
                    lengthWork = (String.Format("({0}h{1}m)", (int)source.TotalHours, source.Minutes));
                }                
            }

            return lengthWork;
        }
        
        /// <summary>
        /// Builds a search query from topics separated by ';' and the applied filters, and returns
        /// what SearchEngine.QueryWindowsSearchKeyword finds for it. Example: topics "beach;sunset"
        /// with a keyword filter "dog" give "(dog) AND (beach OR sunset)".
        /// </summary>
        internal static ClipShowContent BuildMediaList(String parentTopics, ClipShowContent source, ArrayList parentFilter) {
            ClipShowContent targetMedia = new ClipShowContent();

            // set up all our confusing boolean grouping here (sorry to anyone that has to read this code)
            String[] keywords = parentTopics.Split(';');
            if (keywords.Length > 0) {
                StringBuilder searchParamWork = new StringBuilder();
                StringBuilder andWork = new StringBuilder();
                String fullSearchParam = "";

                // temp string to keep track of our dates
                String dateFilters = "";

                // Keyword filters are joined with AND; for Year filters only the last one in the
                // list is kept, because each one overwrites dateFilters.
                foreach (MediaFilter filter in parentFilter) {
                    if (filter.Type.Equals(FilterTypeEnum.Keyword)) {
                        andWork.AppendFormat("{0} AND ", filter.Value);
                    }
                    if (filter.Type.Equals(FilterTypeEnum.Year))
                    {
                        DateTime dateStart = new DateTime(Convert.ToInt32(filter.Value), 1, 1);
                        DateTime dateEnd = new DateTime(Convert.ToInt32(filter.Value), 12, 31);
                        // The days are formatted as short dates of the current culture, with no
                        // time of day.
                        dateFilters = String.Format("date:{0:d}..{1:d} ", dateStart, dateEnd);
                    }                        
                }

                foreach (string childtopic in keywords)
                    searchParamWork.AppendFormat("{0} OR ", childtopic);
                // Cuts the trailing " OR " (four characters) left by the loop.
                searchParamWork.Remove(searchParamWork.Length - 4, 4);                                

                // Any keyword filter makes andWork at least five characters long, so this test
                // means "at least one keyword"; the trailing " AND " is then cut off.
                if (andWork.Length > 1) {
                    andWork.Remove(andWork.Length - 5, 5);
                    fullSearchParam = String.Format("({0}) AND ({1})", andWork.ToString(), searchParamWork.ToString());
                }
                else {
                    fullSearchParam = searchParamWork.ToString();
                }

                if (dateFilters.Length > 0) {
                    // The date range is appended after the keyword part, separated by a space.
                    fullSearchParam = String.Format("{0} {1}", fullSearchParam, dateFilters);
                }                    

                targetMedia = SearchEngine.QueryWindowsSearchKeyword(fullSearchParam);
            }

            return targetMedia;
        }

        /// <summary>
        /// Puts the whole base set into temp; this is how the "All" filter is served.
        /// </summary>
        internal static ArrayListDataSet BuildMediaList(ClipShowContent source, ArrayListDataSet temp) {
            temp.CopyFrom(source.MediaItems);
            return temp;
        }

        /// <summary>
        /// Appends to temp every item created from startDate on whose calendar day is not after
        /// endDate. The end test uses only the date, so an end of 31 December 2008 at midnight
        /// still admits a clip shot that evening. temp is not cleared here; PrepFilter clears it
        /// first.
        /// </summary>
        internal static ArrayListDataSet BuildMediaList(DateTime startDate, DateTime endDate, ClipShowContent source, ArrayListDataSet temp) {
            foreach (ClipShowMetadata media in source.MediaItems)
            {
                if (DateTime.Compare(media.CreationDateTime, startDate) >= 0)
                {
                    if (DateTime.Compare(media.CreationDateTime.Date, endDate) <= 0)
                        temp.Add(media);
                }
            }
            return temp;
        }

        /// <summary>
        /// Picks a random start offset inside an item of sourceDuration milliseconds for clip
        /// playback. Example: a 5 minute item gives a minute from 0 to 3 and a second from 0 to 58,
        /// since Random.Next excludes its upper bound. Any exception gives a zero offset.
        /// </summary>
        internal static TimeSpan SetSkip(long sourceDuration, int clipLength) {
            // Seeded from the low 32 bits of the current tick count.
            Random skipRandom = new Random((int)DateTime.Now.Ticks);
            try {
                // One millisecond is 10,000 ticks.
                TimeSpan duration = new TimeSpan(sourceDuration * 10000);
                int minute = 0;
                int second = 0;
                int hour = 0;

                // build skip time and randomize result
                if (duration.Hours > 1)
                {
                    hour = skipRandom.Next(0, duration.Hours - 1);
                    minute = skipRandom.Next(0, 59);
                    second = skipRandom.Next(0, 59);
                }
                else
                {
                    if (duration.Minutes > 1)
                    {
                        minute = skipRandom.Next(0, duration.Minutes - 1);
                        second = skipRandom.Next(0, 59);
                    }
                    else
                    {
                        // Items of up to a minute and a half pick only a second below the Seconds
                        // component.
                        second = skipRandom.Next(0, duration.Seconds);
                    }
                }

                return new TimeSpan(hour, minute, second);
            }
            catch {
                return new TimeSpan(0);
            }
        }
        
        /// <summary>
        /// Shuffles in place: each position is swapped with a random position anywhere in the list.
        /// A null list is left alone.
        /// </summary>
        internal static void ShuffleMediaList(MediaList arrayList, Random random) {
            if ((arrayList == null))
                return;
            int arrayCount = arrayList.Count;
            for (int arrayLoop = 0; (arrayLoop < arrayCount); arrayLoop++) {
                MediaListItem value = ((MediaListItem)(arrayList[arrayLoop]));
                int index = random.Next(arrayCount);
                arrayList[arrayLoop] = arrayList[index];
                arrayList[index] = value;
            }
        }

        /// <summary>
        /// Runs a search built only from the applied filters. Example: keyword filters "dog" and
        /// "park" with a Year filter 2008 give "dog AND park date:..." with the year's first and
        /// last day as short dates.
        /// </summary>
        internal static ClipShowContent BuildMediaList(ClipShowContent source, ArrayList parentFilter) {
            StringBuilder searchParamWork = new StringBuilder();

            String dateFilters = "";

            if (parentFilter.Count > 0) {
                foreach (MediaFilter filter in parentFilter) {
                    if (filter.Type.Equals(FilterTypeEnum.Keyword)) {
                        searchParamWork.AppendFormat("{0} AND ", filter.Value);
                    }

                    if (filter.Type.Equals(FilterTypeEnum.Year))
                    {
                        DateTime dateStart = new DateTime(Convert.ToInt32(filter.Value), 1, 1);
                        DateTime dateEnd = new DateTime(Convert.ToInt32(filter.Value), 12, 31);
                        dateFilters = String.Format("date:{0:d}..{1:d} ", dateStart, dateEnd);
                    }   
                }
            }

            // PrepFilter calls this only for a Keyword filter, which ChangeViewByKeyword has added
            // to the list, so there is a trailing " AND " (five characters) to cut.
            searchParamWork.Remove(searchParamWork.Length - 5, 5);
            
            if (dateFilters.Length > 0) {
                searchParamWork.AppendFormat(" {0}", dateFilters);
            }

            return SearchEngine.QueryWindowsSearchKeyword(searchParamWork.ToString());
        }

        /// <summary>
        /// Wraps each metadata item in a new MediaListItem and sets the wrapped list as the Source
        /// of a new MediaList.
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
        /// Runs on a worker thread and fills the dictionary it is given with one entry per year
        /// and, inside it, one per month. The first item of a month creates the month entry; later
        /// items of that month call IncrementMedia on it. It reads _filteredMediaItems but writes
        /// only to the passed dictionary, which PostTimeline then swaps in.
        /// </summary>
        protected internal void PrepTimeline(object args) {
            Dictionary<int, MediaTimeLineYear> yearWork = (Dictionary<int, MediaTimeLineYear>)args;

            foreach (ClipShowMetadata video in _filteredMediaItems.MediaItems) {
                if (!yearWork.ContainsKey(video.CreationDateTime.Year)) {
                    MediaTimeLineYear newYear = new MediaTimeLineYear(video.CreationDateTime.Year);
                    MediaTimeLineMonth newMonth = new MediaTimeLineMonth(video.CreationDateTime.Month);

                    newYear.AvailableMonths.Add(video.CreationDateTime.Month, newMonth);
                    yearWork.Add(video.CreationDateTime.Year, newYear);
                }
                else {
                    if (yearWork[video.CreationDateTime.Year].AvailableMonths.ContainsKey(video.CreationDateTime.Month))
                        yearWork[video.CreationDateTime.Year].AvailableMonths[video.CreationDateTime.Month].IncrementMedia();
                    else {
                        MediaTimeLineMonth newMonth = new MediaTimeLineMonth(video.CreationDateTime.Month);
                        yearWork[video.CreationDateTime.Year].AvailableMonths.Add(video.CreationDateTime.Month, newMonth);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. The year bar is rebuilt: while a year is the current filter, that
        /// year stays selected; after a keyword or similar search it may offer "All" as well.
        /// </summary>
        protected internal void PostTimeline(object args) {
            _mediaTimeLines = (Dictionary<int, MediaTimeLineYear>)args;

            if (_mediaTimeLines.Count > 0) {
                if (CurrentFilter.Type.Equals(FilterTypeEnum.Year)) {
                    this.PopulateYearTimeline(Convert.ToInt32(CurrentFilter.Value));
                }   
                else {
                    // 1800 is the marker PopulateYearTimeline treats as "no year selected".
                    this.PopulateYearTimeline(1800);
                }
            }
        }

        /// <summary>
        /// Rebuilds _filterBar with one Year filter per timeline year, sorted by the user's sort
        /// setting, and fires _mediaFilterRefreshed. prevYear names the year to preselect, or is
        /// 1800 for none.
        /// </summary>
        internal void PopulateYearTimeline(int prevYear) {
            _filterBar = new Choice();

            int indexWork = 0;

            ArrayListDataSet filters = new ArrayListDataSet();
            foreach (int year in _mediaTimeLines.Keys)
            {
                MediaFilter filterCurr = new MediaFilter(year.ToString(), FilterTypeEnum.Year, year.ToString());
                filters.Add(filterCurr);
            }            

            BrowserShell.SortFilterList(filters, _shellSettings.MediaSortOption);

            // "All" is offered only with no year selected, while a keyword or similar search is
            // applied and the results span more than one year.
            if (prevYear == 1800) {
                foreach (MediaFilter filter in _appliedFilters) {
                    if (filter.Type.Equals(FilterTypeEnum.Keyword) || filter.Type.Equals(FilterTypeEnum.Similar)) {
                        if (_mediaTimeLines.Count > 1) {
                            filters.Insert(0, new MediaFilter("All", FilterTypeEnum.All, "All"));
                            break;
                        }
                    }
                }
            }

            if (!prevYear.Equals(1800)) {
                // Starting at 1 loses nothing: if the wanted year sits at index 0, indexWork keeps
                // its default of 0. No "All" entry is present here, because it is only added when
                // prevYear is 1800.
                for (int x = 1; x < filters.Count; x++) {
                    MediaFilter filter = (MediaFilter)filters[x];
                    if (Convert.ToInt32(filter.Value).Equals(prevYear)) {
                        indexWork = x;
                        break;
                    }
                }
            }

            _filterBar.Options = filters;
            if (!prevYear.Equals(1800)) {                
                _filterBar.DefaultIndex = indexWork;
            }

            _mediaFilterRefreshed.Invoke();
        }

        /// <summary>
        /// Sorts in place with the comparer that matches the option; an option with no match leaves
        /// the order unchanged.
        /// </summary>
        internal static void SortList(ArrayListDataSet source, SortOptions targetOption) {
            if (targetOption.Equals(SortOptions.ByDateReverse)) {
                MediaByDateReverseComparer comparer = new MediaByDateReverseComparer();
                source.Sort(comparer);
            }

            if (targetOption.Equals(SortOptions.ByDate)) {
                MediaByDateComparer comparer = new MediaByDateComparer();
                source.Sort(comparer);
            }

            if (targetOption.Equals(SortOptions.ByName)) {
                MediaByNameComparer comparer = new MediaByNameComparer();
                source.Sort(comparer);
            }
        }

        /// <summary>
        /// Sorts year or month filters in place; the by-name option uses the same reverse order as
        /// ByDateReverse.
        /// </summary>
        internal static void SortFilterList(ArrayListDataSet source, SortOptions targetOption) {
            if (targetOption.Equals(SortOptions.ByDateReverse))
            {
                YearReverseComparer comparer = new YearReverseComparer();
                source.Sort(comparer);
            }

            if (targetOption.Equals(SortOptions.ByDate))
            {
                YearComparer comparer = new YearComparer();
                source.Sort(comparer);
            }

            if (targetOption.Equals(SortOptions.ByName)) {
                YearReverseComparer comparer = new YearReverseComparer();
                source.Sort(comparer);
            }
        }

        /// <summary>
        /// Runs on a worker thread. The list passed in holds the filter at index 0; it is cleared
        /// and then reused to carry the result to PostFilter. Reassigning args only changes the
        /// local, so the result reaches PostFilter because every branch fills that same list.
        /// </summary>
        protected internal void PrepFilter(Object args) {
            ArrayListDataSet results = (ArrayListDataSet)args;
            MediaFilter filter = (MediaFilter)results[0];

            results.Clear();

            if (filter.Type.Equals(FilterTypeEnum.Similar)) {
                // Similar filters search with the item's topics combined with all applied filters.
                results.CopyFrom(BrowserShell.BuildMediaList(filter.Value, _filteredMediaItems, _appliedFilters).MediaItems);
                args = results;
            }

            if (filter.Type.Equals(FilterTypeEnum.Keyword)) {
                // Keyword filters search with all applied keyword and year filters, so each new
                // keyword narrows the previous ones.
                results.CopyFrom(BrowserShell.BuildMediaList(_filteredMediaItems, _appliedFilters).MediaItems);
                args = results;
            }            

            if (filter.Type.Equals(FilterTypeEnum.All)) {
                args = BrowserShell.BuildMediaList(_filteredMediaItems, results); 
            }

            if (filter.Type.Equals(FilterTypeEnum.Year)) {
                // The year range runs from 1 January to 31 December, inclusive through the
                // date-only end test.
                DateTime dateStart = new DateTime(Convert.ToInt32(filter.Value), 1, 1);
                DateTime dateEnd = new DateTime(Convert.ToInt32(filter.Value), 12, 31);
                args = BrowserShell.BuildMediaList(dateStart, dateEnd, _filteredMediaItems, results);
            }

            if (filter.Type.Equals(FilterTypeEnum.Month)) {
                MediaFilter yearVal = new MediaFilter();
                // Months take their year from the first Year filter in the applied list.
                foreach (MediaFilter filterCurr in  _appliedFilters) {
                    if (filterCurr.Type.Equals(FilterTypeEnum.Year)) {
                        yearVal = filterCurr;
                        break;
                    }
                }

                DateTime dateStart = new DateTime(Convert.ToInt32(yearVal.Value), Convert.ToInt32(filter.Value), 1);
                // Last day of the month. Example: year 2008, month "2" gives 1 February to 29
                // February 2008.
                DateTime dateEnd = dateStart.AddMonths(1).AddDays(-1);

                args = BrowserShell.BuildMediaList(dateStart, dateEnd, _filteredMediaItems, results);
            } 
        }

        /// <summary>
        /// Runs on the UI thread after PrepFilter. It chooses its branch from _currentFilter, which
        /// ChangeViewByFilter has already set to the filter being applied. It also recomputes the
        /// play-all total from zero whenever it replaces the list; an empty search keeps both.
        /// </summary>
        protected internal void PostFilter(object args) {
            if (_currentFilter.Type.Equals(FilterTypeEnum.Keyword) || _currentFilter.Type.Equals(FilterTypeEnum.Similar)) {
                // Search results replace the base set, and the timeline is rebuilt so the year bar
                // shows only the years the results cover.
                ArrayListDataSet mediaResults = (ArrayListDataSet)args;
                ArrayListDataSet workingSet = new ArrayListDataSet();
                if (mediaResults.Count > 0) {
                    BrowserShell.SortList(mediaResults, _shellSettings.MediaSortOption);
                    // A new set is swapped in rather than the current one changed, since a worker
                    // may still be counting or filtering the current one.
                    ClipShowContent results = new ClipShowContent();
                    results.MediaItems.AddRange(mediaResults);
                    _filteredMediaItems = results;
                    _contentDuration = new TimeSpan(0);
                    
                    foreach (ClipShowMetadata source in mediaResults) {
                        MediaListItem item = new MediaListItem(source);
                        workingSet.Add(item);
                        if (!item.SourceItem.Duration.Equals(-1)) {
                            if (item.SourceItem.IsGroupItem) {
                                _contentDuration += TimeSpan.FromMilliseconds(item.SourceItem.Duration + item.SourceItem.GroupDuration);
                            }
                            else {
                                _contentDuration += TimeSpan.FromMilliseconds(item.SourceItem.Duration);
                            }
                        }
                    }
                    
                    MediaSelectionList.Clear();
                    MediaSelectionList.Source = workingSet;

                    Dictionary<int, MediaTimeLineYear> _timeWork = new Dictionary<int, MediaTimeLineYear>();
                    // Rebuilds the timeline for the new base set on a worker thread.
                    Application.DeferredInvokeOnWorkerThread(new DeferredHandler(this.PrepTimeline), new DeferredHandler(this.PostTimeline), _timeWork);

                    _mediaListRefreshed.Invoke();

                    _mediaFilterApply.Invoke();
                    _mediaFilterNew.Invoke();
                }
                else {                                       
                    // An empty search is taken back out of the applied filters so it does not
                    // narrow later searches.
                    _appliedFilters.Remove(_currentFilter);
                    
                    try {                        
                        // A failure while showing the dialog is swallowed.
                        AddInHost.Current.MediaCenterEnvironment.Dialog(String.Format("No media items were found matching '{0}'", _currentFilter.Value), "clipShow Search", DialogButtons.Ok, 30000, true);
                    }
                    catch { }                    
                }                
            }
            else {
                ArrayListDataSet mediaResults = (ArrayListDataSet)args;
                // Year, month and "All" results are sorted by the user's setting and their total
                // length is recomputed.
                BrowserShell.SortList(mediaResults, _shellSettings.MediaSortOption);
                _contentDuration = new TimeSpan(0);

                ArrayListDataSet workingSet = new ArrayListDataSet();
                foreach (ClipShowMetadata source in mediaResults) {
                    MediaListItem item = new MediaListItem(source);

                    if (!item.SourceItem.Duration.Equals(-1)) {
                        if (item.SourceItem.IsGroupItem) {
                            _contentDuration += TimeSpan.FromMilliseconds(item.SourceItem.Duration + item.SourceItem.GroupDuration);
                        }
                        else {
                            _contentDuration += TimeSpan.FromMilliseconds(item.SourceItem.Duration);
                        }
                    }

                    workingSet.Add(item);
                }
                MediaSelectionList.Clear();
                MediaSelectionList.Source = workingSet;

                _mediaListRefreshed.Invoke();

                // Only lists above the cache threshold are stored; keywords are the year, as
                // "2008", or year and month, as "2008:2".
                if (workingSet.Count > MEDIALIST_CACHE_SETTING) {
                    String keyWork = "";

                    if (_currentFilter.Type.Equals(FilterTypeEnum.Month)) {
                        // The month key is built the same way ChangeViewByFilter builds it for its
                        // lookup.
                        MediaFilter yearVal = _appliedFilters.Cast<MediaFilter>().First(f => f.Type.Equals(FilterTypeEnum.Year));
                        keyWork = String.Format("{0}:{1}", yearVal.Value, _currentFilter.Value);
                    }

                    if (_currentFilter.Type.Equals(FilterTypeEnum.Year)) {
                        keyWork = _currentFilter.Value;
                    }

                    if (keyWork.Length > 0) {
                        // A key already in the cache is left unchanged.
                        if (!_mediaListCache.ContainsKey(keyWork)) {
                            _mediaListCache.Add(keyWork, workingSet);
                            // Clearing the list cache leaves the totals, so a key may be there already.
                            _mediaListCacheTS[keyWork] = _contentDuration;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the given items as a playlist named playListName through StorageEngine.CreateASX;
        /// any failure is shown as a dialog.
        /// </summary>
        internal static void SavePlaylist(String playListName, ArrayList source)
        {
            try
            {
                StorageEngine.CreateASX(source, playListName);
            }
            catch
            {
                AddInHost.Current.MediaCenterEnvironment.Dialog("Exception when saving the playlist", "Playlist", DialogButtons.Ok, 30000, true);
            }
        }

        /// <summary>
        /// Saves the settings and then resets the browser, which starts a fresh media search; if
        /// saving throws, the reset is skipped and the error is shown.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                StorageEngine.PersistSettings(_shellSettings);
                ResetFilter();
            }
            catch (SystemException ex)
            {
                AddInHost.Current.MediaCenterEnvironment.Dialog(ex.Message, "Save Settings", DialogButtons.Ok, 30000, true);
            }
        }



        /// <summary>
        /// Acts on a choice from the clip-length dropdown opened by PlayMenuOptions. The length
        /// becomes the clip length in seconds for BuildMCI, where 0 plays whole items;
        /// _dropdownPlaylist decides whether the playlist or the filtered list is played.
        /// </summary>
        public void ProcessDropdownMenuItem(CommandBarItem current) {
            if (!current.CommandLength.Equals(ClipLengths.Cancel)) {
                int currentLength = (int)current.CommandLength;

                if (_dropdownPlaylist) {
                    // For the full-length playlist the user is asked whether to save it first:
                    // Cancel closes the menu, Yes opens the text box so ProcessEditText can save
                    // and play, No plays without saving. Dialog failures are swallowed.
                    if (current.CommandLength.Equals(ClipLengths.All)) {
                        try
                        {
                            DialogResult response = AddInHost.Current.MediaCenterEnvironment.Dialog("Save this playlist?", "Playlist options", DialogButtons.Yes | DialogButtons.No | DialogButtons.Cancel, 30000, true);
                            if (response.Equals(DialogResult.Cancel))
                            {
                                _menuContextChange.Invoke();
                                return;
                            }
                            if (response.Equals(DialogResult.Yes))
                            {
                                _showEditTextBox.Invoke();
                            }
                            if (response.Equals(DialogResult.No))
                            {
                                _menuContextChange.Invoke();

                                this.WatchPlaylist(currentLength);
                            }
                        }
                        catch { }
                    }
                    else {
                        this.WatchPlaylist(currentLength);
                        _menuContextChange.Invoke();
                    }
                }
                else {
                    this.WatchFilter(currentLength);
                    _menuContextChange.Invoke();
                }
            }
            else {
                _menuContextChange.Invoke();
            }
        }

        /// <summary>
        /// Acts on a context-menu choice for the selected list entry; the command names compared
        /// here are the ones CheckMediaItemContext puts in the menu.
        /// </summary>
        public void ProcessContextMenuItem(CommandBarItem current) {
            _currentContextMenuItem = current;
            // The entry at _mediaSelectionIndex is the one acted on.
            MediaListItem source = ((MediaListItem)(MediaSelectionList[_mediaSelectionIndex]));
            if (!current.CommandName.Equals("Cancel")) {
                if (current.CommandName.Equals("Remove from playlist")) {
                    ManagePlaylist(source.SourceItem, true);
                }

                if (current.CommandName.Equals("Add to my playlist")) {
                    ManagePlaylist(source.SourceItem, false);
                }

                if (current.CommandName.Equals("Watch videos") || current.CommandName.Equals("Watch video")) {
                    PlaySingleMediaItem(source.SourceItem, 0);
                    _refreshMediaItemSelected.Invoke();
                }

                // With a collection already active the item (or each member of a group, at full
                // length) is appended to it; otherwise the item starts playing on its own.
                if (current.CommandName.Equals("Add to Now Playing")) {
                    MediaCollection mediaPlayer = new MediaCollection();
                    AddInHost.Current.MediaCenterEnvironment.MediaExperience.GetMediaCollection(mediaPlayer);

                    if (mediaPlayer.IsActive) {
                        if (source.SourceItem.IsGroupItem) {
                            foreach (ClipShowMetadata item in source.SourceItem.GroupItems) {
                                mediaPlayer.Add(BuildMCI(item, 0));
                            }
                        }
                        else {
                            MediaCollectionItem mci = new MediaCollectionItem();
                            mci.Media = source.SourceItem.Url;
                            mci.PlaybackFlags = (MediaItemPlaybackCapabilities)0x3F; 
                            mediaPlayer.Add(mci);  
                        }
                    }
                    else {
                        PlaySingleMediaItem(source.SourceItem, 0);
                    }

                    _refreshMediaItemSelected.Invoke();
                }

                // Only one similar filter is kept: the previous one is removed before the new one
                // is added. The cache is cleared before the new filter is applied.
                if (current.CommandName.Equals("Find like media")) {
                    foreach (MediaFilter filter in _appliedFilters) {
                        if (filter.Type.Equals(FilterTypeEnum.Similar)) {
                            // Removing inside the loop is followed at once by break, so the
                            // enumeration does not continue over the changed list.
                            _appliedFilters.Remove(filter);
                            break;
                        }
                    }
                    Topics topicBuilder = new Topics();
                    String searchParam = topicBuilder.BuildSingleTopic(source.SourceItem);

                    MediaFilter similarFilter = new MediaFilter(source.SourceItem.Title, FilterTypeEnum.Similar, searchParam);
                    _mediaListCache.Clear();
                    _appliedFilters.Add(similarFilter);
                    this.ChangeViewByFilter(similarFilter);
                }

                if (current.CommandName.Equals("Break apart grouping")) {
                    RemoveGrouping(source.SourceItem);
                }

                if (current.CommandName.Equals("Group by date")) {
                    CreateGrouping(source.SourceItem);
                }
                
            }
            else {
                _refreshMediaItemSelected.Invoke();
            }

            _menuContextChange.Invoke();
        }

        /// <summary>
        /// Finds the library item whose Url equals the local path of sourceUrl and shows media like
        /// it; if none matches, a dialog is shown and the add-in closes.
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
            // The check relies on a new ClipShowMetadata having no Url, so only a match sets it.
            if (item.Url != null)//We found this in our library
            {
                Topics indexer = new Topics();
                string keywords = indexer.BuildSingleTopic(item);
                // _currentFilter is set to "All" before the similar filter is applied.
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
        /// Merges every item created on the same calendar day as source into one group item that
        /// takes source's title, thumbnail and Url. Example: three clips of 60 s, 90 s and unknown
        /// length (-1) give GroupDuration 150,000 ms and the text "(3 clips grouped by date)".
        /// </summary>
        public void CreateGrouping(ClipShowMetadata source) {
            ArrayList groupitemsWork = new ArrayList();

            // Days are compared as short date strings of the current culture.
            String groupDate = source.CreationDateTime.ToShortDateString();
            ClipShowMetadata groupingItem = new ClipShowMetadata();

            groupingItem.Description = source.Description;
            groupingItem.Title = source.Title;
            // The group's own Duration is 0, so Duration plus GroupDuration equals the members'
            // total.
            groupingItem.Duration = 0;
            groupingItem.ThumbnailUrl = source.ThumbnailUrl;
            groupingItem.CreationDateTime = source.CreationDateTime;
            groupingItem.Url = source.Url;
            groupingItem.IsGroupItem = true;
            groupingItem.IsPlaylistItem = source.IsPlaylistItem;

            foreach (ClipShowMetadata clip in _filteredMediaItems.MediaItems) {
                if (groupDate.Equals(clip.CreationDateTime.ToShortDateString())) {
                    groupitemsWork.Add(clip);   
                    // A group already on that day gives its clips and their lengths, not itself.
                    if (!clip.IsGroupItem) groupingItem.GroupItems.Add(clip);

                    if (!clip.Duration.Equals(-1)) {
                        groupingItem.GroupDuration += clip.Duration;
                    }

                    // An existing group on that day also passes on its members, so they are
                    // removed from the base set too.
                    if (clip.IsGroupItem) {
                        groupingItem.GroupDuration += clip.GroupDuration;
                        groupingItem.GroupItems.AddRange(clip.GroupItems);
                        groupitemsWork.AddRange(clip.GroupItems);   
                    }
                }
            }

            groupingItem.Description = String.Format("{0}\n({1} clips grouped by date)", groupingItem.Description, groupingItem.GroupItems.Count);
            // A day with only the source item on it forms no group: the item is left in place and
            // the new group is dropped.
            if (groupitemsWork.Count > 1) {
                foreach (ClipShowMetadata grpitem in groupitemsWork) {
                    _filteredMediaItems.MediaItems.Remove(grpitem);
                    // The list entry that shares the group's Url, source's own entry, is switched
                    // to the group; the other members' entries are removed. Each removal is
                    // followed by break, so the loop does not continue over the changed list.
                    foreach (MediaListItem curritem in MediaSelectionList) {
                        if (curritem.SourceItem.Url.Equals(grpitem.Url)) {
                            if (curritem.SourceItem.Url.Equals(groupingItem.Url)) {
                                curritem.SourceItem = groupingItem;
                            }
                            else {
                                MediaSelectionList.Remove(curritem);
                            }                           
                            break;
                        }
                    }                    
                }
                _filteredMediaItems.MediaItems.Add(groupingItem);

                // The selection moves to the group's entry.
                int indexWork = 0;
                foreach (MediaListItem curritem in MediaSelectionList) {
                    if (curritem.SourceItem.Url.Equals(groupingItem.Url)) {
                        _mediaSelectionIndex = indexWork;
                        break;
                    }

                    indexWork++;
                }

                
            }
            else {
                groupingItem.IsGroupItem = false;
            }

            _refreshMediaItemSelected.Invoke();
        }        

        /// <summary>
        /// Adds source to the playlist, or removes it when IsPlaylistItem says it is already in it.
        /// A group marks and queues or unqueues each member clip, while the group item itself only
        /// gets its flag.
        /// </summary>
        public void ManagePlaylist(ClipShowMetadata source, bool IsPlaylistItem) {
            if (!IsPlaylistItem) {
                source.IsPlaylistItem = true;
                if (source.IsGroupItem) {
                    foreach (ClipShowMetadata clip in source.GroupItems) {
                        clip.IsPlaylistItem = true;
                        _workingQueue.Add(clip);
                    }
                }
                else
                    _workingQueue.Add(source);
            }
            else {
                source.IsPlaylistItem = false;
                if (source.IsGroupItem) {
                    foreach (ClipShowMetadata clip in source.GroupItems) {
                        clip.IsPlaylistItem = false;
                        _workingQueue.Remove(clip);
                    }
                }
                else
                    _workingQueue.Remove(source);
            }

            _refreshMediaItemSelected.Invoke();
            // Set even after a removal, so it stays true until ResetFilter.
            _playlistActive = true;
        }

        /// <summary>
        /// Replaces the selected group entry with its members, both in the list and in the base
        /// set, and then empties the group.
        /// </summary>
        public void RemoveGrouping(ClipShowMetadata source) {
            MediaSelectionList.RemoveAt(_mediaSelectionIndex);
            _filteredMediaItems.MediaItems.Remove(source);

            foreach (ClipShowMetadata clip in source.GroupItems) {
                clip.IsGroupItem = false;
                // Every member is inserted at the same index, so the members end up in reverse
                // order. Example: members A, B, C appear as C, B, A.
                MediaSelectionList.Insert(_mediaSelectionIndex, new MediaListItem(clip));
                _filteredMediaItems.MediaItems.Add(clip);
            }

            int indexWork = 0;
            // The selection moves to the first member, which after the reversal is the last one of
            // the block.
            ClipShowMetadata targetClip = ((ClipShowMetadata)source.GroupItems[0]);
            foreach (MediaListItem currItem in MediaSelectionList) {
                if (currItem.SourceItem.Url.Equals(targetClip.Url)) {
                    this._mediaSelectionIndex = indexWork;
                    break;
                }

                indexWork++;
            }

            source.GroupItems.Clear();

            _refreshMediaItemSelected.Invoke();
        }

        /// <summary>
        /// Changes the filter bar for a year or a "back" choice; a filter named "All" is ignored
        /// here. A year adds itself to the applied filters only if no year is there yet, then the
        /// bar switches to that year's months with "back" in front.
        /// </summary>
        public void ApplyFilter(MediaFilter Filter) {
            if (!Filter.Name.Equals("All")) {
                if (Filter.Type.Equals(FilterTypeEnum.Year)) {
                    bool isPresent = false;
                    foreach (MediaFilter curr in _appliedFilters) {
                        if (curr.Type.Equals(FilterTypeEnum.Year)) {
                            isPresent = true;
                            break;
                        }
                    }

                    if (!isPresent) {
                        _appliedFilters.Add(Filter);
                    }                    

                    _filterBar.Options.Clear();
                    ArrayListDataSet months = new ArrayListDataSet();
                    // Each month in the year's timeline becomes a Month filter whose value is the
                    // month number.
                    foreach (int month in _mediaTimeLines[Convert.ToInt32(Filter.Value)].AvailableMonths.Keys) {
                        MediaTimeLineMonth mediaMonth = _mediaTimeLines[Convert.ToInt32(Filter.Value)].AvailableMonths[month];
                        MediaFilter monthFilter = new MediaFilter(mediaMonth.MonthAbbr, FilterTypeEnum.Month, month.ToString());
                        months.Add(monthFilter);
                    }

                    BrowserShell.SortFilterList(months, _shellSettings.MediaSortOption);

                    months.Insert(0, new MediaFilter("back", FilterTypeEnum.Navigation, "back"));

                    _filterBar.Options = months;
                    // Index 1 preselects the first month, after "back".
                    _filterBar.DefaultIndex = 1;
                    _mediaFilterApply.Invoke();
                    _mediaFilterRefreshed.Invoke();
                }

                // "back" looks at the last applied filter: a Year is removed and the year bar
                // returns with that year preselected; anything else is applied again through
                // ChangeViewByFilter.
                if (Filter.Type.Equals(FilterTypeEnum.Navigation)) {
                    int lastFilter = _appliedFilters.Count - 1;
                    MediaFilter navState = (MediaFilter)_appliedFilters[lastFilter];
                    if (navState.Type.Equals(FilterTypeEnum.Year)) {
                        _appliedFilters.RemoveAt(lastFilter);
                        this.PopulateYearTimeline(Convert.ToInt32(navState.Value));
                        _mediaFilterApply.Invoke();
                    }
                    else {
                        this.ChangeViewByFilter(navState);
                    }
                }                
            }
        }

        /// <summary>
        /// Handles text from the edit box: an empty string does nothing, a search runs a keyword
        /// filter, and a playlist name saves the queue, plays it whole and shows where it was
        /// saved.
        /// </summary>
        public void ProcessEditText(String TextValue) {
            if (!TextValue.Equals("")) {
                if (EditTextType.Equals(EditTextTypeEnum.Search)) {
                    this.ChangeViewByKeyword(TextValue);
                }

                if (EditTextType.Equals(EditTextTypeEnum.Playlist)) {
                    BrowserShell.SavePlaylist(TextValue, _workingQueue);
                    this.WatchPlaylist(0);
                    _menuContextChange.Invoke();
                    AddInHost.Current.MediaCenterEnvironment.Dialog("Saved playlist can be found in Public Videos in the 'clipShow playlists' folder", "Saved playlist", DialogButtons.Ok, 15000, false);
                }
            }
        }

        /// <summary>
        /// Keyword searches replace the base set in PostFilter, so cached year and month lists no
        /// longer match and are dropped. Each keyword stays in the applied filters, so keywords
        /// build on one another.
        /// </summary>
        public void ChangeViewByKeyword(String Keyword) {
            // invalidate cache
            _mediaListCache.Clear();
            MediaFilter keywordFilter = new MediaFilter(Keyword, FilterTypeEnum.Keyword, Keyword);
            _appliedFilters.Add(keywordFilter);
            this.ChangeViewByFilter(keywordFilter);
        }

        /// <summary>
        /// Shows the list for a filter. Year and month lists come straight from the cache when
        /// present; otherwise PrepFilter runs on a worker thread and PostFilter on the UI thread. A
        /// filter equal to the current one changes nothing, but _mediaFilterNew still fires.
        /// </summary>
        public void ChangeViewByFilter(MediaFilter FilterValue) {
            if (!_currentFilter.Equals(FilterValue)) {
                String cacheKey = "";
                if (FilterValue.Type.Equals(FilterTypeEnum.Month)) {
                    // Month keys use the applied year filter as the year, the same way PostFilter
                    // builds them.
                    MediaFilter yearVal = _appliedFilters.Cast<MediaFilter>().First(f => f.Type.Equals(FilterTypeEnum.Year));
                    cacheKey = String.Format("{0}:{1}", yearVal.Value, FilterValue.Value);
                }

                if (FilterValue.Type.Equals(FilterTypeEnum.Year)) {
                    cacheKey = FilterValue.Value;
                }

                if (cacheKey.Length > 0) {
                    if (_mediaListCache.ContainsKey(cacheKey)) {
                        _transitionMediaList.Invoke();

                        MediaSelectionList.Clear();
                        MediaSelectionList.Source = _mediaListCache[cacheKey];

                        _contentDuration = _mediaListCacheTS[cacheKey];

                        _mediaListRefreshed.Invoke();

                        // On a cache hit the list and its total length are restored at once,
                        // without any worker.
                        _currentFilter = FilterValue;
                    }
                    else {
                        _transitionMediaList.Invoke();

                        ArrayListDataSet filterWork = new ArrayListDataSet();
                        filterWork.Add(FilterValue);

                        Application.DeferredInvokeOnWorkerThread(new DeferredHandler(this.PrepFilter), new DeferredHandler(this.PostFilter), filterWork);

                        // _currentFilter is set before PostFilter runs, which PostFilter relies on
                        // to choose its branch.
                        _currentFilter = FilterValue;
                    }
                }
                else {
                    _transitionMediaList.Invoke();

                    ArrayListDataSet filterWork = new ArrayListDataSet();
                    filterWork.Add(FilterValue);

                    Application.DeferredInvokeOnWorkerThread(new DeferredHandler(this.PrepFilter), new DeferredHandler(this.PostFilter), filterWork);

                    _currentFilter = FilterValue;
                }                
            }

            _mediaFilterNew.Invoke();
        }

        /// <summary>
        /// Empties every list, filter and cache, tells the UI that gathering is running again, and
        /// starts a new media search whose alert refills the base set. FilterList is null until the
        /// first timeline has been built, hence the check.
        /// </summary>
        public void ResetFilter() {
            _mediaSearchFinished = false;
            _mediaGatheringCompleted.Invoke();

            _showWaiting.Invoke();

            _playlistActive = false;

            _workingQueue.Clear();
            MediaSelectionList.Clear();
            if (FilterList != null) FilterList.Options.Clear();

            _currentFilter = new MediaFilter();

            _mediaListCache.Clear();

            _appliedFilters.Clear();
            _refreshMediaItemSelected.Invoke();

            Notifier _mediaFinder = new Notifier();

            _mediaFinder.NotifierAlert += new NotifierEventHandler(this.MediaAvailable_NotifierAlert);

            _mediaFinder.NotifierException += new NotifierExceptionHandler(this.MediaAvailable_NotifierException);

            _mediaFinder.Start();

            // The base set stays empty until the new search reports its library through
            // InitializeListsFromSearch.
            _filteredMediaItems = new ClipShowContent();
        }        

        /// <summary>
        /// Shows the on-screen keyboard for editText; _onscreenKeyboardShowing fires only if the
        /// call does not throw.
        /// </summary>
        public void ShowOnScreenKeyboard(EditableText editText) {
            try {
                AddInHost.Current.MediaCenterEnvironment.ShowOnscreenKeyboard(editText, false, 30);
                _onscreenKeyboardShowing.Invoke();
            }
            catch { Console.Write("Showing onscreen keyboard"); }
        }

        /// <summary>
        /// Starts playback of one item, or of every member of a group, as clips of clipLength
        /// seconds (0 plays them whole), and goes full screen. The collection is returned so
        /// callers can keep appending to what is playing; it is returned even if playback throws.
        /// </summary>
        public MediaCollection PlaySingleMediaItem(ClipShowMetadata source, int clipLength) {
            // set up playback queue
            MediaCollection playlist = new MediaCollection();
            playlist.ContinueOnError = true;

            try {
                if (source.IsGroupItem) {
                    foreach (ClipShowMetadata groupedItem in source.GroupItems) {
                        playlist.Add(BuildMCI(groupedItem, clipLength));
                    }
                }
                else {
                    playlist.Add(BuildMCI(source, clipLength));
                }

                AddInHost.Current.MediaCenterEnvironment.PlayMedia(MediaType.Video, playlist, false);
                AddInHost.Current.MediaCenterEnvironment.MediaExperience.GoToFullScreen();
            }
            catch {
                Debug.Write(String.Format("Playing '{0}'", source.Url));
            }
            
            return playlist;
        }

        /// <summary>
        /// Plays one URL by itself, full screen, with the flags listed below; errors are written to
        /// the console.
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
        
        public void PlayMediaCollection(MediaCollection source) {
            try {
                AddInHost.Current.MediaCenterEnvironment.PlayMedia(MediaType.Video, source, false);
                AddInHost.Current.MediaCenterEnvironment.MediaExperience.GoToFullScreen();
            }
            catch {
                Console.Write("Playing media collection");
            }
        }



        /// <summary>
        /// Returns true when Media Center reports an active media collection; any failure counts as
        /// not playing.
        /// </summary>
        private Boolean IsMediaCollectionPlaying() {
            Boolean isPlaying = false;
            MediaCollection mediaPlayer = new MediaCollection();

            try {
                AddInHost.Current.MediaCenterEnvironment.MediaExperience.GetMediaCollection(mediaPlayer);
                isPlaying = mediaPlayer.IsActive;
            }
            catch { }

            return isPlaying;
        }

        /// <summary>
        /// Builds the context menu for an entry: a play or "Add to Now Playing" choice, the
        /// playlist toggle, "Find like media", group or ungroup, and "Cancel". The names must stay
        /// equal to the ones ProcessContextMenuItem tests.
        /// </summary>
        public void CheckMediaItemContext(MediaListItem source) {
            CommandBarItem context = new CommandBarItem();

            if (source.SourceItem.IsPlaylistItem) {
                context.CommandName = "Remove from playlist";
            }
            else {
                context.CommandName = "Add to my playlist";
            }

            _popupMenuItems = new Choice();
            ArrayListDataSet popupWork = new ArrayListDataSet();

            if (IsMediaCollectionPlaying()) {
                popupWork.Add(new CommandBarItem("Add to Now Playing"));
            }
            else {
                if (source.SourceItem.IsGroupItem) {
                    popupWork.Add(new CommandBarItem("Watch videos"));
                }
                else {
                    popupWork.Add(new CommandBarItem("Watch video"));
                }                
            }

            popupWork.Add(context);
            popupWork.Add(new CommandBarItem("Find like media"));
            
            if (source.SourceItem.IsGroupItem) {
                popupWork.Add(new CommandBarItem("Break apart grouping"));
            }
            else {
                popupWork.Add(new CommandBarItem("Group by date"));
            }            
            popupWork.Add(new CommandBarItem("Cancel"));

            _popupMenuItems.Options = popupWork;
        }

        /// <summary>
        /// Fills the popup with the clip-length choices and records whether they are meant for the
        /// playlist; ProcessDropdownMenuItem handles the choice.
        /// </summary>
        public void PlayMenuOptions(Boolean isPlayList) {
            _dropdownPlaylist = isPlayList;

            ArrayListDataSet arrayWork = new ArrayListDataSet();
            arrayWork.Add(new CommandBarItem("In its entirety", ClipLengths.All));
            arrayWork.Add(new CommandBarItem("45 second clips", ClipLengths.Short));
            arrayWork.Add(new CommandBarItem("90 second clips", ClipLengths.Medium));
            arrayWork.Add(new CommandBarItem("2 minute clips", ClipLengths.Long));
            arrayWork.Add(new CommandBarItem("Cancel", ClipLengths.Cancel));

            _popupMenuItems = new Choice();
            _popupMenuItems.Options = arrayWork;

            _menuDropdownShow.Invoke();
        }

        /// <summary>
        /// Sets the help text for a focused button: "play" describes the current filter's item
        /// count, "watch" the playlist size, and any other button uses the text passed in.
        /// </summary>
        public void InMenuButton(String description, String buttonName) {
            String descriptionBuilder = "";
            if (buttonName.Equals("play")) {                
                descriptionBuilder = String.Format("view these {0} in a playlist", MediaFilterCurrentDetail);
            }
            else {
                if (buttonName.Equals("watch")) {                    
                    descriptionBuilder = String.Format("view {0} items in a playlist", _workingQueue.Count);
                }
                else {
                    descriptionBuilder = description;
                }
            }   
         
            _buttonSelectedDescription = descriptionBuilder;
            _buttonSelected.Invoke();
        }

        /// <summary>
        /// Plays the queue as clips of clipLength seconds. The first clip starts playback through
        /// PlaySingleMediaItem and the collection it returns receives the rest, so playback starts
        /// before the rest are added. An empty queue plays nothing.
        /// </summary>
        private void WatchPlaylist(int clipLength) {
            MediaCollection playlist = new MediaCollection();
            playlist.ContinueOnError = true;

            bool isPlaying = true;

            foreach (ClipShowMetadata source in _workingQueue) {                
                if (source.IsGroupItem) {
                    foreach (ClipShowMetadata groupedItem in source.GroupItems) {
                        if (isPlaying.Equals(true)) {
                            playlist = PlaySingleMediaItem(groupedItem, clipLength);
                            isPlaying = false;
                        }
                        else {
                            playlist.Add(BuildMCI(groupedItem, clipLength));
                        }
                    }
                }
                else {
                    if (isPlaying.Equals(true)) {
                        playlist = PlaySingleMediaItem(source, clipLength);
                        isPlaying = false;
                    }
                    else {
                        playlist.Add(BuildMCI(source, clipLength));
                    }
                }
            }
        }

        /// <summary>
        /// Makes a playback item for source. A non-zero clipLength starts at a random offset from
        /// SetSkip and ends clipLength seconds later. Example: clipLength 45 with an offset of 2:10
        /// plays 2:10 to 2:55.
        /// </summary>
        private MediaCollectionItem BuildMCI(ClipShowMetadata source, int clipLength)
        {
            Boolean skipWork = !(clipLength == 0);
            MediaCollectionItem item = new MediaCollectionItem();

            item.Media = source.Url;
            item.PlaybackFlags = (MediaItemPlaybackCapabilities)0x3F; 

            if (skipWork) {
                item.Start = BrowserShell.SetSkip(source.Duration, clipLength);
                item.End = item.Start;
                item.End = item.End.Add(TimeSpan.FromSeconds(clipLength));
            }

            return item;
        }

        public void InvokeFlipThumbs() {
            _flipThumbs.Invoke();
        }

        /// <summary>
        /// Plays the on-screen list as clips. Answering Yes shuffles MediaSelectionList in place,
        /// so the shown order changes too; Cancel stops, and a failing dialog leaves the order
        /// unchanged. As in WatchPlaylist, the first item starts playback and the rest are
        /// appended.
        /// </summary>
        public void WatchFilter(int clipLength) {
            try {
                DialogResult response = AddInHost.Current.MediaCenterEnvironment.Dialog("Shuffle playback of selected media?", "Playback options", DialogButtons.Yes | DialogButtons.No | DialogButtons.Cancel, 30000, true);
                if (response.Equals(DialogResult.Cancel)) {
                    return;
                }
                if (response.Equals(DialogResult.Yes)) {
                    Random shuffle = new Random((int)DateTime.Now.Ticks);
                    BrowserShell.ShuffleMediaList(MediaSelectionList, shuffle);                    
                }
            }
            catch { }

            MediaCollection playlist = new MediaCollection();
            playlist.ContinueOnError = true;
            bool isPlaying = true;

            foreach (MediaListItem item in MediaSelectionList) {                
                if (item.SourceItem.IsGroupItem) {
                    foreach (ClipShowMetadata source in item.SourceItem.GroupItems) {
                        if (isPlaying.Equals(true)) {
                            playlist = PlaySingleMediaItem(source, clipLength);
                            isPlaying = false;
                        }
                        else {
                            playlist.Add(BuildMCI(source, clipLength));
                        }                        
                    }
                }
                else {
                    if (isPlaying.Equals(true)) {
                        playlist = PlaySingleMediaItem(item.SourceItem, clipLength);
                        isPlaying = false;
                    }
                    else {
                        playlist.Add(BuildMCI(item.SourceItem, clipLength));
                    }
                }                
            }
        }

        /// <summary>
        /// Every read adds one before returning, so after setting it to 0 the next read returns 1.
        /// </summary>
        public int CurtainCounter {
            get {
                _curtainCounter++;
                return _curtainCounter;
            }
            set {
                _curtainCounter = value;
            }
        }

        /// <summary>
        /// True only while the transport reports Playing; any failure counts as false.
        /// </summary>
        public Boolean IsNowPlaying {
            get {
                try {
                    return AddInHost.Current.MediaCenterEnvironment.MediaExperience.Transport.PlayState.Equals(PlayState.Playing);
                }
                catch {
                    return false;
                }
            }
        }

        public Settings UISettings {
            get {
                return _shellSettings;
            }
        }

        /// <summary>
        /// Transparent when the settings ask for it, otherwise black.
        /// </summary>
        public Microsoft.MediaCenter.UI.Color UIBackground {
            get {
                if (_shellSettings.Transparent) {
                    return new Microsoft.MediaCenter.UI.Color(Colors.Transparent);
                }
                else {
                    return new Microsoft.MediaCenter.UI.Color(Colors.Black);
                }
            }
        }

        public Command ShowEditTextBox {
            get {
                return _showEditTextBox;
            }
        }       
        
        /// <summary>
        /// Example: a queue totalling 1 hour 30 minutes gives "play list(1h30m)"; under a minute
        /// gives "play list".
        /// </summary>
        public String CurrentPlaylistAllStr {
            get {
                try {
                    return String.Format("play list{0}", BrowserShell.MediaListLength(_workingQueue));
                }
                catch {
                    return "play list";
                }                
            }
        }

        /// <summary>
        /// Example: a list totalling 45 minutes gives "play all(45m)".
        /// </summary>
        public String CurrentPlayAllStr {
            get {
                try {
                    return String.Format("play all{0}", BrowserShell.TimeLengthInd(_contentDuration));
                }
                catch {
                    return "play all";
                }                
            }
        }

        /// <summary>
        /// Shows the selection as a 1-based position; with nothing selected (-1) it reads "0 of N".
        /// </summary>
        public string CurrentMediaCounterStr {
            get {
                return String.Format("{0} of {1} media items", MediaSelectionIndex + 1, MediaSelectionList.Count);
            }
        }

        public Command OnScreenKeyboardActive {
            get {
                return _onscreenKeyboardShowing;
            }
        }

        public Command ButtonActive {
            get {
                return _buttonSelected;
            }
        }

        public Boolean ActivePlaylist {
            get {
                return _playlistActive;
            }
        }

        public Boolean MediaGatheringComplete {
            get {
                return _mediaSearchFinished;
            }
        }

        public Command RefreshMediaItemSelected {
            get {
                return _refreshMediaItemSelected;
            }
        }

        public String CurrentMenuButtonStr {
            get {
                return _buttonSelectedDescription;
            }
        }

        /// <summary>
        /// Describes the applied filters as a sentence. Example: year 2008 with keywords "dog" and
        /// "park" gives "Media from the year 2008 with search results of 'dog','park'". With no
        /// filters it returns a single space.
        /// </summary>
        public String CurrentFilterStr {
            get {
                if (_appliedFilters.Count > 0) {
                    int cntrWork = 0;
                    foreach (MediaFilter currFilter in _appliedFilters) {
                        if (currFilter.Type.Equals(FilterTypeEnum.Keyword)) {
                            cntrWork++;
                        }
                    }

                    StringBuilder currentFilterStr = new StringBuilder();
                    currentFilterStr.Append("Media ");

                    StringBuilder subjectWork = new StringBuilder();
                    foreach (MediaFilter currFilter in _appliedFilters) {
                        if (currFilter.Type.Equals(FilterTypeEnum.Year)) {
                            currentFilterStr.AppendFormat("from the year {0} ", currFilter.Value);
                        }
                        if (currFilter.Type.Equals(FilterTypeEnum.Similar)) {
                            currentFilterStr.AppendFormat("like '{0}' ", currFilter.Name);
                        }

                        if (currFilter.Type.Equals(FilterTypeEnum.Keyword)) {
                            // With more than one keyword each name gets a trailing comma, and the
                            // last comma is cut off below.
                            if (cntrWork > 1) {
                                subjectWork.AppendFormat("'{0}',", currFilter.Name);
                            }
                            else {
                                subjectWork.AppendFormat("'{0}'", currFilter.Name);
                            }                            
                        }
                    }

                    if (cntrWork > 1) {
                        currentFilterStr.AppendFormat("with search results of {0}", subjectWork.ToString().Substring(0, subjectWork.Length - 1));
                    }
                    else
                    {
                        if (cntrWork == 1) {
                            currentFilterStr.AppendFormat("with search results of {0}", subjectWork.ToString());
                        }
                    }

                    return currentFilterStr.ToString();
                }
                else
                {
                    return " ";
                }
            }
        }

        public Command MediaGatheringStateChange {
            get {
                return _mediaGatheringCompleted;
            }
        }

        public Command ShowWaiting {
            get {
                return _showWaiting;
            }
        }

        public Command TransitionMediaList {
            get {
                return _transitionMediaList;
            }
        }

        public Command MenuDropdownShow {
            get {
                return _menuDropdownShow;
            }
        }

        public Command MenuContextShow {
            get {
                return _menuContextShow;
            }
        }
        
        public Command MediaFilterApplied {
            get {
                return _mediaFilterApply;
            }
        }

        public Command MenuContextChange {
            get {
                return _menuContextChange;
            }
        }
        
        public Choice FilterList {
            get {
                return _filterBar;
            }
        }

        public Choice PopupMenuList {
            get {
                return _popupMenuItems;
            }
        }
        
        public MediaList MediaSelectionList {
            get {
                return _mediaSelectionItems;
            }
            set {
                _mediaSelectionItems = value;
            }
        }

        public Command FlipThumbs {
            get {
                return _flipThumbs;
            }
        }

        public Command MediaFilterRefreshed {
            get {
                return _mediaFilterRefreshed;
            }
        }        
        
        public Command MediaFilterNew {
            get {
                return _mediaFilterNew;
            }
        }

        public Command MediaSelectionNew {
            get {
                return _mediaSelectionNew;
            }
        }
        
        public Command PopupMenuChangeState {
            get {
                return _popupMenuChangeState;
            }
        }
        
        public Command MediaListRefreshed {
            get {
                return _mediaListRefreshed;
            }
        }
        
        /// <summary>
        /// Returns the popup-off flag; setting it also fires _popupMenuChangeState.
        /// </summary>
        public Boolean MultipleInput {
            get { 
                return _popupMenuOff;
            }
            set {
                _popupMenuOff = value;
                _popupMenuChangeState.Invoke();
            }
        }
        
        /// <summary>
        /// Setting the index fires _mediaSelectionNew so the UI can update the shown entry.
        /// </summary>
        public int MediaSelectionIndex {
            get {
                return _mediaSelectionIndex;
            }
            set {
                _mediaSelectionIndex = value;
                _mediaSelectionNew.Invoke();
            }
        }

        /// <summary>
        /// Help text for the chosen filter-bar entry; if there is no choice or the cast fails, the
        /// exception is swallowed and an empty string is returned.
        /// </summary>
        public string MediaFilterCurrentInstruction {
            get {
                String descriptStr = "";
                try {
                    MediaFilter currFilter = (MediaFilter)_filterBar.Chosen;
                    if (currFilter.Type.Equals(FilterTypeEnum.Navigation)) {
                        descriptStr = "Click for previous navigation options";
                    }

                    if (currFilter.Type.Equals(FilterTypeEnum.Year)) {
                        if (currFilter.Name.Equals("All")) {
                            descriptStr = "";
                        }
                        else {
                            descriptStr = "Click to filter by month";
                        }
                    }
                }
                catch { }

                return descriptStr;
            }
        }

        /// <summary>
        /// Item count for the chosen filter-bar entry. A month reads its count from the timeline of
        /// the year that is the last applied filter, a year sums its months, and "All" counts the
        /// base set. Failures give an empty string.
        /// </summary>
        public string MediaFilterCurrentDetail {
            get
            {
                String descriptStr = "";
                try {
                    MediaFilter currFilter = (MediaFilter)_filterBar.Chosen;
                    if (currFilter.Type.Equals(FilterTypeEnum.Month)) {
                        int yearIndex = _appliedFilters.Count - 1;
                        MediaFilter yearVal = (MediaFilter)_appliedFilters[yearIndex];
                        if (yearVal.Type.Equals(FilterTypeEnum.Year)) {
                            long monthCounter = _mediaTimeLines[Convert.ToInt32(yearVal.Value)].AvailableMonths[Convert.ToInt32(currFilter.Value)].Count;
                            descriptStr = String.Format("{0} media items", monthCounter);
                        }
                        else {
                            // When the last applied filter is a keyword, the full filter sentence
                            // is shown instead of a count.
                            if (yearVal.Type.Equals(FilterTypeEnum.Keyword)) {
                                descriptStr = this.ReturnFilterDesc();
                            }
                            else {
                                descriptStr = "";
                            }
                        }
                    }

                    if (currFilter.Type.Equals(FilterTypeEnum.Year) || currFilter.Type.Equals(FilterTypeEnum.All)) {
                        if (currFilter.Name.Equals("All")) {
                            long monthCounter = _filteredMediaItems.MediaItems.Count;
                            descriptStr = String.Format("{0} media items", monthCounter);
                        }
                        else {
                            long monthCounter = 0;
                            foreach (MediaTimeLineMonth month in _mediaTimeLines[Convert.ToInt32(currFilter.Value)].AvailableMonths.Values) {
                                monthCounter += month.Count;
                            }
                            descriptStr = String.Format("{0} media items", monthCounter);
                        }
                    }
                }
                catch { }

                return descriptStr;
            }
        }

        /// <summary>
        /// Builds the same sentence as CurrentFilterStr; ProcessDropdownMenuItem does not use it,
        /// MediaFilterCurrentDetail does.
        /// </summary>
        private String ReturnFilterDesc() {
            if (_appliedFilters.Count > 0) {
                int cntrWork = 0;
                foreach (MediaFilter currFilter in _appliedFilters) {
                    if (currFilter.Type.Equals(FilterTypeEnum.Keyword)) {
                        cntrWork++;
                    }
                }

                StringBuilder currentFilterStr = new StringBuilder();
                currentFilterStr.Append("Media ");

                StringBuilder subjectWork = new StringBuilder();
                foreach (MediaFilter currFilter in _appliedFilters) {
                    if (currFilter.Type.Equals(FilterTypeEnum.Year)) {
                        currentFilterStr.AppendFormat("from the year {0} ", currFilter.Value);
                    }
                    if (currFilter.Type.Equals(FilterTypeEnum.Similar)) {
                        currentFilterStr.AppendFormat("like '{0}' ", currFilter.Name);
                    }
                    if (currFilter.Type.Equals(FilterTypeEnum.Keyword))
                    {
                        if (cntrWork > 1) {
                            subjectWork.AppendFormat("'{0}',", currFilter.Name);
                        }
                        else {
                            subjectWork.AppendFormat("'{0}'", currFilter.Name);
                        }
                    }
                }

                if (cntrWork > 1) {
                    currentFilterStr.AppendFormat("with search results of {0}", subjectWork.ToString().Substring(0, subjectWork.Length - 1));
                }
                else {
                    if (cntrWork == 1) {
                        currentFilterStr.AppendFormat("with search results of {0}", subjectWork.ToString());
                    }
                }

                return currentFilterStr.ToString();
            }
            else {
                return " ";
            }    
        }

        /// <summary>
        /// Heading for the chosen filter-bar entry. Example: a month under year 2008 gives "browse
        /// media from" followed by the month's long name and "2008". While gathering is unfinished,
        /// a note about further discovery is added on a new line.
        /// </summary>
        public string MediaFilterCurrentDescription {
            get
            {
                String descriptStr = "";

                try {
                    MediaFilter currFilter = (MediaFilter)_filterBar.Chosen;
                    if (currFilter.Type.Equals(FilterTypeEnum.Month)) {
                        int yearIndex = _appliedFilters.Count - 1;
                        MediaFilter yearVal = (MediaFilter)_appliedFilters[yearIndex];
                        if (yearVal.Type.Equals(FilterTypeEnum.Year)) {
                            String monthVal = _mediaTimeLines[Convert.ToInt32(yearVal.Value)].AvailableMonths[Convert.ToInt32(currFilter.Value)].MonthLong;
                            descriptStr = String.Format("browse media from {0} {1}", monthVal, yearVal.Name);
                        }
                        else {
                            descriptStr = "";
                        }


                    }

                    if (currFilter.Type.Equals(FilterTypeEnum.All)) {
                        descriptStr = "browse all discovered media";
                    }

                    if (currFilter.Type.Equals(FilterTypeEnum.Year)) {
                        descriptStr = String.Format("browse media from {0}", currFilter.Name);
                    }
                }
                catch { }

                if (_mediaSearchFinished.Equals(false)) {
                    if (descriptStr.Length > 0) {
                        descriptStr = String.Format("{0}\n(discovering additional media...)", descriptStr);
                    }
                }

                return descriptStr;
            }
        }

        /// <summary>
        /// Returns an empty MediaListItem when nothing is selected, so callers always get an item.
        /// </summary>
        public MediaListItem MediaSelectionCurrent {
            get {
                if (_mediaSelectionIndex.Equals(-1)) {
                    return new MediaListItem();
                }
                else {
                    return (MediaListItem)_mediaSelectionItems[_mediaSelectionIndex];
                }                
            }
        }

        public MediaFilter CurrentFilter {
            get { 
                return _currentFilter;
            }
        }

        /// <summary>
        /// Length label for the selected item. Examples: 45 s gives "|45 seconds", 1 min 20 s gives
        /// "|1 minute", 95 min gives "|95 minutes"; an unknown length (-1) gives a single space.
        /// </summary>
        public string MediaTimeLength {
            get {
                ClipShowMetadata source = MediaSelectionCurrent.SourceItem;
                String lengthWork = "";
                String lengthSegment = "minutes";
                if (source.Duration.Equals(-1)) {
                    return " ";
                }
                else {
                    TimeSpan timeDuration;
                    if (source.IsGroupItem) {
                        timeDuration = TimeSpan.FromMilliseconds(source.Duration + source.GroupDuration);
                    }
                    else {
                        timeDuration = TimeSpan.FromMilliseconds(source.Duration);
                    }

                    if (((int)timeDuration.TotalHours).Equals(0))
                    {
                        lengthWork = timeDuration.Minutes.ToString();
                        if (timeDuration.Minutes.Equals(0)) {
                            lengthWork = timeDuration.Seconds.ToString();
                            lengthSegment = "seconds";
                        }
                        else {
                            if (timeDuration.Minutes.Equals(1)) {
                                lengthSegment = "minute";
                            }
                        }
                    }
                    else
                    {
                        // From one hour up, the length is shown in whole minutes only.
                        lengthWork = ((int)timeDuration.TotalMinutes).ToString();
                    }                            

                    return String.Format("|{0} {1}", lengthWork, lengthSegment);
                }
            }
        }

        /// <summary>
        /// Set by the UI before the edit box is shown; ProcessEditText reads it to decide what the
        /// text means.
        /// </summary>
        public EditTextTypeEnum EditTextType
        {
            get
            {
                return _textType;
            }
            set
            {
                _textType = value;
            }
        }
    }
}
