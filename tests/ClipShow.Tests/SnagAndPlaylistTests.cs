/*
 * Tests the browse page (MediaBrowseCodeBehind) and the play page (MediaPlayCodeBehind) reached
 * through BrowseTo, with Store and Storage holding settings, snags and saved playlists. Snags
 * taken on a play page are checked in the snag collection, on the "my snags" tiles and in
 * playback. Playlists are built from the tiles under each filter, then edited, played and saved as
 * an .asx. The last tests check that settings saved by one page are read by new pages.
 */
using System;
using System.IO;
using System.Linq;
using Dalvatec.ClipShow;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;
using Xunit;

namespace ClipShow.Tests
{
    public class SnagAndPlaylistTests : ClipShowLibrary
    {
        /// <summary>
        /// Returns the titles of the playlist being built, in list order.
        /// </summary>
        private static string[] Chosen(MediaBrowseCodeBehind page)
        {
            return page.ChosenMediaItems.Options.Cast<MediaMetaData>().Select(m => m.Title).ToArray();
        }

        private static PreviewChannelItem Tile(PreviewChannelItemList tiles, string name)
        {
            // Returns the first tile with the name, and throws if there is none.
            return tiles.Cast<PreviewChannelVItem>().Select(t => t.SourceItem).First(t => t.Name == name);
        }

        [Fact]
        public void SnaggedMomentIsSavedShownAndPlayedBack()
        {
            Settings settings = Store.GetSettings();
            settings.DefaultClipLength = MediaClipLengths.Short;
            // The short clip length is persisted before browsing, so the play page opens with it.
            Store.PersistSettings(settings);
            MediaBrowseCodeBehind browse = BrowseTo("my playlists");
            MediaPlayCodeBehind play = browse.ResultPageWithChannel;
            // The play position is read before snagging, and the first snag is expected to record
            // it.
            TimeSpan start = play.Skip;
            play.ProcessCommand((int)CommandBarItem.CommandNames.Snag);
            // A second snag of the same clip is named clip #2.
            play.ProcessCommand((int)CommandBarItem.CommandNames.Snag);

            MediaMetaData snagged = Store.GetSnagCollection().MediaItems.Cast<MediaMetaData>().Single(m => m.Title == "Beach party");
            Assert.Equal(new[] { "clip #1", "clip #2" }, snagged.SnagList.Cast<SnagItem>().Select(s => s.SnagName));
            SnagItem snag = (SnagItem)snagged.SnagList[0];
            Assert.Equal(start.ToString(), snag.ItemTimeSpan);
            Assert.Equal(MediaClipLengths.Short, snag.ClipLength);
            // The thumbnail name joins the title, with the space made an underscore, and the snag
            // name.
            Assert.EndsWith("Beach_party_clip #1.jpg", snag.ThumbnailUrl);
            // Dialogs shown through the host are logged in its Record, which is how their text is
            // checked.
            Assert.Contains("Dialog 'clipShow': Clip has been snagged.", AddInHost.Current.Record);

            browse = BrowseTo("my snags");
            // The "All snags" tile comes first, then one tile per snagged item.
            Assert.Equal(new[] { "All snags", "Beach party", "Beach sunset" }, browse.SnagMediaLibraryItems2.Cast<PreviewChannelVItem>().Select(t => t.SourceItem.Name));
            browse.CurrentTileIndex = 0;
            // All snags gives four entries: two for "Beach party" here and the two "Beach sunset"
            // snags that also appear in the playlist test below.
            Assert.Equal(4, browse.ResultPageWithChannel.VideoMetaData3.Count);
            browse.CurrentTileIndex = 1;
            MediaPlayCodeBehind party = browse.ResultPageWithChannel;
            Assert.Equal(new[] { "Beach party (clip #1)", "Beach party (clip #2)" }, party.VideoMetaData3.Cast<MediaListItem>().Select(i => i.SourceItem.Title));
            // Playing the party's snags starts at the snagged position.
            Assert.Equal(start, party.Skip);
        }

        [Fact]
        public void FullLengthPlayRefusesToSnag()
        {
            MediaPlayCodeBehind play = BrowseTo("my playlists").ResultPageWithChannel;
            play.ProcessCommand((int)CommandBarItem.CommandNames.Snag);
            // With the default duration the snag is refused, and the collection keeps its single
            // item.
            Assert.Single(Store.GetSnagCollection().MediaItems);
            Assert.Contains("Dialog 'clipShow': Please change Duration from 'All' to snag this clip.", AddInHost.Current.Record);
        }

