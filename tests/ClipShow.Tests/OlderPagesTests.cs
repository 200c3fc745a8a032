/*
 * Exercises the older page classes against the library fixture from ClipShowLibrary. The home page
 * picks a library, playlist or tag by index and hands off to a result page whose VideoMetaData
 * lists what plays. The channel builder test edits a reel by offered index, saves it under a name
 * through its save page and reads the file back from Store.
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
    public class OlderPagesTests : ClipShowLibrary
    {
        private static string[] Titles(MainCodeBehind page)
        {
            return page.VideoMetaData.Options.Cast<MediaMetaData>().Select(m => m.Title).ToArray();
        }

        [Fact]
        public void DefaultPlaysLibraryPlaylistAndTagTilesOnTheMainPage()
        {
            DefaultCodeBehind home = new DefaultCodeBehind();
            // Libraries are found by name, not by position. The same index goes to
            // BuildMediaTopics and to CurrentToplineIndex, so the topics that were built are the
            // ones shown.
            int library = home.MediaLibraries.Options.Cast<ClipShowContent>().ToList().FindIndex(l => l.ContentSourceName == "home videos");
            home.BuildMediaTopics(library);
            home.CurrentToplineIndex = library;
            home.CurrentTileIndex = 0;
            MainCodeBehind main = home.ResultPageWithChannel;
            Assert.Equal(new[] { "Beach sunset", "Beach party", "Lake swim" }, Titles(main));
            Assert.Equal(2, main.ToplineChoices.Options.Count);
            Assert.Equal(Sunset.Url, main.CurrentUrl);
            Assert.Equal("All Media-All Media", main.CurrentChannelTopic);
            Assert.Equal(TimeSpan.Zero, main.Skip);
            // Before any command the skip is zero. Command 2 switches to the Short clip length and
            // sets a start at least 1 ms in that still leaves 30000 ms before the end of the clip.
            main.ProcessCommand(2);
            Assert.Equal("Play clip is Short", main.ToplineStatus);
            Assert.InRange(main.Skip.TotalMilliseconds, 1, Sunset.Duration - 30000);
            ((MediaMetaData)main.VideoMetaData.Options[0]).Duration = 360000;
            // Skip is read twenty times after the duration changes to 360000, and every read must
            // fall between 1 and 330000, so it follows the item's current duration.
            for (int read = 0; read < 20; read++)
                Assert.InRange(main.Skip.TotalMilliseconds, 1, 360000 - 30000);
            main.ProcessCommand(0);
            main.ProcessCommand(6);
            // Dialog lines are dropped, leaving only what commands 0 and 6 sent to the host.
            Assert.Equal(new[] { "GoToFullScreen", "CloseApplication" }, AddInHost.Current.Record.Where(l => !l.StartsWith("Dialog")));

            int playlists = home.MediaLibraries.Options.Cast<ClipShowContent>().ToList().FindIndex(l => l.ContentSourceName == "my playlists");
            home.BuildMediaTopics(playlists);
            home.CurrentToplineIndex = playlists;
            Assert.Equal(new[] { "Beach party", "Lake swim" }, Titles(home.ResultPageWithChannel));
            // Reading the page a second time must give the same list.
            Assert.Equal(new[] { "Beach party", "Lake swim" }, Titles(home.ResultPageWithChannel));

            home.BuildMediaTags();
            PreviewChannelItem tag = (PreviewChannelItem)home.MediaLibraryItems.Options[0];
            Assert.Equal(new object[] { "Beach", 4L, "Large2" }, new object[] { tag.Name, tag.Count, tag.FontStyle });
            Assert.Equal(new[] { "Beach hike", "Beach party", "Beach sunset", "Lake swim" }, Titles(home.ResultPageWithChannelFromTag).Distinct().OrderBy(t => t));
        }

        [Fact]
        public void ChannelBuilderSavesAndPlaysTheChosenReel()
        {
            ChannelBuilderCodeBehind builder = new DefaultCodeBehind().ResultPageForChannelBuilder;
            builder.FillPlaceholder(new Image("resx://ClipShow/ClipShow.Resources/clipShow_glyph"));
            MediaMetaData[] offered = builder.MediaLibraryItems.Options.Cast<MediaMetaData>().ToArray();
            // Index 0 is removed before anything is added. Beach hike, added second, is then
            // removed at index 1, so Lake swim alone is saved as the reel.
            builder.RemoveMediaItem(0);
            builder.AddMediaItem(Array.IndexOf(offered, offered.First(m => m.Title == "Lake swim")));
            builder.AddMediaItem(Array.IndexOf(offered, offered.First(m => m.Title == "Beach hike")));
            builder.RemoveMediaItem(1);
            Assert.True(builder.VideosAdded);

            ChannelTextBox save = builder.ResultPageToSave;
            save.TextBoxValue = "reel";
            save.SaveChannel();
            ClipItem saved = (ClipItem)Store.GetClipCollection(Path.Combine(Store.GetPlaylistDir(), "reel.xml")).Items[0];
            Assert.Equal(new[] { "Lake swim" }, saved.MediaItems.Cast<MediaMetaData>().Select(m => m.Title));
            Assert.Equal(new[] { "Lake swim" }, Titles(builder.ResultPageWithChannel));

            ChannelBuilderCodeBehind linked = new ChannelBuilderCodeBehind(Sunset);
            Assert.Equal("Linked videos to 'Beach sunset'", linked.ParentTitle);
            Assert.Contains(linked.MediaLibraryItems.Options.Cast<MediaMetaData>(), m => m.Title == "Beach hike");
            // A builder made from a clip starts with that very instance chosen.
            Assert.Same(Sunset, linked.ChosenMediaItems.Options[0]);
        }
    }
}
