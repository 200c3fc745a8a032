/*
 * Exercises Storage against the sandbox's common data folder. The tests cover settings defaults
 * and round trips, recovery from a corrupt settings file, and library listing and purging. They
 * also cover playlists saved with an optional ASX copy, snag persistence, queued thumbnail work,
 * write-once tag files, and the clip-length cycle of ClipCollection. Each test gets a fresh
 * Storage. The settings test reads back through a second instance, so the values must come from
 * disk.
 */
using System;
using System.IO;
using Dalvatec.ClipShow;
using Xunit;

namespace ClipShow.Tests
{
    public class DalvatecStorageTests : Sandbox
    {
        private readonly Storage _storage;
        private readonly string _settingsDir = Path.Combine(CommonData, "clipShow Settings");

        public DalvatecStorageTests()
        {
            _storage = new Storage();
        }

        private MediaMetaData Clip(string title)
        {
            // The thumbnail text names the title, so the ASX test can tell which clip's thumbnail
            // was copied.
            return new MediaMetaData { Title = title, Url = WriteFile(title + ".wmv", "x"), Author = "ann", ThumbnailUrl = WriteFile(title + ".jpg", "jpg of " + title) };
        }

        [Fact]
        public void SettingsDefaultThenRoundTrip()
        {
            Settings defaults = _storage.GetSettings();
            Assert.Equal(MediaClipLengths.All, defaults.DefaultClipLength);
            Assert.True(defaults.UseVMCFullScreen);
            Assert.False(defaults.CreateAsx);
            // AllMediaTypes joins the two lists, so its length is their sum.
            Assert.Equal(defaults.MediaTypes.Length + defaults.RecordedTvTypes.Length, defaults.AllMediaTypes.Length);

            defaults.DefaultClipLength = MediaClipLengths.Long;
            defaults.UseEffects = true;
            defaults.CreateAsx = true;
            defaults.MediaTypes = new[] { "*.wmv" };
            _storage.PersistSettings(defaults);

            Settings back = new Storage().GetSettings();
            Assert.Equal(MediaClipLengths.Long, back.DefaultClipLength);
            Assert.True(back.UseEffects);
            Assert.True(back.CreateAsx);
            // Replacing MediaTypes with one pattern still leaves the recorded-TV patterns appended
            // after it.
            Assert.Equal(new[] { "*.wmv", "*.dvr-ms", "*.wtv" }, back.AllMediaTypes);
        }

        [Fact]
        public void CorruptSettingsFileGivesDefaultsAndCanBeSavedOver()
        {
            // With an unclosed element the file cannot be parsed. GetSettings returns defaults
            // instead of throwing, and saving then replaces the bad file.
            File.WriteAllText(Path.Combine(_settingsDir, "Settings.xml"), "<Settings");
            Settings settings = _storage.GetSettings();
            Assert.Equal(MediaClipLengths.All, settings.DefaultClipLength);
            settings.DefaultClipLength = MediaClipLengths.Short;
            _storage.PersistSettings(settings);
            Assert.Equal(MediaClipLengths.Short, _storage.GetSettings().DefaultClipLength);
        }

        [Fact]
        public void LibraryIsListedAndOldUnwatchedOnesArePurged()
        {
            ClipShowContent kept = new ClipShowContent { ContentSourceName = "holidays" };
            kept.MediaItems.Add(Clip("beach"));
            kept.WatchFolders = true;
            ClipShowContent dropped = new ClipShowContent { ContentSourceName = "old stuff" };
            dropped.MediaItems.Add(Clip("attic"));
            string keptPath = _storage.PersistMediaLibrary(kept);
            string droppedPath = _storage.PersistMediaLibrary(dropped);
            // The empty library file is deleted while libraries are listed, so the count stays at
            // 2.
            File.WriteAllText(Path.Combine(_settingsDir, "MediaSources", "empty.xml"), "");

            Assert.Equal(keptPath, _storage.MediaLibraryPath("holidays"));
            Assert.Equal(2, _storage.GetMediaLibraries().Count);
            Assert.False(File.Exists(Path.Combine(_settingsDir, "MediaSources", "empty.xml")));
            ClipShowContent back = _storage.GetMediaLibrary(keptPath);
            Assert.Equal("beach", ((MediaMetaData)back.MediaItems[0]).Title);
            // With WatchFolders set, the reloaded library records the clip's folder as its first
            // watched folder.
            Assert.Equal(Path.GetDirectoryName(((MediaMetaData)back.MediaItems[0]).Url), back.WatchedFolders[0]);

            // Both files are aged three days, and only the library with WatchFolders set survives
            // the purge.
            File.SetLastWriteTime(keptPath, DateTime.Now.AddDays(-3));
            File.SetLastWriteTime(droppedPath, DateTime.Now.AddDays(-3));
            _storage.PurgeCatalog();
            Assert.True(File.Exists(keptPath));
            Assert.False(File.Exists(droppedPath));
            Assert.Equal(1, _storage.GetMediaLibraryCount());
        }

