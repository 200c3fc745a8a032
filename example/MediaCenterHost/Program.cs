// Plays Media Center's part for the add-ins, and no more: it sets AddInHost.Current, creates the
// entry class an add-in registers, calls Initialize and Launch, and then does what the page that
// opens would do through its markup (which is not rebuilt here).
//
//   MediaCenterHost clipshow            the ClipShow add-in: startup indexing, then the browse page
//   MediaCenterHost shell               the ClipShowShell add-in: library gathering, then its years and clips
//   MediaCenterHost listmaker TITLE PATH...   the list maker makes the files and folders given
//                                       into the playlist and library TITLE
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ClipShow;
using ClipShow2.Storage;
using ClipShowShell.Code;
using Dalvatec.ClipShow;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.ListMaker;
using Microsoft.MediaCenter.UI;

namespace MediaCenterHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            AddInHost.Current = new AddInHost();
            string part = args.Length > 0 ? args[0] : "";
            if (part == "clipshow")
            {
                RunClipShow();
                return 0;
            }
            if (part == "listmaker" && args.Length > 2)
            {
                RunListMaker(args[1], args.Skip(2));
                return 0;
            }
            if (part == "shell")
            {
                RunShell();
                return 0;
            }
            Console.Error.WriteLine("usage: MediaCenterHost clipshow | shell | listmaker TITLE PATH...");
            return 2;
        }

        private static void Start(IAddInModule module)
        {
            module.Initialize(new Dictionary<string, object>(), new Dictionary<string, object>());
            ((IAddInEntryPoint)module).Launch(AddInHost.Current);
        }

        /// <summary>Waits until the application thread has run every call handed to it so far.</summary>
        private static void DrainApplicationThread()
        {
            ManualResetEvent drained = new ManualResetEvent(false);
            Application.DeferredInvoke(delegate { drained.Set(); }, null);
            drained.WaitOne();
        }

        /// <summary>Runs a call of the page on the application thread and waits for it.</summary>
        private static void OnApplicationThread(Action call)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            Application.DeferredInvoke(delegate { call(); done.Set(); }, null);
            done.WaitOne();
        }

        private static void RunShell()
        {
            Start(new ClipShowShell.Gateway());
            MarkupLoader loader = (MarkupLoader)PageSession.Current.CurrentPageProperties["Application"];

            // The BrowserShellMain page, with the loader as its Application: it creates BrowserShell,
            // which gathers the library, and shows the year bar once the timeline is built.
            BrowserShell shell = null;
            AutoResetEvent gathered = new AutoResetEvent(false), years = new AutoResetEvent(false), listed = new AutoResetEvent(false);
            OnApplicationThread(delegate
            {
                shell = new BrowserShell();
                shell.MediaGatheringStateChange.Invoked += delegate { if (shell.MediaGatheringComplete) gathered.Set(); };
                shell.MediaFilterRefreshed.Invoked += delegate { years.Set(); };
                shell.MediaListRefreshed.Invoked += delegate { listed.Set(); };
            });
            gathered.WaitOne();
            years.WaitOne();
            Console.WriteLine("{0} gathered the library; years:", loader.GetType().Name);

            // A tile without a thumbnail gets a WPF title card, which does not run here: wait for Thumbs.
            foreach (ClipShow2.MediaTypes.ClipShowMetadata gatheredClip in StorageEngine.GetMediaLibrary("Local").MediaItems)
            {
                while (!gatheredClip.IsThumbnailReady)
                {
                    Thread.Sleep(50);
                }
            }

            // Focusing a year shows its clips.
            for (int i = 0; i < shell.FilterList.Options.Count; i++)
            {
                MediaFilter year = (MediaFilter)shell.FilterList.Options[i];
                shell.FilterList.ChosenIndex = i;
                Console.WriteLine("{0}: {1}, {2}", year.Name, shell.MediaFilterCurrentDetail, shell.MediaFilterCurrentDescription);
                OnApplicationThread(delegate { shell.ChangeViewByFilter(year); });
                listed.WaitOne();
                Console.WriteLine("  {0}", shell.CurrentPlayAllStr);
                for (int j = 0; j < shell.MediaSelectionList.Count; j++)
                {
                    OnApplicationThread(delegate { shell.MediaSelectionIndex = j; });
                    ClipShowShell.Code.MediaListItem clip = shell.MediaSelectionCurrent;
                    Console.WriteLine("  {0}: {1}, {2:d}{3}{4}", shell.CurrentMediaCounterStr, clip.SourceItem.Title, clip.SourceItem.CreationDateTime, shell.MediaTimeLength, clip.SourceItem.IsGroupItem ? string.Format(" ({0} clips)", clip.SourceItem.GroupItems.Count) : "");
                }
            }
        }

        private static void RunClipShow()
        {
            Start(new ClipShow.Gateway());
            Start(new ExeClass());

            // The StartUp page: start the crawl, show its status until GoDefault.
            StartupCodeBehind startup = new StartupCodeBehind();
            ManualResetEvent goDefault = new ManualResetEvent(false);
            startup.PropertyChanged += delegate (object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "ReaderStatusText")
                {
                    Console.WriteLine("status: " + startup.ReaderStatusText);
                }
                if (e.PropertyName == "CurrentThumbnail")
                {
                    Console.WriteLine("thumbnail: " + startup.CurrentThumbnail.Source);
                }
            };
            startup.GoDefault.Invoked += delegate { goDefault.Set(); };
            startup.KickoffCrawl();
            goDefault.WaitOne();
            DrainApplicationThread();

            // GoDefault opens the browse page.
            MediaBrowseCodeBehind browse = CoreUICodeBehind.ReturnNewBrowserPage;
            Console.WriteLine("libraries:");
            foreach (ClipShowContent library in browse.MediaLibraries.Options)
            {
                Console.WriteLine("  {0} ({1} items, {2} topics)", library.ContentSourceName, library.MediaItems.Count, library.KeywordItems.Count);
            }
            Console.WriteLine("filters:");
            for (int i = 0; i < browse.MediaFilters.Options.Count; i++)
            {
                browse.InToplineArea(i, browse.MediaFilters);
                FilterBarItem filter = (FilterBarItem)browse.MediaFilters.Options[i];
                Console.WriteLine("  {0}: {1}", filter.FilterName, browse.CurrentBrowseStatus);
            }
        }

        /// <summary>A file, or a folder with what it holds, as the viewer picks it in the list maker.</summary>
        private static ListMakerItem Pick(string path)
        {
            if (Directory.Exists(path))
            {
                ListMakerList children = new ListMakerList();
                children.AddRange(Directory.GetFileSystemEntries(path).OrderBy(p => p).Select(Pick));
                return new ListMakerItem { FileName = path, MediaTypes = MediaTypes.Folder, Children = children };
            }
            return new ListMakerItem { FileName = path, MediaTypes = MediaTypes.Video, ByteSize = new FileInfo(path).Length };
        }

        private static void RunListMaker(string title, IEnumerable<string> paths)
        {
            CLibBuilder app = new CLibBuilder();
            app.Initialize(new Dictionary<string, object>(), new Dictionary<string, object>());
            ListMakerList list = new ListMakerList { ListTitle = title };
            foreach (string path in paths)
            {
                ListMakerItem item = Pick(Path.GetFullPath(path));
                list.Add(item);
                app.ItemAdded(item);
            }
            if (!app.CanProceed)
            {
                return;
            }
            ManualResetEvent completed = new ManualResetEvent(false);
            app.ProgressChanged += delegate { Console.WriteLine("progress: {0:P0}", app.PercentComplete); };
            app.Completed += delegate { completed.Set(); };
            app.Launch(list);
            completed.WaitOne();

            Storage storage = new Storage();
            string saved = Path.Combine(storage.GetPlaylistDir(), title + ".xml");
            if (!File.Exists(saved))
            {
                Console.WriteLine("nothing saved");
                return;
            }
            ClipCollection playlist = storage.GetClipCollection(saved);
            Console.WriteLine("playlist '{0}':", playlist.Name);
            foreach (ClipItem item in playlist.Items)
            {
                foreach (MediaMetaData clip in item.MediaItems)
                {
                    Console.WriteLine("  {0} ({1})", clip.Title, clip.Url);
                }
            }
        }
    }
}
