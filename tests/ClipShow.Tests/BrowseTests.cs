/*
 * Drives the browse page against the libraries, playlist and snag set seeded by the base class.
 * The tests check which filters exist, which tiles each filter builds, how views are cached, and
 * what the status line says for the focused tile. They also cover the page opened on a single clip
 * and the page with no libraries at all. Show picks a filter by its name, and Names flattens tiles
 * into name:count strings for comparison.
 */
using System;
using System.Collections;
using System.Linq;
using Dalvatec.ClipShow;
using Microsoft.MediaCenter.UI;
using Xunit;

namespace ClipShow.Tests
{
    public class BrowseTests : ClipShowLibrary
    {
        private static string[] Names(IList tiles)
        {
            // Each tile becomes "Name:Count" of its source item, so the playlist "best" holding
            // two clips reads "best:2".
            return tiles.Cast<PreviewChannelVItem>().Select(t => t.SourceItem.Name + ":" + t.SourceItem.Count).ToArray();
        }

        private static void Show(MediaBrowseCodeBehind page, string filterName)
        {
            // Single throws if the name is missing or repeated, so a wrong filter name fails the
            // test at this point.
            page.BuildMediaByFilter(page.MediaFilters.Options.Cast<FilterBarItem>().Single(f => f.FilterName == filterName));
        }

        [Fact]
        public void EachFilterShowsItsTiles()
        {
            MediaBrowseCodeBehind page = new MediaBrowseCodeBehind();
            Assert.True(page.CheckForLibraries);
            Assert.Equal(new[] { "home videos", "my playlists", "my snags", "trips" }, page.MediaLibraries.Options.Cast<ClipShowContent>().Select(l => l.ContentSourceName).OrderBy(n => n));
            // Only the entries after the first two are compared here.
            Assert.Equal(new[] { "my playlists", "my snags", "by tag", "by tag thumbnails", "by date" }, page.MediaFilters.Options.Cast<FilterBarItem>().Select(f => f.FilterName).Skip(2));

            Show(page, "home videos");
            Assert.Equal(new[] { "Beach party", "Beach sunset", "Lake swim" }, page.VideoMetaData3.Cast<MediaListItem>().Select(i => i.SourceItem.Title));
            Show(page, "my playlists");
            Assert.Equal(new[] { "best:2" }, Names(page.PlaylistMediaLibraryItems2));
            Assert.Equal("file://" + Party.ThumbnailUrl, ((PreviewChannelVItem)page.PlaylistMediaLibraryItems2[0]).SourceItem.Thumbnail.Source);
            Show(page, "my snags");
            Assert.Equal(new[] { "All snags:2", "Beach sunset:2" }, Names(page.SnagMediaLibraryItems2));
            Show(page, "by tag");
            // The count of 4 is the 3 beach clips in home videos plus Beach hike in trips. Lake
            // swim qualifies only through its description.
            Assert.Equal(new[] { "Beach:4" }, Names(page.TagMediaLibraryItems2));
            Show(page, "by tag thumbnails");
            // The tag-thumbnail view keeps per-library tiles with separate counts (3 and 1). The
            // names are sorted because tile order is not under test here.
            Assert.Equal(new[] { "All media in home videos:3", "All media in trips:1", "Beach:1", "Beach:3" }, Names(page.MediaLibraryItems2).OrderBy(n => n));
            Show(page, "by date");
            // July 2010 (sunset, party) and March 2011 (swim, hike) each give a year tile and a
            // month tile, each counting 2. Each year comes before its month.
            Assert.Equal(new[] { "2010:2", "July:2", "2011:2", "March:2" }, Names(page.TimelineMediaLibraryItems2));
        }

        [Fact]
        public void TimelineTilesPutEachYearBeforeItsMonths()
        {
            ArrayListDataSet tiles = new ArrayListDataSet();
            // The entries are given out of order. The sorted result must put month 0 first within
            // each year, then the remaining months in ascending order.
            foreach (string tile in new[] { "2011/1", "2011/2", "2011/0", "2010/0", "2010/4" })
            {
                string[] parts = tile.Split('/');
                tiles.Add(new PreviewChannelItem { Name = tile, TimelineYear = int.Parse(parts[0]), TimelineMonth = int.Parse(parts[1]) });
            }
            tiles.Sort(new PciTimelineComparer());
            Assert.Equal(new[] { "2010/0", "2010/4", "2011/0", "2011/1", "2011/2" }, tiles.Cast<PreviewChannelItem>().Select(t => t.Name));
        }

