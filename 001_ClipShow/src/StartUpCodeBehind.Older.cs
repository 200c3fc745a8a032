/*
 * Runs the start-up scan on a background thread. The scan purges the catalog, crawls the public
 * and per-user Videos folders and every shortcut found in them, and indexes each non-empty crawl
 * into keyword topics that are persisted as a media library; it then rechecks stored snags against
 * the disk. Progress reaches the UI through ReaderStatusText and CurrentThumbnail, whose change
 * notices FPC marshals to the application thread. A thumbnail counter is shared between the crawl
 * and the reader event handler. When the scan ends without a SystemException, GoDefault is invoked
 * so the UI can move on.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using ClipShow;
using Dalvatec.ClipShow;
using Dalvatec.WMVHelper;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;

namespace ClipShow {
    public class StartUpCodeBehind : CoreUICodeBehind {
        #region private vars

        private Command _goDefault;
        private Image _currentThumbnail;
        private string _ReaderStatusText = "Starting clipShow...";
        private Command _updateReaderText;
        /// <summary>
        /// 1-based position shown in "Grabbing media thumbnail {0} of {1}"; each THUMB_COUNT event
        /// resets it.
        /// </summary>
        private int _currentThumbnailCtr = 1;
        /// <summary>
        /// Total announced by the latest THUMB_COUNT event; set to 0 before each thumbnail build.
        /// </summary>
        private int _thumbNailCount;
        private Thread _thread;

        #endregion

        public StartUpCodeBehind() {
            _goDefault = new Command();
            _updateReaderText = new Command();
            _currentThumbnail = new Image("resx://ClipShow/ClipShow.Resources/clipShow_glyph");
        }

        /// <summary>
        /// Raises a property change on the application thread. When called from any other thread,
        /// it queues itself through DeferredInvoke with the same property name and fires on that
        /// second call.
        /// </summary>
        internal void FPC(object Val) {
            string obj = (string) Val;
            if( Application.IsApplicationThread ) this.FirePropertyChanged(obj);
            else Application.DeferredInvoke(new DeferredHandler(this.FPC),obj);
        }
        #region public accessors
        public Image CurrentThumbnail {
            get { return _currentThumbnail; }
            set { this._currentThumbnail = value;
            this. FPC ("CurrentThumbnail");
            }
        }

        public string ReaderStatusText {
            get { return _ReaderStatusText; }
            set { _ReaderStatusText = value;
            this.FPC ("ReaderStatusText");
            }
        }

        public Command UpdateReaderText {
            get { return _updateReaderText; }
        }

        public Command GoDefault {
            get { return _goDefault; }
        }
        #endregion

        private void WMVReaderEvent(object sender, ReaderEventArgs e) {
            // Reader messages come in three forms: "THUMB_COUNT:n" starts a new thumbnail batch,
            // text starting with "Crawling" is shown as it is, and anything else is taken as the
            // path of a finished thumbnail. For example, "THUMB_COUNT:12" sets the total to 12 and
            // the counter to 1.
            if (e.ReaderEventText.StartsWith("THUMB_COUNT")) {
                string[] evtParts = e.ReaderEventText.Split(new char[] {':'});
                // Text after a second colon is ignored; a missing count part or non-numeric text
                // throws.
                _thumbNailCount = Convert.ToInt32(evtParts[1]);
                _currentThumbnailCtr = 1;
                ReaderStatusText = String.Format("Preparing to extract {0} thumbnails...", _thumbNailCount);
            } else if (!e.ReaderEventText.StartsWith("Crawling")) {
                CurrentThumbnail = new Image(BuildImagePath(e.ReaderEventText));
                string[] p = System.IO.Path.GetFileNameWithoutExtension(e.ReaderEventText).Split(new char[] {'_'});
                ReaderStatusText = string.Format("Grabbing media thumbnail {0} of {1}", _currentThumbnailCtr,
                                                 _thumbNailCount);

                _currentThumbnailCtr++;
            } else ReaderStatusText = e.ReaderEventText;
        }

        public void KickoffCrawl() {
            try {
                // The crawl runs on a background thread, so it does not keep the process alive
                // once the application closes. This catch covers only creating and starting the
                // thread; errors inside the crawl are handled in StartCrawlThread.
                _thread = new Thread(StartCrawlThread);
                _thread.Name = "mce_clipShow_CrawlThread";
                _thread.IsBackground = true;
                _thread.Priority = ThreadPriority.Normal;
                _thread.Start();
            } catch (SystemException ex) {
                AddInHost.Current.MediaCenterEnvironment.Dialog(ex.Message, "clipShow Startup Exception",
                                                                DialogButtons.Ok, 30000, false);
            }
        }

        private void CrawlTarget(string targetDir, string libName) {
            Storage _storage = new Storage();
            Reader wmvReader = new Reader();
            // Every reader created for a crawl reports through WMVReaderEvent, so crawl progress
            // updates the shared status text and thumbnail.
            wmvReader.ReaderAlert += WMVReaderEvent;
            //First check for shortcuts (MediaLibrary links)
            //A missing folder has none; the crawl below reports it.
            foreach (string shortCut in Directory.Exists(targetDir) ? Directory.GetFiles(targetDir, "*.lnk",
                                                           SearchOption.TopDirectoryOnly) : new string[0]) {
                // Each top-level .lnk file becomes its own library, named after the shortcut file
                // and built from its resolved target with WatchFolders off; a target that yields
                // no media persists nothing.
                ArrayList shortCuts = new ArrayList();
                ClipShowContent cont = new ClipShowContent();
                try {
                    string target = wmvReader.GetShortCut(shortCut);
                    cont.ContentSourceName = Path.GetFileNameWithoutExtension(shortCut);
                    cont.WatchFolders = false;
                    shortCuts.AddRange(wmvReader.CrawlDirectory(cont.ContentSourceName, target, true));
                    if (shortCuts.Count > 0) {
                        cont.MediaItems.AddRange(shortCuts);
                        // The count is zeroed before each build so that a total from an earlier
                        // library is not shown.
                        _thumbNailCount = 0;
                        wmvReader.BuildThumbnails();
                        ReaderStatusText = String.Format("Indexing {0}...", cont.ContentSourceName);
                        BuildTopicsAndPersist(cont);
                    }
                } catch (ArgumentNullException ex) {
                } catch (SystemException ex) {
                    AddInHost.Current.MediaCenterEnvironment.Dialog(ex.Message, "clipShow Crawl Exception",
                                                                    DialogButtons.Ok, 30000, false);
                }
            }
            //Next crawl the target dir for media (could be c:\users\public\videos, or "my videos folder" path)	
            try {
                ClipShowContent target = new ClipShowContent();
                ArrayList alltarget = new ArrayList();
                alltarget.AddRange(wmvReader.CrawlDirectory(libName, targetDir, true));
                if (alltarget.Count > 0) {
                    target.ContentSourceName = libName;
                    target.MediaItems.AddRange(alltarget);
                    _thumbNailCount = 0;
                    wmvReader.BuildThumbnails();
                    ReaderStatusText = String.Format("Indexing {0}...", libName);
                    BuildTopicsAndPersist(target);
                }
            } catch (ArgumentNullException ex) {
                // An ArgumentNullException from the folder crawl is reported as the library being
                // inaccessible, while other system errors are shown by their message.
                AddInHost.Current.MediaCenterEnvironment.Dialog(
                    String.Format("{0} was unable to be accessed by clipShow", libName),
                    "clipShow Crawl Exception", DialogButtons.Ok, 30000, false);
            } catch (SystemException ex) {
                AddInHost.Current.MediaCenterEnvironment.Dialog(ex.Message, "clipShow Crawl Exception", DialogButtons.Ok,
                                                                30000, false);
            }
        }


        /// <summary>
        /// crawl Pictures and Public videos folders for movie files
        /// </summary>
        public void StartCrawlThread() {
            try {
                Storage _storage = new Storage();
                // The catalog is purged before any crawl, and each non-empty crawl below persists
                // its library again.
                _storage.PurgeCatalog();
                string userPicPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                // The public folder is taken from the drive root of the Pictures path, so
                // C:\Users\name\Pictures gives C:\Users\Public\Videos.
                string userPubVidsPath = System.IO.Path.GetPathRoot(userPicPath) + @"Users\Public\Videos";
                // Every "Pictures" in the path becomes "Videos", which gives the user's own Videos
                // folder for the second crawl.
                userPicPath = userPicPath.Replace("Pictures", "Videos");
                CrawlTarget(userPubVidsPath, "Videos");
                CrawlTarget(userPicPath, "My Videos");
                //now purge any mertas that are no longer on the hard drive
                ClipShowContent source = _storage.GetSnagCollection();
                ArrayList missingMetaData = new ArrayList(); 
                if (source.MediaItems.Count > 0) {
                    ReaderStatusText = "Checking for snagged items...";
                    Reader wmvReader = new Reader();
                    wmvReader.ReaderAlert += WMVReaderEvent;
                    //queue thumbnails that need to be rebuilt and note files that no longer exist
                    foreach (MediaMetaData m in source.MediaItems) {
                        if (File.Exists(m.Url)) {
                            foreach(SnagItem s in m.SnagList) {
                                   // Only snags whose thumbnail file is missing are queued; one
                                   // BuildThumbnails call after the loop builds all queued jobs
                                   // together.
                                   if (!File.Exists(s.ThumbnailUrl)) wmvReader.AddThumbNailJob(m.Url, s);
                                }                           
                        } else {
                            missingMetaData.Add(m);
                        }
                    }
                    wmvReader.BuildThumbnails();
                    //now purge non-existent files w/o tossing collection exceptions
                    foreach (MediaMetaData m in missingMetaData) source.MediaItems.Remove(m);
                    _storage.PersistSnagCollection(source);
                }
                // Reached only when the crawl and the snag pass finish without a SystemException;
                // otherwise a dialog is shown and the default page is not opened. The command is
                // invoked on the application thread, like the property notifications.
                Application.DeferredInvoke(delegate { _goDefault.Invoke(); }, null);
            } catch (SystemException ex) {
                AddInHost.Current.MediaCenterEnvironment.Dialog(ex.Message, "clipShow Crawl Exception", DialogButtons.Ok,
                                                                30000, false);
            }
        }

        /// <summary>
        /// Turns a crawled library into its keyword list and saves it. An "ALL" tile counting every
        /// media item comes first, followed in order by the topics that Topics.BuildTopics returns,
        /// minus the trimmed tail.
        /// </summary>
        private void BuildTopicsAndPersist(ClipShowContent source) {
            Storage _storage = new Storage();
            Topics topics = new Topics();
            ArrayList alTopics = topics.BuildTopics(source);
            // With 30 topics, 30*0.05 = 1.5, which Convert.ToInt32 rounds to the even 2, so
            // topItems = 28. With 10 topics, 0.5 rounds to 0 and all 10 are kept.
            int topItems = alTopics.Count - (Convert.ToInt32(alTopics.Count*0.05));
            //set first default item to 'all videos'
            ClipItem ci = new ClipItem();
            ci.Count = source.MediaItems.Count;
            ci.Keywords = "ALL";
            ci.Name = "All Media";
            // Both callers pass only libraries with at least one media item, so the first item's
            // thumbnail can serve as the image of the ALL tile.
            MediaMetaData mmd = (MediaMetaData) source.MediaItems[0];
            ci.ThumbnailUrl = mmd.ThumbnailUrl;
            source.KeywordItems.Add(ci);
            int ctr = alTopics.Count;
            //only keep top 95% of tags
            foreach (ClipTopic ct in alTopics) {
                source.KeywordItems.Add(BuildChannel(ct.Topic, ct.Keywords, ct.MediaCount, ct.ThumbnailSample));
                // ctr counts the topics not yet added; the loop stops once only the trimmed share
                // (about 5% of the topics) is left, so topItems topics are kept.
                ctr--;
                if (ctr <= (alTopics.Count - topItems)) break;
            }
            _storage.PersistMediaLibrary(source);
        }

        /// <summary>
        /// Wraps one topic's name, keyword string, media count and sample thumbnail into a ClipItem
        /// tile.
        /// </summary>
        private ClipItem BuildChannel(string channelName, string keywords, long videoCount, string thumbNail) {
            ClipItem th = new ClipItem();
            th.Name = channelName;
            th.Keywords = keywords;
            th.Count = videoCount;
            th.ThumbnailUrl = thumbNail;
            return th;
        }
    }
}
