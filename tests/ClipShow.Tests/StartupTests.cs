/*
 * Tests the startup crawl of StartupCodeBehind and of the older StartUpCodeBehind. Each test
 * points SEARCH_INDEX_FOLDERS at a scratch "indexed" folder and may drop a .lnk in the user's
 * Videos folder. It seeds Storage with a playlist and snags, starts the crawl with KickoffCrawl
 * and waits for GoDefault on the application thread. It then reads the media libraries, the
 * thumbnail work list and the pruned snag collection from Storage. Dispose restores the variable
 * and deletes the shortcut.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using ClipShow;
using Dalvatec.ClipShow;
using Microsoft.MediaCenter.Hosting;
using Xunit;

namespace ClipShow.Tests
{
    public class StartupTests : Sandbox
    {
        private readonly string _indexed = Environment.GetEnvironmentVariable("SEARCH_INDEX_FOLDERS");
        /// <summary>
        /// The Videos path is taken from the Pictures path with "Pictures" replaced.
        /// </summary>
        private readonly string _userVideos = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures).Replace("Pictures", "Videos");
        private readonly string _shortcut;

        public StartupTests()
        {
            AddInHost.Current = new AddInHost();
            Environment.SetEnvironmentVariable("SEARCH_INDEX_FOLDERS", Path.Combine(Scratch, "indexed"));
            // The shortcut name is unique, and its file name without the extension becomes a
            // library name, as checked later.
            _shortcut = Path.Combine(_userVideos, "Holiday " + Guid.NewGuid().ToString("N") + ".lnk");
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("SEARCH_INDEX_FOLDERS", _indexed);
            // The shortcut lies outside the scratch area, so it is deleted here.
            File.Delete(_shortcut);
            base.Dispose();
        }

        [Fact]
        public void StartupIndexesSearchAndShortcutsRepairsThumbnailsAndGoesDefault()
        {
            // 600,000,000 units of 100 ns make 60 seconds, and the library is expected to report
            // 60000, which is milliseconds.
            string beach = AsfFile.Write(Path.Combine(Scratch, "indexed", "beach.wmv"), "Beach day", "ann", "sand", 600000000);
            AsfFile.Write(Path.Combine(Scratch, "indexed", "walk.wmv"), "Beach walk", "ann", "waves", 300000000);
            // The recorded-TV clip has no author or description, and its WM/SubTitleDescription
            // value is expected to become its description.
            AsfFile.Write(Path.Combine(Scratch, "indexed", "news.dvr-ms"), "Evening news", null, null, 18000000000, "WM/SubTitleDescription", "weather");
            // The .avi holds no media header, yet it is still expected to be listed and given a
            // thumbnail job.
            WriteFile("holiday/Lake swim.avi", "no header");
            ShellLinkFile.Write(_shortcut, Path.Combine(Scratch, "holiday"));

            Storage storage = new Storage();
            ClipCollection playlist = new ClipCollection { Name = "best" };
            ClipItem item = new ClipItem { Name = "best" };
            // The playlist entry points at a thumbnail file that does not exist, which the crawl
            // is expected to queue for repair.
            item.MediaItems.Add(new MediaMetaData { Title = "Beach day", Url = beach, ThumbnailUrl = Path.Combine(Scratch, "beach.jpg") });
            playlist.Items.Add(item);
            storage.PersistChannel(playlist, false);
            ClipShowContent snags = storage.GetSnagCollection();
            MediaMetaData snagged = new MediaMetaData { Title = "Beach day", Url = beach };
            // The snag sits at 20 seconds, so its thumbnail job is expected to start at frame 20.
            snagged.SnagList.Add(new SnagItem { SnagName = "clip #1", ItemTimeSpan = "00:00:20", ThumbnailUrl = Path.Combine(Scratch, "snag.jpg") });
            snags.MediaItems.Add(snagged);
            // This snag's file does not exist, and the crawl is expected to drop it from the
            // collection.
            snags.MediaItems.Add(new MediaMetaData { Title = "gone", Url = Path.Combine(Scratch, "gone.wmv") });
            storage.PersistSnagCollection(snags);

            StartupCodeBehind page = new StartupCodeBehind();
            Assert.True(GoesDefaultOnApplicationThread(page.GoDefault, page.KickoffCrawl));
            Assert.Equal("setting up browse screen", page.ReaderStatusText);

            ClipShowContent[] libraries = storage.GetMediaLibraries().Cast<ClipShowContent>().ToArray();
            ClipShowContent media = libraries.Single(l => l.ContentSourceName == "my media");
            // Only the two .wmv clips belong to "my media", and the .dvr-ms file goes to "my
            // recorded tv".
            Assert.Equal(new[] { "Beach day", "Beach walk" }, media.MediaItems.Cast<MediaMetaData>().Select(m => m.Title).OrderBy(t => t));
            Assert.Equal(60000, media.MediaItems.Cast<MediaMetaData>().Single(m => m.Title == "Beach day").Duration);
            // The first keyword item is "All Media", with a long count of 2.
            Assert.Equal(new object[] { "All Media", 2L }, new object[] { ((ClipItem)media.KeywordItems[0]).Name, ((ClipItem)media.KeywordItems[0]).Count });
            ClipShowContent tv = libraries.Single(l => l.ContentSourceName == "my recorded tv");
            Assert.Equal("weather", ((MediaMetaData)tv.MediaItems[0]).Description);
            ClipShowContent holiday = libraries.Single(l => l.ContentSourceName == Path.GetFileNameWithoutExtension(_shortcut));
            Assert.Equal("Lake swim", ((MediaMetaData)holiday.MediaItems[0]).Title);

            ThumbnailPayloadItem[] jobs = storage.GetThumbnailWork().ThumbNailPayload.Cast<ThumbnailPayloadItem>().ToArray();
            Assert.Contains(jobs, j => j.ThumbnailTargetFilePath == Path.Combine(Scratch, "beach.jpg") && j.Title == "Beach day");
            Assert.Contains(jobs, j => j.ThumbnailTargetFilePath == Path.Combine(Scratch, "snag.jpg") && j.StartFrame == 20);
            Assert.Contains(jobs, j => j.Title == "Lake swim");
            Assert.Equal(new[] { "Beach day" }, storage.GetSnagCollection().MediaItems.Cast<MediaMetaData>().Select(m => m.Title));
        }

        [Fact]
        public void StartupKeepsRecordedTvWhenNoOtherMediaIsIndexed()
        {
            AsfFile.Write(Path.Combine(Scratch, "indexed", "news.dvr-ms"), "Evening news", null, null, 18000000000, "WM/SubTitleDescription", "weather");

            StartupCodeBehind page = new StartupCodeBehind();
            Assert.True(GoesDefaultOnApplicationThread(page.GoDefault, page.KickoffCrawl));

            ClipShowContent[] libraries = new Storage().GetMediaLibraries().Cast<ClipShowContent>().ToArray();
            // With only recorded TV indexed, no "my media" library is made.
            Assert.DoesNotContain(libraries, l => l.ContentSourceName == "my media");
            Assert.Equal("Evening news", ((MediaMetaData)libraries.Single(l => l.ContentSourceName == "my recorded tv").MediaItems[0]).Title);
        }

        /// <summary>The older startup page reports a missing Videos folder and goes on.</summary>
        [Fact]
        public void OlderStartupPageGoesOnPastAMissingFolder()
        {
            string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // The user-dirs file places Pictures in the scratch area, where no Videos folder sits
            // beside it.
            WriteFile("config/user-dirs.dirs", "XDG_PICTURES_DIR=\"" + Path.Combine(Scratch, "Pictures") + "\"\n");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Scratch, "config"));
            try
            {
                StartUpCodeBehind page = new StartUpCodeBehind();
                Assert.True(GoesDefaultOnApplicationThread(page.GoDefault, page.KickoffCrawl));
                Assert.Contains(AddInHost.Current.Record, l => l.Contains("My Videos was unable to be accessed by clipShow"));
            }
            finally
            {
                // The previous config location is restored even when the test fails.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            }
        }

        /// <summary>Starts the crawl and tells whether GoDefault came, on Media Center's application thread.</summary>
        private static bool GoesDefaultOnApplicationThread(Microsoft.MediaCenter.UI.Command goDefault, Action kickoff)
        {
            bool onApplicationThread = false;
            ManualResetEvent done = new ManualResetEvent(false);
            // The handler is attached before the crawl starts and records whether GoDefault fired
            // on the application thread.
            goDefault.Invoked += delegate { onApplicationThread = Microsoft.MediaCenter.UI.Application.IsApplicationThread; done.Set(); };
            kickoff();
            // This is false on a 60-second timeout or when GoDefault fired on another thread.
            return done.WaitOne(60000) && onApplicationThread;
        }
    }
}
