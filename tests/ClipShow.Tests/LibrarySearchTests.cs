/*
 * Points the search engine at a scratch videos folder by setting SEARCH_INDEX_FOLDERS, then fills
 * it with three small ASF clips, one headerless .avi and a text file. The tests check the
 * libraries built from that folder: grouping by day, sort orders, per-clip metadata and keyword
 * matches. They also check home server videos found through registry keys, the Notifier's
 * background save and reload, and topic strings built from titles and descriptions. Settle writes
 * sort and grouping choices through StorageEngine before a query, and Dispose restores the
 * environment variable.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ClipShow2.LibraryManager;
using ClipShow2.MediaFinder;
using ClipShow2.MediaTypes;
using ClipShow2.Storage;
using Microsoft.Win32;
using Xunit;

namespace ClipShow.Tests
{
    public class LibrarySearchTests : Sandbox
    {
        private const string HomeServerKey = @"SOFTWARE\Microsoft\Windows Home Server";
        /// <summary>
        /// The previous value is captured at construction so Dispose can put it back.
        /// </summary>
        private readonly string _indexed = Environment.GetEnvironmentVariable("SEARCH_INDEX_FOLDERS");
        private readonly string _videos;

        public LibrarySearchTests()
        {
            StorageEngine.Initialize();
            _videos = Path.Combine(Scratch, "videos");
            Environment.SetEnvironmentVariable("SEARCH_INDEX_FOLDERS", _videos);
            Clip(Path.Combine(_videos, "beach", "castle.wmv"), "Sand castle", "building at the beach", new DateTime(2010, 7, 1, 10, 0, 0), 60);
            Clip(Path.Combine(_videos, "beach", "swim.wmv"), "Swim", "cold water", new DateTime(2010, 7, 1, 15, 0, 0), 30);
            Clip(Path.Combine(_videos, "party.wmv"), "Birthday party", "cake for Ann", new DateTime(2011, 3, 5, 18, 0, 0), 90);
            // The .avi has no ASF header and an older date. Its title comes out as the file's base
            // name, "aquarium".
            File.SetLastWriteTime(WriteFile("videos/aquarium.avi", "no header"), new DateTime(2009, 5, 2));
            // A text file is not a video, and it appears in no result.
            WriteFile("videos/notes.txt", "not a video");
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("SEARCH_INDEX_FOLDERS", _indexed);
            base.Dispose();
        }

        private static void Clip(string path, string title, string description, DateTime taken, ulong seconds)
        {
            // Seconds become 100 ns ticks, so 60 s is 600000000. Each clip also carries one rating
            // name/value pair.
            AsfFile.Write(path, title, "ann", description, seconds * 10000000, "WM/ParentalRating", "PG");
            // The search reports the file's write time as the clip's creation date.
            File.SetLastWriteTime(path, taken);
        }

        private static void Settle(SortOptions sort, bool group, bool homeServer)
        {
            Settings settings = StorageEngine.GetSettings();
            settings.MediaSortOption = sort;
            settings.GroupAlikeClips = group;
            settings.IncludeWindowsHomeServer = homeServer;
            StorageEngine.PersistSettings(settings);
        }

        private static string[] Titles(ClipShowContent library)
        {
            return library.MediaItems.Cast<ClipShowMetadata>().Select(m => m.Title).ToArray();
        }

        [Fact]
        public void AllClipsAreGroupedByDayAndSorted()
        {
            ClipShowContent library = SearchEngine.QueryWindowsSearchAll("Local");
            // Under default settings, castle and swim both fall on 1 July 2010 and collapse into
            // one entry under Sand castle's title. The result is in newest-first order.
            Assert.Equal(new[] { "Birthday party", "Sand castle", "aquarium" }, Titles(library));
            ClipShowMetadata beach = (ClipShowMetadata)library.MediaItems[1];
            Assert.True(beach.IsGroupItem);
            Assert.Equal(new[] { "Sand castle", "Swim" }, beach.GroupItems.Cast<ClipShowMetadata>().Select(m => m.Title));
            // 30000 is Swim's 30 s expressed in milliseconds.
            Assert.Equal(30000, beach.GroupDuration);
            Assert.Equal("building at the beach\n(2 similiar clips)", beach.Description);

            Settle(SortOptions.ByName, true, false);
            Assert.Equal(new[] { "aquarium", "Birthday party", "Sand castle" }, Titles(SearchEngine.QueryWindowsSearchAll("Local")));
            Settle(SortOptions.ByDate, true, false);
            Assert.Equal(new[] { "aquarium", "Sand castle", "Birthday party" }, Titles(SearchEngine.QueryWindowsSearchAll("Local")));
        }

        [Fact]
        public void UngroupedSearchGivesOneItemPerClipWithItsThumbnailPath()
        {
            Settle(SortOptions.ByDateReverse, false, false);
            ClipShowContent library = SearchEngine.QueryWindowsSearchAll("Local");
            Assert.Equal(ContentSource.Local, library.ContentSourceType);
            // Without grouping, all four video files appear, and the .txt does not.
            Assert.Equal(4, library.MediaItems.Count);

            ClipShowMetadata party = library.MediaItems.Cast<ClipShowMetadata>().Single(m => m.Title == "Birthday party");
            Assert.Equal(Path.Combine(_videos, "party.wmv"), party.Url);
            Assert.Equal(new DateTime(2011, 3, 5, 18, 0, 0), party.CreationDateTime);
            Assert.Equal(90000, party.Duration);
            Assert.Equal("ann", party.Author);
            Assert.Equal("PG", party.ParentalRating);
            // The thumbnail name is the video folder with '/' turned into '_', then an underscore,
            // the clip's base name and .jpg. It sits under the thumbnail directory, joined by a
            // backslash.
            Assert.Equal(StorageEngine.GetThumbnailDir() + @"\" + _videos.Replace('/', '_') + "_party.jpg", party.ThumbnailUrl);
            Assert.True(party.IsTempThumbnail);

            ClipShowMetadata aquarium = library.MediaItems.Cast<ClipShowMetadata>().Single(m => m.Title == "aquarium");
            Assert.Equal(-1, aquarium.Duration);
            Assert.Equal("", aquarium.Author);
            // With no header, the author is empty, the duration is -1 and the rating is the
            // unrated text.
            Assert.Equal("unrated content", aquarium.ParentalRating);
        }

        [Fact]
        public void KeywordSearchGivesOnlyMatchingClips()
        {
            ClipShowContent found = SearchEngine.QueryWindowsSearchKeyword("cake");
            Assert.Equal(ContentSource.SearchResults, found.ContentSourceType);
            Assert.Equal(new[] { "Birthday party" }, Titles(found));
        }

        [Fact]
        public void HomeServerVideosAreAddedWhenIncluded()
        {
            string share = Path.Combine(Scratch, "server's videos");
            Clip(Path.Combine(share, "graduation.wmv"), "Graduation", "caps", new DateTime(2012, 6, 1), 10);
            try
            {
                Registry.LocalMachine.CreateSubKey(HomeServerKey + @"\Transport\Server").SetValue("Name", "homeserver");
                Registry.LocalMachine.CreateSubKey(HomeServerKey + @"\Media Center").SetValue("Videos", share);

                Settle(SortOptions.ByDateReverse, true, false);
                // With IncludeWindowsHomeServer off, the share is ignored even though the keys
                // exist, leaving three grouped entries.
                Assert.Equal(3, SearchEngine.QueryWindowsSearchAll("Local").MediaItems.Count);
                Settle(SortOptions.ByDateReverse, true, true);
                // Once the option is on, the share's 2012 Graduation clip leads the newest-first
                // order.
                Assert.Equal(new[] { "Graduation", "Birthday party", "Sand castle", "aquarium" }, Titles(SearchEngine.QueryWindowsSearchAll("Local")));
            }
            finally
            {
                // The keys are removed even when an assertion fails, so later tests see no server.
                Registry.LocalMachine.DeleteSubKeyTree(HomeServerKey);
            }
        }

        /// <summary>
        /// Runs one Notifier operation and blocks for up to 60 s until either the alert or the
        /// exception event fires. It returns the alerted library, or null with error set when the
        /// operation failed.
        /// </summary>
        private static ClipShowContent Notify(Action<Notifier> start, out string error)
        {
            Notifier notifier = new Notifier();
            ClipShowContent alerted = null;
            string failure = null;
            ManualResetEvent done = new ManualResetEvent(false);
            notifier.NotifierAlert += (s, e) => { alerted = e.NotifierLibrary; done.Set(); };
            notifier.NotifierException += (s, e) => { failure = e.NotifierExceptionText; done.Set(); };
            start(notifier);
            Assert.True(done.WaitOne(60000));
            error = failure;
            return alerted;
        }

        [Fact]
        public void NotifierSavesTheLibraryAndSoftStartReadsItBack()
        {
            string error;
            ClipShowContent gathered = Notify(n => n.Start(), out error);
            Assert.Null(error);
            Assert.Equal(3, gathered.MediaItems.Count);
            // Start saves the gathered library at the Local library path, and SoftStart then
            // reports that saved copy with the same titles.
            Assert.True(File.Exists(StorageEngine.MediaLibraryPath("Local")));

            ClipShowContent saved = Notify(n => n.SoftStart(), out error);
            Assert.Null(error);
            Assert.Equal(Titles(gathered), Titles(saved));
        }

        [Fact]
        public void NotifierReportsAFailure()
        {
            string libraryDir = Path.GetDirectoryName(StorageEngine.MediaLibraryPath("Local").Replace('\\', '/'));
            // Putting a plain file where the library folder belongs makes the save fail. The
            // failure arrives through NotifierException instead of an alert.
            Directory.Delete(libraryDir);
            File.WriteAllText(libraryDir, "a file where the library folder belongs");
            string error;
            Assert.Null(Notify(n => n.Start(), out error));
            Assert.NotNull(error);
        }

        [Fact]
        public void SingleTopicComesFromTitleAndDescription()
        {
            ClipShowMetadata clip = new ClipShowMetadata { Title = "Grandma Rose at Disney World", Description = "Birthday party with the Smith kids", Url = Path.Combine(_videos, "party.wmv") };
            // In both topic tests the last topic comes from the file name: party.wmv gives "party"
            // and lake.wmv gives "lake".
            Assert.Equal("Birthday party;Smith kids;Disney World;Grandma Rose;party", new Topics().BuildSingleTopic(clip));
        }

        [Fact]
        public void SingleTopicClosesAGroupInParenthesesAndDropsLongNumbers()
        {
            ClipShowMetadata clip = new ClipShowMetadata { Title = "(Lake Tahoe) hike 20070304123456", Description = "", Url = Path.Combine(_videos, "lake.wmv") };
            // The words in parentheses stay together as one topic, and the 14-digit number is
            // dropped. In the next title, 2008 inside the parentheses is dropped as well, leaving
            // "Christmas".
            Assert.Equal("Lake Tahoe;hike;lake", new Topics().BuildSingleTopic(clip));
            clip.Title = "(Christmas 2008) Beach";
            Assert.Equal("Christmas;Beach;lake", new Topics().BuildSingleTopic(clip));
        }
    }
}
