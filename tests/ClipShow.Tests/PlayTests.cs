/*
 * Plays clips from tiles on the browse page of the library fixture and checks what reaches the
 * host. The evidence is the play page's VideoMetaData3 titles, the file names Played reports and
 * the Position lines in AddInHost.Current.Record. The constructor stores Short as the default clip
 * length, so tiles play clips unless a test changes that setting. The tests then drive commands,
 * end-of-clip checks and topic or channel changes on a play page.
 */
using System;
using System.Linq;
using Dalvatec.ClipShow;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;
using Xunit;

namespace ClipShow.Tests
{
    public class PlayTests : ClipShowLibrary
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this setting is written before every test
        /// in the class.
        /// </summary>
        public PlayTests()
        {
            Settings settings = Store.GetSettings();
            settings.DefaultClipLength = MediaClipLengths.Short;
            Store.PersistSettings(settings);
        }

        private static string[] Titles(MediaPlayCodeBehind page)
        {
            return page.VideoMetaData3.Cast<MediaListItem>().Select(i => i.SourceItem.Title).ToArray();
        }

        private static TimeSpan LastPosition()
        {
            // Takes the latest Position line, drops its first nine characters (the word Position
            // and one separator) and parses the rest as a TimeSpan. Last throws if nothing has
            // been positioned yet.
            return TimeSpan.Parse(AddInHost.Current.Record.Last(l => l.StartsWith("Position")).Substring(9));
        }

        [Fact]
        public void TagTilePlaysItsClipsFromARandomStartThatLeavesAWholeClip()
        {
            MediaBrowseCodeBehind browse = BrowseTo("by tag");
            browse.CurrentTileIndex = 0;
            MediaPlayCodeBehind play = browse.ResultPageWithChannelFromTag;

            Assert.Equal(new[] { "Beach hike", "Beach party", "Beach sunset", "Lake swim" }, Titles(play).Distinct().OrderBy(t => t));
            // Only the current clip has been played, matched by the part of CurrentUrl after its
            // last slash.
            Assert.Equal(new[] { play.CurrentUrl.Substring(play.CurrentUrl.LastIndexOf('/') + 1) }, Played());
            Assert.Equal("Beach", play.ClipSessionTitle);
            Assert.Equal("Beach-Beach", play.CurrentChannelTopic);
            MediaMetaData first = ((MediaListItem)play.VideoMetaData3[0]).SourceItem;
            // The random start is checked only for clips longer than 30000 ms, since otherwise the
            // range 1 to Duration - 30000 would be empty.
            if (first.Duration > 30000)
            {
                Assert.InRange(LastPosition().TotalMilliseconds, 1, first.Duration - 30000);
            }
        }

        [Fact]
        public void PlaylistSnagAndTimelineTilesPlayTheirClips()
        {
            MediaBrowseCodeBehind browse = BrowseTo("my playlists");
            browse.CurrentTileIndex = 0;
            Assert.Equal(new[] { "Beach party", "Lake swim" }, Titles(browse.ResultPageWithChannel));

            browse = BrowseTo("my snags");
            browse.CurrentTileIndex = 1;
            MediaPlayCodeBehind snags = browse.ResultPageWithChannel;
            Assert.Equal(new[] { "Beach sunset (clip #1)", "Beach sunset (clip #2)" }, Titles(snags));
            // The second snag tile plays two clips cut from one video and seeks to 40 seconds, the
            // snag's own moment, not a random start.
            Assert.Equal(TimeSpan.FromSeconds(40), LastPosition());

            browse = BrowseTo("by date");
            browse.CurrentTileIndex = 3;
            MediaPlayCodeBehind march = browse.ResultPageWithChannelFromTimeline;
            Assert.Equal("March 2011", march.ClipSessionTitle);
            // The order of the timeline tile's clips is not fixed, so the titles are sorted before
            // comparing.
            Assert.Equal(new[] { "Beach hike", "Lake swim" }, Titles(march).OrderBy(t => t));
        }

        [Fact]
        public void TagThumbnailTilesPlayALibraryOrAKeyword()
        {
            MediaBrowseCodeBehind browse = BrowseTo("by tag thumbnails");
            PreviewChannelVItem[] tiles = browse.MediaLibraryItems2.Cast<PreviewChannelVItem>().ToArray();
            // Tiles are looked up by their SourceItem name, so the test does not depend on tile
            // order.
            browse.CurrentTileIndex = Array.FindIndex(tiles, t => t.SourceItem.Name == "All media in home videos");
            Assert.Equal(new[] { "Beach sunset", "Beach party", "Lake swim" }, Titles(browse.ResultPageWithChannel));
            browse.CurrentTileIndex = Array.FindIndex(tiles, t => t.SourceItem.Name == "Beach");
            Assert.Equal(new[] { "Beach hike", "Beach party", "Beach sunset", "Lake swim" }, Titles(browse.ResultPageWithChannel).Distinct().OrderBy(t => t));
        }

