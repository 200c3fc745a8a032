namespace ClipShow
{
    using System;
    using System.Collections;
    using System.Data.OleDb;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using Dalvatec;
    using Dalvatec.ClipShow;
    using Microsoft.MediaCenter.Hosting;
    using Microsoft.MediaCenter.UI;
    using Microsoft.Search.Interop;

    /// <summary>
    /// Used on application startup. The main interface refreees to this code behind for Process Started events, Process Running events (the thumbnail crawl for new files), and a Process Ready event (the application is ready to run).
    /// </summary>
    public class StartupCodeBehind : CoreUICodeBehind
    {
        private Command _goDefault;
        private Command _updateReaderText;
        private int _thumbNailCount;
        private int _currentThumbnailCtr = 1;

        private string _ReaderStatusText = "Starting clipShow...";
        private Microsoft.MediaCenter.UI.Image _currentThumbnail;

        private Thread _thread;
        private static OleDbConnection _connection;

        /// <summary>
        /// StartupCodeBehind constructor.
        /// </summary> 
        public StartupCodeBehind()
        {
            _goDefault = new Command();
            _updateReaderText = new Command();

            _currentThumbnail = new Microsoft.MediaCenter.UI.Image(@"resx://ClipShow/ClipShow.Resources/clipShow_glyph");
        }

        /// <summary>
        /// Must allow outside thread to kick off the sfc changed events. Replacement for original crude Invoke call.
        /// </summary>
        /// <param name="Val">Required as is must be 'object' to be passed through to Application.DeferredInvoke</param>
        internal void FPC(object Val)
        {
            // The cast is required because DeferredInvoke passes its payload as object; any other
            // type throws InvalidCastException.
            string inProperty = (string)Val;
            // Property change notifications must be raised on the UI thread; the crawl thread sets
            // these properties, so calls from it are re-queued there.
            if (Microsoft.MediaCenter.UI.Application.IsApplicationThread)
            {
                base.FirePropertyChanged(inProperty);
            }
            else
            {
                // Re-enters FPC on the application thread, where the first branch then fires the
                // event.
                Microsoft.MediaCenter.UI.Application.DeferredInvoke(new DeferredHandler(FPC), inProperty);
            }
        }

        /// <summary>
        /// Retains extracted and parsed thumbnail path for last imported file.
        /// </summary>
        public Microsoft.MediaCenter.UI.Image CurrentThumbnail
        {
            get { return _currentThumbnail; }
            set
            {
                _currentThumbnail = value;
                // Raised through FPC because this setter runs on the crawl thread during startup.
                this.FPC("CurrentThumbnail");
            }
        }

        /// <summary>
        /// Indicates button status text. 
        /// </summary>
        public string ReaderStatusText
        {
            get { return _ReaderStatusText; }

            set
            {
                _ReaderStatusText = value;
                // Same thread rule as CurrentThumbnail: this is set from the crawl thread.
                this.FPC("ReaderStatusText");
            }
        }

        /// <summary>
        /// Initiates the MC command to update status text.
        /// </summary>
        public Command UpdateReaderText
        {
            get { return _updateReaderText; }
        }

        /// <summary>
        /// Triggered when application has completed the media scan
        /// </summary>
        public Command GoDefault
        {
            get { return _goDefault; }
        }

        /// <summary>
        /// Method triggered by internal eventing. When updated, make reader status text update and thumb nail picture update.
        /// </summary>
        /// <param name="sender">(required) Unused</param>
        /// <param name="e">(required) Unused</param>
        private void WMVReaderEvent(object sender, Dalvatec.WMVHelper.ReaderEventArgs e)
        {
            // Event text is either "THUMB_COUNT:<n>", a "Crawling" directory message, or otherwise
            // the path of a thumbnail just extracted.
            if (e.ReaderEventText.StartsWith("THUMB_COUNT", StringComparison.CurrentCulture))
            {
                string[] thumbTotalNumber = e.ReaderEventText.Split(':');
                // Takes the part after the first colon, so "THUMB_COUNT:12" gives 12; a missing or
                // non-numeric part throws here.
                _thumbNailCount = System.Convert.ToInt32(thumbTotalNumber[1]);
                // Resets the counter so the next batch reads "1 of n" again.
                _currentThumbnailCtr = 1;
                ReaderStatusText = string.Format("Preparing to extract {0} thumbnails...", _thumbNailCount);

            }
            else if (e.ReaderEventText.StartsWith("Crawling", StringComparison.CurrentCulture))//directory being parsed in indexer
            {
                ReaderStatusText = e.ReaderEventText;
            }
            else
            {
                
                CurrentThumbnail = new Microsoft.MediaCenter.UI.Image(BuildImagePath(e.ReaderEventText));
                // Shows the counter before incrementing, so the first thumbnail of 12 reads
                // "Grabbing media thumbnail 1 of 12".
                ReaderStatusText = string.Format("Grabbing media thumbnail {0} of {1}", _currentThumbnailCtr, _thumbNailCount);
                _currentThumbnailCtr++;
            }
        }

        /// <summary>
        /// Kicks off the media indexing (spawns new StartCrawlThread)
        /// </summary>
        public void KickoffCrawl()
        {
            try
            {
                _thread = new Thread(StartCrawlThread); //this should be spawned by component process url
                _thread.Name = "vmc_clipShow_CrawlThread";
                // A background thread will not keep the process alive if Media Center closes
                // during the crawl.
                _thread.IsBackground = true;
                _thread.Priority = ThreadPriority.Normal;
                _thread.Start();  
            }
            catch(SystemException ex)
            {
                // The dialog times out after 30000 ms so startup is not left waiting on the user.
                AddInHost.Current.MediaCenterEnvironment.Dialog(ex.Message, "clipShow Crawl Exception", Microsoft.MediaCenter.DialogButtons.Ok, 30000, false);
            }
        }

        /// <summary>
        /// Uses the classic library to find shortcuts in the passed directory.
        /// </summary>
        /// <param name="targetDir">Directory to be crawled. Does not recurse.</param>
        /// <param name="libName">The name of the library surfaced in the Media Selector.</param>
        private void CrawlTarget(string targetDir, string libName)
        {

            Dalvatec.WMVHelper.Reader wmv = new Dalvatec.WMVHelper.Reader();
            wmv.ReaderAlert += new Dalvatec.WMVHelper.ReaderEventHandler(this.WMVReaderEvent);

            // Only shortcut files directly in targetDir are read; each one is treated as its own
            // library named after the shortcut file.
            foreach (string targetLibFile in System.IO.Directory.GetFiles(targetDir, "*.lnk"))
            {
                ArrayList totalMatches = new ArrayList();
                ClipShowContent mediaLibrary = new ClipShowContent();

                try
                {
                    //is shortcut, resolve and check its exist
                    string shortcutTarget = wmv.GetShortCut(targetLibFile);
                    mediaLibrary.ContentSourceName = Path.GetFileNameWithoutExtension(targetLibFile);
                    mediaLibrary.WatchFolders = false;
                    // A shortcut that resolves to nothing is expected to surface as
                    // ArgumentNullException, which is ignored below so that one link does not stop
                    // the rest.
                    totalMatches.AddRange(wmv.CrawlDirectory(mediaLibrary.ContentSourceName, shortcutTarget, true));

                    if (totalMatches.Count > 0)
                    {
                        mediaLibrary.MediaItems.AddRange(totalMatches);
                        // Clears the count before the extraction pass, whose THUMB_COUNT event
                        // supplies the real total.
                        _thumbNailCount = 0;
                        wmv.PersistThumbnailWork();

                        ReaderStatusText = string.Format("Indexing '{0}'...", mediaLibrary.ContentSourceName);
                        BuildTopicsAndPersist(mediaLibrary);
                    }
                }
                catch(ArgumentNullException)
                {
                    //no action required
                }
                catch (SystemException ex)
                {
                    // Any other failure is logged and the loop moves on to the next shortcut.
                    EventLog.WriteEntry("clipShow.StartUpCodeBehind.CrawlTarget", ex.Message);
                }
            }
        }
        
        /// <summary>
        /// Queries Windows Search, pulls out file results.
        /// </summary>
        /// <param name="query">sql search expression for Windows Search</param>
        /// <returns>Resultset for query issued to Windows Search DSO</returns>
        private static OleDbDataReader ExecuteReader(string query)
        {
            // Opens an OLE DB connection to the Windows Search provider; the query text is Windows
            // Search SQL.
            string providerStr = string.Format("Provider=Search.CollatorDSO;Extended Properties='Application=Windows';");
            // Every call replaces the shared static connection, which the caller closes after the
            // returned reader, since the reader depends on it staying open.
            _connection = new OleDbConnection(providerStr);
            _connection.Open();

            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
            cmd.Connection = _connection;
            cmd.CommandText = query;
            return cmd.ExecuteReader();
        }
        
        /// <summary>
        /// This method is spawned by the KickOff event (triggered when launcher application announces initialization). The namespace component registered with MC is the one that publishes this event.
        /// </summary>
        public void StartCrawlThread()
        {
            try
            {
                //#### OLD SCHOOL INDEXING

                Storage st = new Storage();
                // The catalogue is rebuilt on every launch, so everything below repopulates it
                // from scratch.
                st.PurgeCatalog(); //this will in effect rebuild all of the xml content whenever the app is fired up (for now)

                //*** NEW SCHOOL LIBRARY INDEXING (WINDOWS SEARCH) ***
                try
                {
                    CSearchManager mx = new CSearchManager();
                    CSearchCatalogManager oCatalog = mx.GetCatalog("SystemIndex");
                    CSearchQueryHelper helper = oCatalog.GetQueryHelper();

                    ClipShowContent csm = new ClipShowContent();
                    ClipShowContent csmDVR = new ClipShowContent();
                    Dalvatec.WMVHelper.Reader oHelper = new Dalvatec.WMVHelper.Reader();

                    csm.ContentSourceName = "my media";
                    csmDVR.ContentSourceName = "my recorded tv";
                    string[] targetTypeMask = AppSettings.AllMediaTypes;
                    string windowsSearchStatement;

                    foreach (string targetType in targetTypeMask)
                    {
                        this.ReaderStatusText = string.Format("Checking for '{0}' items...", targetType);
                        
                        windowsSearchStatement = "";
                        // Only the item URL column is selected; the reader loop reads it as column
                        // 0.
                        helper.QuerySelectColumns = "\"System.ItemUrl\"";
                        // Recorded TV is matched with kind:tv, all other extensions with
                        // kind:videos; both are limited to files on disk.
                        if (targetType.Equals("*.dvr-ms"))
                        {
                            windowsSearchStatement = helper.GenerateSQLFromUserQuery(string.Format("* kind:tv ext:{0} store:file", targetType));
                        }
                        else
                        {
                            windowsSearchStatement = helper.GenerateSQLFromUserQuery(string.Format("* kind:videos ext:{0} store:file", targetType));
                        }
                        
                        OleDbDataReader reader = ExecuteReader(windowsSearchStatement);

                        while (reader.Read())
                        {
                            // ItemUrl is a file URI, so LocalPath is needed to get a normal file
                            // system path.
                            Uri itemUri = new Uri(reader.GetString(0));
                            ReaderStatusText = string.Format("Indexing '{0}'...", Path.GetFileName(itemUri.LocalPath));
                            if (targetType.Equals("*.dvr-ms"))
                            {
                                csmDVR.MediaItems.Add(oHelper.GetInfo(itemUri.LocalPath));
                            }
                            else
                            {
                                csm.MediaItems.Add(oHelper.GetInfo(itemUri.LocalPath));
                            }
                        }
                        reader.Close();
                        _connection.Close();
                    }
                    
                    // Thumbnails are extracted once for every type before the topics are built,
                    // which rely on the thumbnail paths.
                    oHelper.PersistThumbnailWork();
                    // The two libraries are stored separately, so recorded TV keeps its own
                    // channel list.
                    if (csm.MediaItems.Count > 0) BuildTopicsAndPersist(csm);
                    if (csmDVR.MediaItems.Count > 0) BuildTopicsAndPersist(csmDVR);
                }
                catch (SystemException ex)
                {
                    // Writing to the event log can itself fail, for example when the source cannot
                    // be registered; the dialog is the fallback.
                    try
                    {
                        EventLog.WriteEntry("clipShow.StartUpCodeBehind.StartCrawlThread(WindowsSearch)", ex.Message);
                    }
                    catch
                    {
                        this.ShowDialog("clipShow crawl exception", ex.Message, true);
                    }
                }

                //*** OLD SCHOOL LIBRARY INDEXING
                string userLibPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
                // The shared public Videos folder on the drive that holds the user's Pictures
                // folder, e.g. a C:\ root gives C:\Users\Public\Videos.
                string standardVideoLibPath = string.Format(@"{0}Users\Public\Videos", Path.GetPathRoot(userLibPath));
                // The user's Videos folder is taken from the Pictures path by replacing the word
                // "Pictures"; if the result does not exist, that crawl is skipped.
                userLibPath = userLibPath.Replace("Pictures", "Videos");

                if (System.IO.Directory.Exists(userLibPath))
                {
                    CrawlTarget(userLibPath, "Videos");
                }
                if (System.IO.Directory.Exists(standardVideoLibPath))
                {
                    CrawlTarget(standardVideoLibPath, "My Videos");
                }

                #region CUSTOM PLAYLISTS
                Dalvatec.WMVHelper.Reader oHelper2 = new Dalvatec.WMVHelper.Reader();
                oHelper2.ReaderAlert += new Dalvatec.WMVHelper.ReaderEventHandler(this.WMVReaderEvent);
                bool queueThumbnails = false;

                //Look for any custom playlists
                ReaderStatusText = "Checking playlist items...";
                ArrayList myLists = st.GetMyCollections();
                if (myLists.Count > 0)
                {
                    foreach (ClipCollection oClipCh in myLists)
                    {
                        // Each saved collection keeps its clips in its first item, so an empty
                        // collection throws here and the remaining startup steps are skipped.
                        ClipItem oClipChi = (ClipItem)oClipCh.Items[0];
                        foreach (MediaMetaData myClip in oClipChi.MediaItems)
                        {
                            // Only clips whose thumbnail file is missing are queued, so on a
                            // normal launch no extraction happens.
                            if (!System.IO.File.Exists(myClip.ThumbnailUrl))
                            {
                                oHelper2.AddThumbNailJob(myClip.Url, myClip.ThumbnailUrl, myClip.Title);
                                queueThumbnails = true;
                            }
                        }
                    }
                    if (queueThumbnails)
                    {
                        oHelper2.PersistThumbnailWork();
                        // Cleared so the snag check below decides on its own whether to run
                        // another extraction pass.
                        queueThumbnails = false;
                    }
                }

                //snags (default snag collection)
                ClipShowContent snagList = st.GetSnagCollection();
                ArrayList missingFileGarbage = new ArrayList();
                if (snagList.MediaItems.Count > 0)
                {
                    ReaderStatusText = "Checking for snagged items...";
                    foreach (MediaMetaData myClip in snagList.MediaItems)
                    {
                        if (System.IO.File.Exists(myClip.Url))
                        {
                            foreach (SnagItem mySnag in myClip.SnagList)
                            {
                                if (!System.IO.File.Exists(mySnag.ThumbnailUrl))
                                {
                                    queueThumbnails = true;
                                    oHelper2.AddThumbNailJob(myClip.Url, mySnag);
                                }
                            }
                        }
                        else
                        {
                            // Snags of deleted media are collected and removed after the loop,
                            // because an ArrayList cannot be changed while it is being enumerated.
                            missingFileGarbage.Add(myClip);
                        }
                    }
                    if (queueThumbnails)
                    {
                        oHelper2.PersistThumbnailWork();
                    }
                    foreach (MediaMetaData myClip in missingFileGarbage)
                    {
                        snagList.MediaItems.Remove(myClip);
                    }
                    // Written back even when nothing changed, so the stored list always matches
                    // the cleanup.
                    st.PersistSnagCollection(snagList);
                }
                #endregion
            }
            catch(SystemException ex)
            {
                try
                {
                    EventLog.WriteEntry("clipShow.Startup.StartCrawlThread", ex.Message);
                }
                catch
                {
                    this.ShowDialog("clipShow crawl exception", ex.Message, true);
                }
            }
            finally
            {
                // Always runs, even after a failure, so the UI leaves the startup screen. The
                // command is invoked on the application thread, like the status text.
                this.ReaderStatusText = "setting up browse screen";
                Microsoft.MediaCenter.UI.Application.DeferredInvoke(delegate { _goDefault.Invoke(); }, null);
            }
        }

        /// <summary>
        /// This attempts to amalgamate all lwords in title lines to identify common topic names for clips within the index
        /// </summary>
        private static void BuildTopicsAndPersist(ClipShowContent source)
        {
            Dalvatec.ClipShow.Storage st = new Dalvatec.ClipShow.Storage();
            Dalvatec.WMVHelper.Topics oTopics = new Dalvatec.WMVHelper.Topics();
            ArrayList foundChannels = oTopics.BuildTopics(source);

            // Drops about 15% of the topics, e.g. 20 topics gives 20 - 3 = 17.
            int topicCounterLowRange = foundChannels.Count - System.Convert.ToInt32(foundChannels.Count * .15); //wrap up tag builder at some arbitrary value above zero
            
            ClipItem oTi = new ClipItem();
            oTi.Count = source.MediaItems.Count;
            oTi.Keywords = "ALL";
            oTi.Name = "All Media";
            
            // Assumes the library has at least one item; an empty library throws
            // ArgumentOutOfRangeException here.
            MediaMetaData firstVid = (MediaMetaData)source.MediaItems[0];
            oTi.ThumbnailUrl = firstVid.ThumbnailUrl;
            
            // The "All Media" channel always comes first, ahead of the derived topics.
            source.KeywordItems.Add(oTi);
           
            int thisCount = foundChannels.Count;
            
            if (thisCount > 0)
            {
                foreach (Dalvatec.WMVHelper.ClipTopic clipTopic in foundChannels)
                {
                    source.KeywordItems.Add(BuildChannel(clipTopic.Topic, clipTopic.Keywords, clipTopic.MediaCount, clipTopic.ThumbnailSample));
                    // Stops once only the 15% share is left to add; with 20 topics it breaks
                    // after the seventeenth one is added.
                    thisCount--;
                    if (thisCount <= foundChannels.Count - topicCounterLowRange)
                    {
                        break;
                    }
                }
            }
            st.PersistMediaLibrary(source);
        }

        /// <summary>
        /// same as above, just easier to move all-non payload writes
        /// </summary>
        private static ClipItem BuildChannel(string channelName, string keywords, long videoCount, string thumbNail)
        {
            ClipItem oVo = new ClipItem();
            oVo.Name = channelName;
            oVo.Keywords = keywords;
            oVo.Count = videoCount;
            oVo.ThumbnailUrl = thumbNail;

            return oVo;
        }
    }
}