        [Fact]
        public void PlaylistTakesClipsFromEveryKindOfTile()
        {
            MediaBrowseCodeBehind page = BrowseTo("by tag");
            page.InitializeList();
            int changes = 0;
            // The counter shows how many times the playlist change is announced.
            page.ChangedPlaylist.Invoked += delegate { changes++; };
            Assert.False(page.VideosAdded);
            page.AddMediaItem(Tile(page.TagMediaLibraryItems2, "Beach"));
            Assert.True(page.VideosAdded);
            // Only the set of titles is checked here, so the comparison removes duplicates and
            // sorts.
            Assert.Equal(new[] { "Beach hike", "Beach party", "Beach sunset", "Lake swim" }, Chosen(page).Distinct().OrderBy(t => t));

            // Clearing is expected to raise ChangedPlaylist too, in the count asserted below.
            page.ClearList();
            // Each BuildMediaByFilter switches the page to that filter's tile list, which the
            // following Tile lookup reads.
            page.BuildMediaByFilter(page.MediaFilters.Options.Cast<FilterBarItem>().Single(f => f.FilterName == "by date"));
            page.AddMediaItem(Tile(page.TimelineMediaLibraryItems2, "July"));
            Assert.Equal(new[] { "Beach party", "Beach sunset" }, Chosen(page).OrderBy(t => t));
            page.BuildMediaByFilter(page.MediaFilters.Options.Cast<FilterBarItem>().Single(f => f.FilterName == "my playlists"));
            page.AddMediaItem(Tile(page.PlaylistMediaLibraryItems2, "best"));
            page.BuildMediaByFilter(page.MediaFilters.Options.Cast<FilterBarItem>().Single(f => f.FilterName == "my snags"));
            page.AddMediaItem(Tile(page.SnagMediaLibraryItems2, "All snags"));
            page.AddMediaItem(Tile(page.SnagMediaLibraryItems2, "Beach sunset"));
            page.BuildMediaByFilter(page.MediaFilters.Options.Cast<FilterBarItem>().Single(f => f.FilterName == "by tag thumbnails"));
            page.AddMediaItem(Tile(page.MediaLibraryItems2, "All media in trips"));
            // An ordinal sort fixes the order, and repeated titles are entries that arrived from
            // more than one tile.
            Assert.Equal(new[] { "Beach hike", "Beach party", "Beach party", "Beach sunset", "Beach sunset (clip #1)", "Beach sunset (clip #1)", "Beach sunset (clip #2)", "Beach sunset (clip #2)", "Lake swim" }, Chosen(page).OrderBy(t => t, StringComparer.Ordinal));
            Assert.Equal("Playlist (9)", page.PlaylistMessage);
            // There are six AddMediaItem calls after the handler was attached, plus one ClearList,
            // giving 7.
            Assert.Equal(7, changes);

        }

