/*
 * Drives BrowserShell against the clips that Gather collects. Shell calls run through OnAppThread,
 * and the tests wait for shell events with Await before checking titles, year filters, summary
 * strings and what the host's media experience holds. Menu and Play repeat a user's path: select a
 * row, open a popup menu and choose a command by name. The saved playlist is written outside the
 * sandbox, so that test removes the files itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ClipShow2.Storage;
using ClipShowShell.Code;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;
using Xunit;

namespace ClipShow.Tests
{
    public class ShellActionsTests : ShellSandbox
    {
        private static MediaCenterEnvironment Host
        {
            get { return AddInHost.Current.MediaCenterEnvironment; }
        }

        /// <summary>What Media Center plays now: each item's file name, with its start and length for an excerpt.</summary>
        private static string[] NowPlaying()
        {
            MediaCollection playing = new MediaCollection();
            Host.MediaExperience.GetMediaCollection(playing);
            // Items with no End play whole and show just the file name; an excerpt adds End minus
            // Start in seconds, as in castle.wmv 45s.
            return playing.Select(i => Path.GetFileName(i.Media) + (i.End == TimeSpan.Zero ? "" : " " + (i.End - i.Start).TotalSeconds + "s")).ToArray();
        }

        /// <summary>Selects the clip, opens its menu and picks the command; gives the commands offered.</summary>
        private static string[] Menu(BrowserShell shell, string title, string command)
        {
            string[] offered = null;
            // The row is found by title before the app-thread work starts; a title not in the list
            // gives -1.
            int row = Array.IndexOf(Titles(shell), title);
            OnAppThread(delegate
            {
                shell.MediaSelectionIndex = row;
                // The context menu is built for the selected item, and its commands are captured
                // before one is picked, so the caller gets the list offered for that row.
                shell.CheckMediaItemContext(shell.MediaSelectionCurrent);
                ClipShowShell.Code.CommandBarItem[] items = shell.PopupMenuList.Options.Cast<ClipShowShell.Code.CommandBarItem>().ToArray();
                offered = items.Select(c => c.CommandName).ToArray();
                // Single throws if the command is missing or offered twice.
                shell.ProcessContextMenuItem(items.Single(c => c.CommandName == command));
            });
            return offered;
        }

        /// <summary>Opens the play menu (the list or my playlist) and picks a length.</summary>
        private static void Play(BrowserShell shell, bool playlist, string length)
        {
            OnAppThread(delegate
            {
                // true opens the menu for my playlist, false for the list shown.
                shell.PlayMenuOptions(playlist);
                shell.ProcessDropdownMenuItem(shell.PopupMenuList.Options.Cast<ClipShowShell.Code.CommandBarItem>().Single(c => c.CommandName == length));
            });
        }

        [Fact]
        public void KeywordSearchShowsOnlyMatchingClipsAndTheirYears()
        {
            BrowserShell shell = Gather();
            shell.EditTextType = EditTextTypeEnum.Search;
            Await(shell.MediaFilterRefreshed, () => shell.ProcessEditText("beach"));
            // Only matching clips are listed, and the year filter shrinks to the years they fall
            // in.
            Assert.Equal(new[] { "New year", "Sand castle" }, Titles(shell));
            Assert.Equal(new[] { "2010" }, shell.FilterList.Options.Cast<MediaFilter>().Select(f => f.Name));
            Assert.Equal("Media with search results of 'beach'", shell.CurrentFilterStr);
            Assert.Equal("play all(11m)", shell.CurrentPlayAllStr);

            OnAppThread(() => shell.ProcessEditText("zebra"));
            // No refresh event is awaited for a search with no match, so Record is polled for a
            // line naming 'zebra', up to 600 times at 50 ms. The empty delegate then passes
            // through OnAppThread before the checks.
            for (int i = 0; i < 600 && !AddInHost.Current.Record.Any(l => l.Contains("'zebra'")); i++) Thread.Sleep(50);
            OnAppThread(delegate { });
            // A search with no match leaves the earlier results and play-all length unchanged.
            Assert.Equal(new[] { "New year", "Sand castle" }, Titles(shell));
            Assert.Equal("play all(11m)", shell.CurrentPlayAllStr);
        }

        [Fact]
        public void KeywordSearchWithinAYearFindsThatYearsClips()
        {
            Clip("dog.wmv", "Dog", "running on the beach", new DateTime(2011, 3, 6), 30);
            // Dog is dated 2011 and Lake half an hour before 2011. With the 2010 filter on, the
            // search is expected to list neither of them.
            Clip("lake.wmv", "Lake", "beach of the lake", new DateTime(2010, 12, 31, 23, 30, 0), 30);
            BrowserShell shell = Gather();
            Await(shell.MediaFilterRefreshed, () => shell.ApplyFilter(Filter(shell, "2010")));
            shell.EditTextType = EditTextTypeEnum.Search;
            Await(shell.MediaFilterRefreshed, () => shell.ProcessEditText("beach"));
            Assert.Equal(new[] { "New year", "Sand castle" }, Titles(shell));
        }

        [Fact]
        public void FindLikeMediaShowsSimilarClipsWithAllTheirYears()
        {
            Clip("games.wmv", "Party games", "in the garden", new DateTime(2009, 5, 2), 30);
            BrowserShell shell = Gather();
            Show(shell, Filter(shell, "2011"));
            Await(shell.MediaFilterRefreshed, () => Menu(shell, "Birthday party", "Find like media"));
            Assert.Equal(new[] { "Birthday party", "Party games" }, Titles(shell));
            // The like search adds the years of what it found: All first, then 2011 and 2009.
            Assert.Equal(new[] { "All", "2011", "2009" }, shell.FilterList.Options.Cast<MediaFilter>().Select(f => f.Name));
            Assert.Equal("Media like 'Birthday party' ", shell.CurrentFilterStr);
            shell.FilterList.Chosen = Filter(shell, "All");
            Assert.Equal("2 media items", shell.MediaFilterCurrentDetail);
        }

        [Fact]
        public void FindLikeMediaOnAGroupSearchesWithItsClipsWords()
        {
            Clip("pool.wmv", "Pool", "cold water slide", new DateTime(2009, 5, 2), 30);
            // A non-video file in the clip folder is not expected among the results.
            File.WriteAllText(Path.Combine(Videos, "water notes.txt"), "not a video");
            BrowserShell shell = Gather();
            Show(shell, Filter(shell, "2010"));
            Await(shell.MediaFilterRefreshed, () => Menu(shell, "Sand castle", "Find like media"));
            // Pool, dated 2009, is found too and listed after the 2010 clips.
            Assert.Equal(new[] { "New year", "Sand castle", "Pool" }, Titles(shell));
        }

        [Fact]
        public void ClipMenuWatchesQueuesKeepsMyPlaylistAndRegroups()
        {
            BrowserShell shell = Gather();
            Show(shell, Filter(shell, "2010"));
            // A grouped row offers Break apart grouping, and Watch videos plays the group's two
            // clips.
            Assert.Equal(new[] { "Watch videos", "Add to my playlist", "Find like media", "Break apart grouping", "Cancel" }, Menu(shell, "Sand castle", "Watch videos"));
            Assert.Equal(new[] { "castle.wmv", "swim.wmv" }, NowPlaying());
            // On a single clip, Add to Now Playing comes first and appends to what is already
            // playing.
            Assert.Equal("Add to Now Playing", Menu(shell, "New year", "Add to Now Playing")[0]);
            Assert.Equal(new[] { "castle.wmv", "swim.wmv", "eve.wmv" }, NowPlaying());

            Menu(shell, "Sand castle", "Add to my playlist");
            // The playlist label shows its total length while it holds the group and drops it once
            // empty.
            Assert.Equal("play list(3m)", shell.CurrentPlaylistAllStr);
            Menu(shell, "Sand castle", "Remove from playlist");
            Assert.Equal("play list", shell.CurrentPlaylistAllStr);

            Menu(shell, "Sand castle", "Break apart grouping");
            Assert.Equal(new[] { "New year", "Swim", "Sand castle" }, Titles(shell));
            // After the split, Swim's menu offers Group by date instead. Choosing it folds the two
            // clips back into one row, now shown as Swim, with two group items.
            Assert.Equal(new[] { "Add to Now Playing", "Add to my playlist", "Find like media", "Group by date", "Cancel" }, Menu(shell, "Swim", "Group by date"));
            Assert.Equal(new[] { "New year", "Swim" }, Titles(shell));
            Assert.Equal(2, shell.MediaSelectionCurrent.SourceItem.GroupItems.Count);
            Assert.Equal("|3 minutes", shell.MediaTimeLength);
        }

        [Fact]
        public void ListAndMyPlaylistPlayInFullOrInClipsShuffledOrNot()
        {
            BrowserShell shell = Gather();
            Show(shell, Filter(shell, "2010"));
            // Answering No to the shuffle question keeps list order: eve, castle, swim.
            Host.NextDialogResult = DialogResult.No;
            Play(shell, false, "45 second clips");
            Assert.Equal(new[] { "eve.wmv 45s", "castle.wmv 45s", "swim.wmv 45s" }, NowPlaying());

            Play(shell, false, "2 minute clips");
            // The shuffle question is asked and the order is not fixed, so the names are sorted
            // before comparing.
            Assert.Equal(new[] { "castle.wmv 120s", "eve.wmv 120s", "swim.wmv 120s" }, NowPlaying().OrderBy(s => s));
            Assert.Contains("Dialog 'Playback options': Shuffle playback of selected media?", AddInHost.Current.Record);

            Menu(shell, "Sand castle", "Add to my playlist");
            Play(shell, true, "90 second clips");
            Assert.Equal(new[] { "castle.wmv 90s", "swim.wmv 90s" }, NowPlaying());
            Host.NextDialogResult = DialogResult.No;
            Play(shell, true, "In its entirety");
            Assert.Equal(new[] { "castle.wmv", "swim.wmv" }, NowPlaying());
        }

        [Fact]
        public void MyPlaylistIsSavedAsAsxAndPlayed()
        {
            BrowserShell shell = Gather();
            Show(shell, Filter(shell, "2010"));
            Menu(shell, "New year", "Add to my playlist");
            // Here playing waits for the edit text box, whose entry becomes the playlist's name.
            Await(shell.ShowEditTextBox, () => Play(shell, true, "In its entirety"));

            // A random suffix keeps the file name unique, since this folder is outside the sandbox
            // and is not wiped.
            string name = "best " + Guid.NewGuid().ToString("N");
            string asx = Path.Combine(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)), "Users", "Public", "Videos", "clipShow playlists", name + ".asx");
            try
            {
                shell.EditTextType = EditTextTypeEnum.Playlist;
                OnAppThread(() => shell.ProcessEditText(name));
                Assert.Contains("<ref href=\"" + Path.Combine(Videos, "eve.wmv") + "\"/>", File.ReadAllText(asx));
                Assert.Equal(new[] { "eve.wmv" }, NowPlaying());
            }
            finally
            {
                // The playlist and its .jpg are removed even if an assert fails.
                File.Delete(asx);
                File.Delete(Path.ChangeExtension(asx, ".jpg"));
            }
        }

        [Fact]
        public void SavedSettingsRescanTheLibraryEvenBeforeAnyYearWasFound()
        {
            // Gathering from an empty folder finds no years, so the rescan below starts from none.
            Environment.SetEnvironmentVariable("SEARCH_INDEX_FOLDERS", Path.Combine(Scratch, "empty"));
            BrowserShell shell = null;
            ManualResetEvent gathered = new ManualResetEvent(false);
            OnAppThread(delegate
            {
                shell = new BrowserShell();
                shell.MediaGatheringStateChange.Invoked += delegate { if (shell.MediaGatheringComplete) gathered.Set(); };
            });
            Assert.True(gathered.WaitOne(30000));

            // Pointing the index at Videos before SaveSettings means the rescan it triggers finds
            // the clips.
            Environment.SetEnvironmentVariable("SEARCH_INDEX_FOLDERS", Videos);
            Settings settings = shell.UISettings;
            settings.MediaSortOption = SortOptions.ByDate;
            settings.GroupAlikeClips = false;
            settings.Transparent = false;
            settings.IncludeWindowsHomeServer = true;
            settings.IncludeHomegroup = true;
            Await(shell.MediaFilterRefreshed, shell.SaveSettings);
            WaitForThumbnails();

            Settings saved = StorageEngine.GetSettings();
            Assert.Equal(new object[] { SortOptions.ByDate, false, false, true, true }, new object[] { saved.MediaSortOption, saved.GroupAlikeClips, saved.Transparent, saved.IncludeWindowsHomeServer, saved.IncludeHomegroup });
            Assert.Equal(new[] { "2010", "2011" }, shell.FilterList.Options.Cast<MediaFilter>().Select(f => f.Name));
            Assert.Equal(new[] { "Sand castle", "Swim", "New year" }, Show(shell, Filter(shell, "2010")));
            // Turning Transparent off gives a black background, and saving raises no dialog.
            Assert.Equal(new Color(Colors.Black), shell.UIBackground);
            Assert.DoesNotContain(AddInHost.Current.Record, line => line.StartsWith("Dialog"));
        }

        [Fact]
        public void RandomThumbnailAndGroupTilesFlipThroughTheirClips()
        {
            BrowserShell shell = Gather();
            Image random = new ThumbnailFind().RandomThumbnail;
            Assert.True(File.Exists(random.Source.Substring("file://".Length)));

            Show(shell, Filter(shell, "2010"));
            OnAppThread(() => shell.MediaSelectionIndex = 1);
            ClipShowShell.Code.MediaListItem beach = shell.MediaSelectionCurrent;
            Await(shell.FlipThumbs, shell.InvokeFlipThumbs);
            // Flipping steps through the thumbnails of the group's clips, and the title follows
            // the clip shown.
            Assert.EndsWith("_swim.jpg", beach.FlipThumbnail.Source);
            Assert.Equal("Swim", beach.SourceItem.Title);
            Assert.Equal("|3 minutes", shell.MediaTimeLength);
            Assert.EndsWith("_castle.jpg", beach.FlipThumbnail.Source);
        }

        [Fact]
        public void LengthsOverADayKeepTheirWholeHours()
        {
            Clip("marathon.wmv", "Marathon", "the whole race", new DateTime(2009, 5, 2), 25 * 3600);
            BrowserShell shell = Gather();
            Show(shell, Filter(shell, "2009"));
            OnAppThread(() => shell.MediaSelectionIndex = 0);
            // 25 * 3600 seconds shows as 25h rather than wrapping at a day, and as 25 * 60 = 1500
            // minutes.
            Assert.Equal("play all(25h)", shell.CurrentPlayAllStr);
            Assert.Equal("|1500 minutes", shell.MediaTimeLength);
        }
    }
}