        [Fact]
        public void PlaylistIsSavedWithItsAsxCopyWhenAsked()
        {
            // A unique name keeps this playlist's ASX and thumbnail apart from other files in the
            // ASX target folder. The finally block deletes both.
            ClipCollection playlist = new ClipCollection { Name = "summer " + Guid.NewGuid().ToString("N") };
            ClipItem item = new ClipItem { Name = "summer" };
            item.MediaItems.Add(Clip("pool"));
            ((MediaMetaData)item.MediaItems[0]).Title = "Sun & <sand>";
            item.MediaItems.Add(Clip("lake"));
            playlist.Items.Add(item);

            _storage.PersistChannel(playlist, false);
            // Saving with false writes no ASX. The later save with true writes the ASX next to a
            // .jpg that holds the first clip's thumbnail.
            string asx = Path.Combine(Storage.GetAsxTargetDir(), playlist.Name + ".asx");
            Assert.False(File.Exists(asx));
            ClipCollection back = (ClipCollection)_storage.GetMyCollections()[0];
            Assert.Equal(playlist.Name, back.Name);
            // Separators are normalized so the comparison holds whichever slash the path uses.
            Assert.Equal(Path.Combine(_storage.GetPlaylistDir(), playlist.Name + ".xml").Replace('\\', '/'), back.MediaSourceFilePath.Replace('\\', '/'));
            Assert.Equal(2, ((ClipItem)back.Items[0]).MediaItems.Count);

            _storage.PersistChannel(playlist, true);
            try
            {
                string text = File.ReadAllText(asx);
                Assert.Contains("<title>" + playlist.Name + "</title>", text);
                Assert.Contains("<ref href=\"" + ((MediaMetaData)item.MediaItems[1]).Url + "\"/>", text);
                // The &, < and > characters in a title are escaped in the ASX XML.
                Assert.Contains("<title>Sun &amp; &lt;sand&gt;</title>", text);
                Assert.Equal("jpg of pool", File.ReadAllText(Path.ChangeExtension(asx, ".jpg")));
            }
            finally
            {
                File.Delete(asx);
                File.Delete(Path.ChangeExtension(asx, ".jpg"));
            }
        }

        [Fact]
        public void SnagCollectionStartsEmptyAndKeepsSnags()
        {
            ClipShowContent snags = _storage.GetSnagCollection();
            Assert.Equal("my snags", snags.ContentSourceName);
            Assert.Empty(snags.MediaItems);

            MediaMetaData clip = Clip("party");
            clip.SnagList.Add(new SnagItem { SnagName = "cake", ItemTimeSpan = "00:01:30", ClipLength = MediaClipLengths.Short });
            snags.MediaItems.Add(clip);
            _storage.PersistSnagCollection(snags);

            SnagItem back = (SnagItem)((MediaMetaData)_storage.GetSnagCollection().MediaItems[0]).SnagList[0];
            Assert.Equal("00:01:30", back.ItemTimeSpan);
            Assert.Equal(MediaClipLengths.Short, back.ClipLength);
        }

        [Fact]
        public void ThumbnailWorkIsSavedAndRemoved()
        {
            Assert.Empty(_storage.GetThumbnailWork().ThumbNailPayload);
            ThumbnailWork work = new ThumbnailWork();
            work.ThumbNailPayload.Add(new ThumbnailPayloadItem { SourceMediaFilePath = "a.wmv", ThumbnailTargetFilePath = "a.jpg", StartFrame = 12 });
            _storage.PersistThumbnailWork(work);
            Assert.Equal(12, ((ThumbnailPayloadItem)_storage.GetThumbnailWork().ThumbNailPayload[0]).StartFrame);
            _storage.RemoveThumbnailWork();
            Assert.Empty(_storage.GetThumbnailWork().ThumbNailPayload);
        }

        [Fact]
        public void TagFileIsKeptOnceWritten()
        {
            // Before any write, GetTagFile returns the default it is given.
            Assert.Equal(new[] { "d" }, _storage.GetTagFile("noise.xml", new[] { "d" }));
            _storage.PersistTagFile(new[] { "the", "and" }, "noise.xml");
            // This second write is ignored, and the file keeps its first contents.
            _storage.PersistTagFile(new[] { "other" }, "noise.xml");
            Assert.Equal(new[] { "the", "and" }, _storage.GetTagFile("noise.xml", null));
        }

        [Fact]
        public void ClipLengthCyclesAndGivesItsLength()
        {
            ClipCollection cc = new ClipCollection();
            Assert.Equal(MediaClipLengths.Medium, cc.ClipLength);
            // The cycle traced here runs Medium at 60000, then 90000, then All at 0 with PlayClips
            // false, then wraps to Short at 30000 with PlayClips true again.
            Assert.Equal(60000, cc.ClipLengthInSeconds);
            cc.IncrementClipLength();
            Assert.Equal(90000, cc.ClipLengthInSeconds);
            cc.IncrementClipLength();
            Assert.Equal(MediaClipLengths.All, cc.ClipLength);
            Assert.False(cc.PlayClips);
            Assert.Equal(0, cc.ClipLengthInSeconds);
            cc.IncrementClipLength();
            Assert.Equal(MediaClipLengths.Short, cc.ClipLength);
            Assert.Equal(30000, cc.ClipLengthInSeconds);
            Assert.True(cc.PlayClips);
        }
    }
}