        [Fact]
        public void PlaylistIsEditedPlayedAndSavedUnderItsTypedName()
        {
            Settings settings = Store.GetSettings();
            // CreateAsx makes saving the playlist also write an .asx file.
            settings.CreateAsx = true;
            Store.PersistSettings(settings);
            MediaBrowseCodeBehind page = BrowseTo("home videos");
            page.InitializeList();
            page.ClearList();
            Assert.Equal("Playlist (0)", page.PlaylistMessage);
            page.AddAllMedia();
            Assert.True(page.VideosAdded);
            Assert.Equal("Playlist (3)", page.PlaylistMessage);
            page.RemoveMediaItem(0);
            // The add appends at the end, so the first list entry, removed just before, comes back
            // last, as the next assertion shows.
            page.AddMediaItem2((MediaListItem)page.VideoMetaData3[0]);
            Assert.Equal(new[] { "Beach sunset", "Lake swim", "Beach party" }, Chosen(page));
            // Removing index 2 drops the re-added "Beach party" and leaves two entries.
            page.RemoveMediaItem(2);
            Assert.Equal("Playlist (2)", page.PlaylistMessage);
            page.ClearList();
            Assert.False(page.VideosAdded);
            Assert.Equal("Playlist (0)", page.PlaylistMessage);
            page.RemoveMediaItem(0);
            Assert.Single(page.ChosenMediaItems.Options);
            // Entries are appended in call order, whatever their index in VideoMetaData3.
            page.AddMediaItem2((MediaListItem)page.VideoMetaData3[2]);
            page.AddMediaItem2((MediaListItem)page.VideoMetaData3[0]);
            Assert.Equal(new[] { "Lake swim", "Beach party" }, Chosen(page));
            Assert.Equal("Playlist (2)", page.PlaylistMessage);

            MediaPlayCodeBehind play = page.ResultPageWithChannel;
            Assert.Equal("Custom Playlist", play.ClipSessionTitle);
            // Only the first playlist entry's file is expected to have been played.
            Assert.Equal(new[] { "Lake_swim.wmv" }, Played());

            ChannelTextBox save = page.ResultPageToSave;
            // The name is unique, so the .asx does not clash with files left by other runs.
            string name = "lake " + Guid.NewGuid().ToString("N");
            // The text box holds RTF, and the file is expected under the plain name inside it, as
            // the path below shows.
            save.TextBoxValue = @"{\rtf " + name + "}";
            save.SaveChannel();
            string asx = Path.Combine(Storage.GetAsxTargetDir(), name + ".asx");
            try
            {
                Assert.Contains("Lake_swim.wmv", File.ReadAllText(asx));
                MediaBrowseCodeBehind again = BrowseTo("my playlists");
                // The saved playlist is found among the tiles by its name, and that index is
                // chosen.
                again.CurrentTileIndex = again.PlaylistMediaLibraryItems2.Cast<PreviewChannelVItem>().ToList().FindIndex(t => t.SourceItem.Name == name);
                Assert.Equal(new[] { "Lake swim", "Beach party" }, again.ResultPageWithChannel.VideoMetaData3.Cast<MediaListItem>().Select(i => i.SourceItem.Title));
            }
            finally
            {
                // The .asx and its .jpg sit in the ASX target directory, so they are removed even
                // when an assertion fails.
                File.Delete(asx);
                File.Delete(Path.ChangeExtension(asx, ".jpg"));
            }
        }

        [Fact]
        public void LinkedPageAddsToItsPlaylist()
        {
            // The related page is built from a play page and keeps its own playlist.
            MediaBrowseCodeBehind related = BrowseTo("my playlists").ResultPageWithChannel.BuildRelatedPage();
            related.BuildMediaByFilter(related.MediaFilters.Options.Cast<FilterBarItem>().Single(f => f.FilterName == "by date"));
            related.AddMediaItem(Tile(related.TimelineMediaLibraryItems2, "2011"));
            // Only the first entry's place is fixed, so the rest are sorted before comparing.
            Assert.Equal(new[] { "Beach party", "Beach hike", "Lake swim" }, Chosen(related).Take(1).Concat(Chosen(related).Skip(1).OrderBy(t => t)));
        }

        [Fact]
        public void SettingsAreSavedAndReadByTheNextPage()
        {
            MediaBrowseCodeBehind page = new MediaBrowseCodeBehind();
            page.AppSettings.DefaultClipLength = MediaClipLengths.Long;
            page.AppSettings.UseEffects = true;
            // SaveSettings persists AppSettings, so the new page below reads the Long length.
            page.SaveSettings();
            Assert.Equal(MediaClipLengths.Long, new MediaBrowseCodeBehind().AppSettings.DefaultClipLength);

            MediaPlayCodeBehind play = new MediaPlayCodeBehind();
            // A fresh play page reads UseEffects from the settings saved above.
            Assert.True(play.UseEffects);
            play.AppSettings.CreateAsx = true;
            // StopPlayback also persists the play page's AppSettings, since a new browse page then
            // sees CreateAsx.
            play.StopPlayback();
            Assert.True(new MediaBrowseCodeBehind().AppSettings.CreateAsx);
            play.AddCommandBarItems(new ArrayListDataSet { new CommandBarItem("Duration", "") });
            // The Duration command is the only command-bar item, at index 0, so hovering index 0
            // sets the duration status.
            play.InMenuBar(0);
            Assert.Equal("change current playback duration to All (entire length of media item)", play.CurrentBrowseStatus);
            play.AppSettings.DefaultClipLength = MediaClipLengths.Short;
            // The status follows AppSettings with no further InMenuBar call: Long gave "All", and
            // Short gives "Medium".
            Assert.Equal("change current playback duration to Medium (1 minute)", play.CurrentBrowseStatus);
        }
    }
}
