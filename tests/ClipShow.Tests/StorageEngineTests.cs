/*
 * Tests that settings, media libraries, playlists and tag files written by StorageEngine read back
 * as written. An instance is created for each test, and each one calls Initialize first. Each test
 * writes through StorageEngine's Persist or Create method and then reads the result back through
 * its getter, or straight from the file. Playlist files are named with a fresh GUID and are
 * deleted in a finally block.
 */
using System;
using System.Collections;
using System.IO;
using ClipShow2.MediaTypes;
using ClipShow2.Storage;
using Xunit;

namespace ClipShow.Tests
{
    public class StorageEngineTests : Sandbox
    {
        public StorageEngineTests()
        {
            // Runs before every test, so each one starts from an initialized store.
            StorageEngine.Initialize();
        }

        [Fact]
        public void SettingsRoundTripKeepsTheExtensionListOnce()
        {
            // Checks the defaults before changing anything, so a later write is seen as a change.
            Settings settings = StorageEngine.GetSettings();
            Assert.Equal(SortOptions.ByDateReverse, settings.MediaSortOption);
            Assert.True(settings.GroupAlikeClips);
            // Records the extension count so the double save below can be checked against it.
            int extensions = settings.WHSExtensions.Length;

            settings.MediaSortOption = SortOptions.ByName;
            settings.Transparent = false;
            settings.IncludeWindowsHomeServer = true;
            StorageEngine.PersistSettings(settings);
            // Saves a read-back copy a second time; the count check at the end shows the extension
            // list is not appended twice.
            StorageEngine.PersistSettings(StorageEngine.GetSettings());

            Settings back = StorageEngine.GetSettings();
            Assert.Equal(SortOptions.ByName, back.MediaSortOption);
            Assert.False(back.Transparent);
            Assert.True(back.IncludeWindowsHomeServer);
            Assert.Equal(extensions, back.WHSExtensions.Length);
        }

        [Fact]
        public void LibraryIsWrittenUnderItsSourceAndReadBack()
        {
            ClipShowContent library = new ClipShowContent { ContentSourceType = ContentSource.WindowsHomeServer, ContentDuration = TimeSpan.FromSeconds(75) };
            ClipShowMetadata group = new ClipShowMetadata { Title = "day", IsGroupItem = true };
            group.GroupItems.Add(new ClipShowMetadata { Title = "one", Duration = 50000000 });
            library.MediaItems.Add(group);

            // The returned path must match MediaLibraryPath for the source's name, which ties
            // ContentSourceType to the file name.
            string path = StorageEngine.PersistMediaLibrary(library);
            Assert.Equal(StorageEngine.MediaLibraryPath("WindowsHomeServer"), path);
            ClipShowContent back = StorageEngine.GetMediaLibrary("WindowsHomeServer");
            ClipShowMetadata backGroup = (ClipShowMetadata)back.MediaItems[0];
            Assert.Equal(TimeSpan.FromSeconds(75), back.ContentDuration);
            Assert.True(backGroup.IsGroupItem);
            // Nested group items and their Duration values must survive the round trip.
            Assert.Equal(50000000, ((ClipShowMetadata)backGroup.GroupItems[0]).Duration);
            // A source with no written library throws rather than returning an empty one.
            Assert.Throws<FileNotFoundException>(() => StorageEngine.GetMediaLibrary("Homegroup"));
        }

        [Fact]
        public void CreateAsxEscapesEntriesAndCopiesTheFirstThumbnail()
        {
            // The first clip's thumbnail path is not a real file, so only the second clip has a
            // thumbnail that can be copied.
            string thumb = WriteFile("b.jpg", "jpg of b");
            ArrayList clips = new ArrayList
            {
                new ClipShowMetadata { Title = "a & b", Url = "/v/a.wmv", Author = "x", ThumbnailUrl = "/nowhere.jpg" },
                new ClipShowMetadata { Title = "b", Url = "/v/b.wmv", Author = "y", ThumbnailUrl = thumb },
            };
            // The GUID keeps playlist names from clashing between runs.
            string name = "mine " + Guid.NewGuid().ToString("N");
            string asx = StorageEngine.CreateASX(clips, name);
            try
            {
                string text = File.ReadAllText(asx);
                // The ampersand in the title must appear as &amp; in the output.
                Assert.StartsWith("<asx version=\"1.0\"><title>" + name + "</title><entry><title>a &amp; b</title><ref href=\"/v/a.wmv\"/>", text);
                // The copied thumbnail sits beside the playlist under the same name with a .jpg
                // extension.
                Assert.Equal("jpg of b", File.ReadAllText(Path.ChangeExtension(asx, ".jpg")));
            }
            finally
            {
                File.Delete(asx);
                File.Delete(Path.ChangeExtension(asx, ".jpg"));
            }
        }

        [Fact]
        public void TagFileIsKeptOnceWritten()
        {
            // With no tag file present, the default that was passed in comes back.
            Assert.Equal(new[] { "d" }, StorageEngine.GetTagFile("noise.xml", new[] { "d" }));
            StorageEngine.PersistTagFile(new[] { "the" }, "noise.xml");
            // The second write must not replace the first, so "the" is what reads back.
            StorageEngine.PersistTagFile(new[] { "other" }, "noise.xml");
            Assert.Equal(new[] { "the" }, StorageEngine.GetTagFile("noise.xml", null));
        }
    }
}