        [Fact]
        public void AllMediaPlaysEveryClipAndALibraryTilePlaysItsLinkedClips()
        {
            MediaBrowseCodeBehind browse = BrowseTo("home videos");
            Assert.Equal(new[] { "Beach hike", "Beach party", "Beach sunset", "Lake swim" }, Titles(browse.ResultPageAll).Distinct().OrderBy(t => t));
            browse.CurrentTileIndex = 1;
            MediaPlayCodeBehind linked = browse.ResultPageWithChannel;
            Assert.Equal("Linked media to 'Beach sunset'", linked.ClipSessionTitle);
            Assert.Equal(new[] { "Beach hike", "Beach party", "Beach sunset" }, Titles(linked).OrderBy(t => t));
        }

        [Fact]
        public void CommandsCycleLengthShuffleAndEnd()
        {
            MediaBrowseCodeBehind browse = BrowseTo("by tag");
            MediaPlayCodeBehind play = browse.ResultPageWithChannelFromTag;
            // Duration steps the length from the Short set in the constructor to Medium.
            play.ProcessCommand((int)CommandBarItem.CommandNames.Duration);
            Assert.Equal(MediaClipLengths.Medium, play.CurrentChannel.ClipLength);
            Assert.Equal("Clip play length is Medium", play.FlashMessageText);
            string[] before = Titles(play);
            play.ProcessCommand((int)CommandBarItem.CommandNames.Shuffle);
            // Shuffle may change the order but must keep the same titles.
            Assert.Equal(before.OrderBy(t => t), Titles(play).OrderBy(t => t));
            play.ProcessCommand((int)CommandBarItem.CommandNames.End);
            Assert.Equal(0f, AddInHost.Current.MediaCenterEnvironment.MediaExperience.Transport.PlayRate);
            Assert.Equal("CloseApplication", AddInHost.Current.Record.Last());
            // Ending stores the current length as the default, read back through a fresh Storage.
            Assert.Equal(MediaClipLengths.Medium, new Storage().GetSettings().DefaultClipLength);
        }

        [Fact]
        public void FullLengthPlayAdvancesWhenAClipEndsAndJumpsToTheFocusedClipButSnagsStartAtTheirMoment()
        {
            Settings settings = Store.GetSettings();
            settings.DefaultClipLength = MediaClipLengths.All;
            Store.PersistSettings(settings);
            MediaBrowseCodeBehind browse = BrowseTo("my playlists");
            MediaPlayCodeBehind play = browse.ResultPageWithChannel;
            // While the transport is not Finished, CheckForEnd leaves the first clip playing.
            play.CheckForEnd();
            Assert.Equal(new[] { "Beach_party.wmv" }, Played());
            // Marking the transport Finished makes the next CheckForEnd start the playlist's next
            // clip.
            AddInHost.Current.MediaCenterEnvironment.MediaExperience.Transport.PlayState = PlayState.Finished;
            play.CheckForEnd();
            Assert.Equal(new[] { "Beach_party.wmv", "Lake_swim.wmv" }, Played());
            play.CurrentFocusVideoIndex = 0;
            play.FadeAndPlay();
            Assert.Equal("Beach_party.wmv", Played().Last());
            // Full-length play never seeks, so no Position line is recorded.
            Assert.DoesNotContain(AddInHost.Current.Record, l => l.StartsWith("Position"));

            browse = BrowseTo("my snags");
            browse.CurrentTileIndex = 1;
            // A snag tile plays at Short length even though the default is All, and it starts at
            // 40 seconds.
            Assert.Equal(MediaClipLengths.Short, browse.ResultPageWithChannel.CurrentChannel.ClipLength);
            Assert.Equal("Beach_sunset.wmv", Played().Last());
            Assert.Equal(TimeSpan.FromSeconds(40), LastPosition());
        }

        [Fact]
        public void TopicChannelAndRelatedPageChangeWhatPlays()
        {
            MediaBrowseCodeBehind browse = BrowseTo("my playlists");
            MediaPlayCodeBehind play = browse.ResultPageWithChannel;
            Assert.Equal(new[] { "Beach party" }, play.MediaVideoChildren.Cast<MediaListItem>().Select(i => i.SourceItem.Title));
            play.ChangeTopic(new ClipItem { Name = "Lake", Keywords = "Lake" }, true);
            Assert.Equal(new[] { "Lake swim" }, Titles(play));
            Assert.Equal("Lake_swim.wmv", Played().Last());
            // The topic string joins the channel name, best, with the new topic, Lake.
            Assert.Equal("best-Lake", play.CurrentChannelTopic);

            play.ChannelSources.Chosen = play.ChannelSources.Options.Cast<ClipCollection>().Single(c => c.Name == "best");
            // Choosing the best collection and changing channel brings back both of its clips.
            play.ChangeChannel();
            Assert.Equal(new[] { "Beach party", "Lake swim" }, Titles(play));

            MediaBrowseCodeBehind related = play.BuildRelatedPage();
            // The related page opens in create-playlist mode with the first playing clip already
            // chosen.
            Assert.True(related.CreatePlaylistMode);
            Assert.Equal("Beach party", ((MediaMetaData)related.ChosenMediaItems.Options[0]).Title);
        }
    }
}