        [Fact]
        public void ViewsAreCachedAndShownAgainByTheirCommand()
        {
            MediaBrowseCodeBehind page = new MediaBrowseCodeBehind();
            int shown = 0;
            page.ShowPlaylistFilterItems.Invoked += delegate { shown++; };
            Show(page, "my playlists");
            // This playlist is saved after the playlist view was built. Getting a single tile back
            // on the later visit shows the cached tiles were reused, not rebuilt.
            Store.PersistChannel(new ClipCollection { Name = "second", Items = { new ClipItem { Name = "x" } } }, false);
            Show(page, "by date");
            Show(page, "my playlists");
            // Both visits to the playlist filter fire the show command, so the count is 2 even
            // though the second visit builds nothing.
            Assert.Equal(2, shown);
            Assert.Equal(TileViewType.PlayLists, page.CurrentView);
            Assert.Single(page.PlaylistMediaLibraryItems2);
        }

        [Fact]
        public void StatusLineDescribesTheFocusedTile()
        {
            MediaBrowseCodeBehind page = new MediaBrowseCodeBehind();
            // Index 2 of the filter bar is the playlists filter, matching the listing checked in
            // the first test.
            page.InToplineArea(2, page.MediaFilters);
            Assert.Equal("view my playlists", page.CurrentBrowseStatus);
            Show(page, "by tag");
            page.InTagTileArea2(0, page.TagMediaLibraryItems2);
            Assert.Equal("watch clips tagged by 'Beach' (4 items)", page.CurrentBrowseStatus);
            Show(page, "by date");
            page.InChosenTimelineTileArea2(0, page.TimelineMediaLibraryItems2);
            Assert.Equal("watch clips from 2010", page.CurrentBrowseStatus);
            // After InitializeList, the same kind of tile is described as an add-to-playlist
            // action. Index 3 is the March tile, following the 2010, July, 2011, March order.
            page.InitializeList();
            page.InChosenTimelineTileArea2(3, page.TimelineMediaLibraryItems2);
            Assert.Equal("add to playlist clips from March of 2011", page.CurrentBrowseStatus);
            Show(page, "my snags");
            page.InSnagTileArea(0, page.SnagMediaLibraryItems2);
            Assert.Equal("add to playlist all snagged clips", page.CurrentBrowseStatus);
            page.InMenuBar(0);
            Assert.Equal("shuffle and play all my media", page.CurrentBrowseStatus);
        }

        [Fact]
        public void StatusLineReadsTagAndTimelineTilesGivenAsChoices()
        {
            MediaBrowseCodeBehind page = new MediaBrowseCodeBehind();
            page.BuildMediaTopics(page.MediaLibraries.Options.Cast<ClipShowContent>().ToList().FindIndex(l => l.ContentSourceName == "home videos"));
            page.InTagTileArea(1, page.MediaLibraryItems);
            Assert.Equal("watch clips tagged by 'Beach' (3 items)", page.CurrentBrowseStatus);
            Choice months = new Choice { Options = new ArrayListDataSet { new PreviewChannelItem { Name = "March", TimelineMonth = 3, TimelineYear = 2011, ThumbnailUrl = "" } } };
            page.InChosenTimelineTileArea(0, months);
            Assert.Equal("watch clips from March of 2011", page.CurrentBrowseStatus);
        }

        [Fact]
        public void LinkedMediaShowsClipsLikeTheParent()
        {
            // Opened on Sunset, the page lists the other Beach-titled clips from both libraries.
            // Sunset itself is held as the chosen item instead.
            MediaBrowseCodeBehind page = new MediaBrowseCodeBehind(Sunset);
            Assert.True(page.LinkedPlaylistMode);
            Assert.Equal(TileViewType.SingleMediaItem, page.CurrentView);
            Assert.Equal(new[] { "Beach hike", "Beach party" }, page.VideoMetaData3.Cast<MediaListItem>().Select(i => i.SourceItem.Title).OrderBy(t => t));
            Assert.Same(Sunset, page.ChosenMediaItems.Options[0]);
            Assert.Equal(new[] { "Browse", "About" }, page.CommandBarItems.Options.Cast<CommandBarItem>().Select(c => c.CommandName));
        }

        [Fact]
        public void WithoutLibrariesThePageSaysSo()
        {
            // Deleting the settings folder removes every saved library, playlist and snag set,
            // which leaves only the date filter.
            Wipe(System.IO.Path.Combine(CommonData, "clipShow Settings"));
            MediaBrowseCodeBehind page = new MediaBrowseCodeBehind();
            Assert.False(page.CheckForLibraries);
            Assert.Equal(new[] { "by date" }, page.MediaFilters.Options.Cast<FilterBarItem>().Select(f => f.FilterName));
        }
    }
}
