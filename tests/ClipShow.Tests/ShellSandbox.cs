/*
 * Sets up each shell test: a fresh AddInHost, and a scratch "videos" folder named in
 * SEARCH_INDEX_FOLDERS that holds four ASF clips. Each clip has a title, a description, a length
 * and a last-write time. Dispose puts the variable back. The helpers run page calls on the Media
 * Center application thread and rethrow their failures on the test thread. They also wait for a
 * command's Invoked event and poll the saved library until every thumbnail is ready. Tests combine
 * them: Gather, then Filter, then Show or Await.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ClipShow2.MediaTypes;
using ClipShow2.Storage;
using ClipShowShell.Code;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;
using Xunit;

namespace ClipShow.Tests
{
    /// <summary>
    /// Clips in an indexed scratch folder, a host, and the browser shell's page calls run on the
    /// application thread as its markup would make them.
    /// </summary>
    public abstract class ShellSandbox : Sandbox
    {
        /// <summary>
        /// The value from before the test, which Dispose writes back.
        /// </summary>
        private readonly string _indexed = Environment.GetEnvironmentVariable("SEARCH_INDEX_FOLDERS");
        protected readonly string Videos;

        protected ShellSandbox()
        {
            AddInHost.Current = new AddInHost();
            Videos = Path.Combine(Scratch, "videos");
            // This is set before any clip is written or any shell gathers, so the crawl sees only
            // this folder.
            Environment.SetEnvironmentVariable("SEARCH_INDEX_FOLDERS", Videos);
            // The castle and swim clips share a day, "New year" falls on 31 December 2010, and the
            // party falls in 2011, which gives the years and groups the tests expect.
            Clip("beach/castle.wmv", "Sand castle", "building at the beach", new DateTime(2010, 7, 1, 10, 0, 0), 60);
            Clip("beach/swim.wmv", "Swim", "cold water", new DateTime(2010, 7, 1, 15, 0, 0), 150);
            Clip("party.wmv", "Birthday party", "cake and candles", new DateTime(2011, 3, 5, 18, 0, 0), 90);
            Clip("eve.wmv", "New year", "fireworks at the beach", new DateTime(2010, 12, 31, 23, 0, 0), 600);
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("SEARCH_INDEX_FOLDERS", _indexed);
            base.Dispose();
        }

        protected string Clip(string name, string title, string description, DateTime taken, ulong seconds)
        {
            // Lengths go in 100-nanosecond units, so 60 seconds becomes 600,000,000.
            string path = AsfFile.Write(Path.Combine(Videos, name), title, "ann", description, seconds * 10000000);
            // The last-write time dates the clip, and the year and month filters in the tests
            // follow these dates.
            File.SetLastWriteTime(path, taken);
            return path;
        }

        protected static void OnAppThread(Action call)
        {
            // A call made on the application thread runs inline, because queuing it there and then
            // waiting would block that thread on itself.
            if (Application.IsApplicationThread)
            {
                call();
                return;
            }
            Exception failure = null;
            ManualResetEvent done = new ManualResetEvent(false);
            Application.DeferredInvoke(delegate
            {
                // The exception is caught on the application thread and rethrown below, so it
                // fails the test instead of being lost.
                try { call(); } catch (Exception e) { failure = e; }
                done.Set();
            }, null);
            // The wait is bounded at 30 seconds so that a stuck application thread fails the test.
            Assert.True(done.WaitOne(30000));
            if (failure != null) throw new InvalidOperationException("page call failed", failure);
        }

        /// <summary>Makes the page call and waits until it has fired the command (work may finish on other threads).</summary>
        protected static void Await(Command fired, Action call)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            EventHandler handler = delegate { done.Set(); };
            // The handler is attached before the call, so an Invoked raised during the call is not
            // missed.
            fired.Invoked += handler;
            OnAppThread(call);
            Assert.True(done.WaitOne(30000));
            // Detaching the handler keeps later firings of the same command from touching this
            // wait handle.
            fired.Invoked -= handler;
        }

        /// <summary>The BrowserShellMain page: creates the shell and waits for its year bar and Thumbs' thumbnails.</summary>
        protected static BrowserShell Gather()
        {
            BrowserShell shell = null;
            ManualResetEvent years = new ManualResetEvent(false);
            OnAppThread(delegate
            {
                shell = new BrowserShell();
                // The handler is attached in the same application-thread call that creates the
                // shell, before that call returns.
                shell.MediaFilterRefreshed.Invoked += delegate { years.Set(); };
            });
            Assert.True(years.WaitOne(30000));
            WaitForThumbnails();
            return shell;
        }

        /// <summary>A tile without a thumbnail gets a WPF title card, which does not run here.</summary>
        protected static void WaitForThumbnails()
        {
            foreach (ClipShowMetadata clip in StorageEngine.GetMediaLibrary("Local").MediaItems)
            {
                // Each library item is checked together with every clip in its group.
                foreach (ClipShowMetadata each in clip.GroupItems.Cast<ClipShowMetadata>().Concat(new[] { clip }))
                {
                    // This polls up to 600 times at 50 ms, which is 30 seconds per clip, and the
                    // assertion message gives the thumbnail URL.
                    for (int i = 0; i < 600 && !each.IsThumbnailReady; i++) Thread.Sleep(50);
                    Assert.True(each.IsThumbnailReady, each.ThumbnailUrl);
                }
            }
        }

        protected static MediaFilter Filter(BrowserShell shell, string name)
        {
            // Single throws if no filter, or more than one, has the name.
            return shell.FilterList.Options.Cast<MediaFilter>().Single(f => f.Name == name);
        }

        /// <summary>Focusing a filter shows its clips.</summary>
        protected static string[] Show(BrowserShell shell, MediaFilter filter)
        {
            // ChangeViewByFilter refreshes the list asynchronously, so the titles are read only
            // after MediaListRefreshed fires.
            Await(shell.MediaListRefreshed, () => shell.ChangeViewByFilter(filter));
            return Titles(shell);
        }

        protected static string[] Titles(BrowserShell shell)
        {
            return shell.MediaSelectionList.Cast<ClipShowShell.Code.MediaListItem>().Select(m => m.SourceItem.Title).ToArray();
        }
    }
}
