/*
 * Tests the browser shell over the four clips that ShellSandbox writes. Gather builds the shell
 * and waits for its year bar and thumbnails. Each test then drives the shell through its page
 * calls: Show focuses a filter, ApplyFilter opens it, and ProcessEditText runs a search. The tests
 * then read the filter bar, the media list, the display strings and the library that StorageEngine
 * saved under "Local".
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ClipShow2.MediaTypes;
using ClipShow2.Storage;
using ClipShowShell.Code;
using Xunit;

namespace ClipShow.Tests
{
    public class ShellLibraryTests : ShellSandbox
    {
        [Fact]
        public void ShellGathersTheLibraryWithClipsOfADayGroupedAndSavesIt()
        {
            BrowserShell shell = Gather();
            Assert.True(shell.MediaGatheringComplete);
            // The sandbox clips fall in 2010 and 2011, and the year bar is expected to list the
            // newer year first.
            Assert.Equal(new[] { "2011", "2010" }, shell.FilterList.Options.Cast<MediaFilter>().Select(f => f.Name));

            ClipShowContent saved = StorageEngine.GetMediaLibrary("Local");
            // Four clips give three saved items, because the castle and swim clips share 1 July
            // 2010 and are kept as one item.
            Assert.Equal(new[] { "Birthday party", "New year", "Sand castle" }, saved.MediaItems.Cast<ClipShowMetadata>().Select(m => m.Title));
            // Index 2 is the "Sand castle" item, by the order asserted just above.
            ClipShowMetadata beach = (ClipShowMetadata)saved.MediaItems[2];
            // The group holds both clips of that day, including the castle clip that heads it.
            Assert.Equal(new[] { Path.Combine(Videos, "beach", "castle.wmv"), Path.Combine(Videos, "beach", "swim.wmv") }, beach.GroupItems.Cast<ClipShowMetadata>().Select(m => m.Url));
            // The description is the heading clip's own description followed by a line counting
            // the clips in its group.
            Assert.Equal("building at the beach\n(2 similiar clips)", beach.Description);
        }

        [Fact]
        public void StartPageGathersThenOpensTheShellOnItsLibrary()
        {
            // Start gathers the library itself, so the test only waits for its LaunchBrowserShell
            // command.
            Start start = null;
            ManualResetEvent launch = new ManualResetEvent(false);
            OnAppThread(delegate
            {
                start = new Start();
                start.LaunchBrowserShell.Invoked += delegate { launch.Set(); };
            });
            Assert.True(launch.WaitOne(30000));
            // Three items, not four, because the two same-day clips count as one item.
            Assert.Equal(3, start.MediaLibrary.MediaItems.Count);

            BrowserShell shell = null;
            ManualResetEvent gathered = new ManualResetEvent(false);
            OnAppThread(delegate
            {
                // The shell comes from the Start page rather than a new BrowserShell, and its
                // state-change command is hooked on the application thread.
                shell = start.BrowseCodeBehind;
                shell.MediaGatheringStateChange.Invoked += delegate { gathered.Set(); };
            });
            Assert.True(gathered.WaitOne(30000));
            WaitForThumbnails();
            Assert.Equal(new[] { "New year", "Sand castle" }, Show(shell, new MediaFilter("2010", FilterTypeEnum.Year, "2010")));
        }

        [Fact]
        public void YearFilterOpensItsMonthsAndBackReturnsToTheYears()
        {
            BrowserShell shell = Gather();
            MediaFilter year = Filter(shell, "2010");
            shell.FilterList.Chosen = year;
            // The 2010 year holds two items: "New year" and the castle group, which counts once.
            Assert.Equal("2 media items", shell.MediaFilterCurrentDetail);
            Assert.Equal("browse media from 2010", shell.MediaFilterCurrentDescription);
            Assert.Equal(new[] { "New year", "Sand castle" }, Show(shell, year));

            // Applying a year replaces the year bar with its months, with "back" first and the
            // first month chosen.
            Await(shell.MediaFilterRefreshed, () => shell.ApplyFilter(year));
            Assert.Equal(new[] { "back", "Dec", "Jul" }, shell.FilterList.Options.Cast<MediaFilter>().Select(f => f.Name));
            Assert.Equal("Dec", ((MediaFilter)shell.FilterList.Chosen).Name);
            Assert.Equal("Media from the year 2010 ", shell.CurrentFilterStr);
            Assert.Equal("browse media from December 2010", shell.MediaFilterCurrentDescription);
            Assert.Equal(new[] { "New year" }, Show(shell, Filter(shell, "Dec")));
            // The December list is only "New year", a 600-second clip, so the play-all length is
            // 10 minutes.
            Assert.Equal("play all(10m)", shell.CurrentPlayAllStr);

            Assert.Equal(new[] { "Sand castle" }, Show(shell, Filter(shell, "Jul")));
            OnAppThread(() => shell.MediaSelectionIndex = 0);
            Assert.Equal("1 of 1 media items", shell.CurrentMediaCounterStr);
            // The July item groups clips of 60 and 150 seconds, and the expected text is 3
            // minutes.
            Assert.Equal("|3 minutes", shell.MediaTimeLength);

            // "back" restores the year bar with the year that was opened still chosen, and the
            // filter string becomes a single space.
            Await(shell.MediaFilterRefreshed, () => shell.ApplyFilter(Filter(shell, "back")));
            Assert.Equal("2010", ((MediaFilter)shell.FilterList.Chosen).Name);
            Assert.Equal(" ", shell.CurrentFilterStr);
        }

        /// <summary>A year of over 100 clips is cached; a search drops the cache and the year is shown again.</summary>
        [Fact]
        public void ALargeYearIsShownAgainAfterASearch()
        {
            // There are 101 clips, one a day from 1 January 2012 and each 10 seconds long, which
            // pushes the year past 100 clips.
            for (int day = 0; day < 101; day++)
            {
                Clip("daily/" + day + ".wmv", "Walk " + day, "daily walk", new DateTime(2012, 1, 1, 9, 0, 0).AddDays(day), 10);
            }
            BrowserShell shell = Gather();
            Assert.Equal(101, Show(shell, Filter(shell, "2012")).Length);

            // The edit text is handled as a search only once the shell is in Search mode.
            shell.EditTextType = EditTextTypeEnum.Search;
            Await(shell.MediaFilterRefreshed, () => shell.ProcessEditText("daily"));
            Assert.Equal(101, Show(shell, Filter(shell, "2012")).Length);
            // An empty call on the application thread lets work already queued there run before
            // the play-all string is read.
            OnAppThread(delegate { });
            // 101 clips of 10 seconds make 1010 seconds, 16 minutes 50 seconds, shown as 16m.
            Assert.Equal("play all(16m)", shell.CurrentPlayAllStr);
        }
    }
}
