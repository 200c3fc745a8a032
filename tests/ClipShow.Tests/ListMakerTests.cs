/*
 * Drives the list-maker builder from start to finish. Items are added and removed to check the
 * running count, bytes and time. RunToCompletion then launches a titled list and waits for
 * Completed, after which the test reads back the playlist, media library and thumbnail work
 * through Storage. The same builder is launched three times in a row, so each launch must start
 * from a clean state.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Dalvatec.ClipShow;
using Microsoft.MediaCenter.ListMaker;
using Xunit;

namespace ClipShow.Tests
{
    public class ListMakerTests : Sandbox
    {
        private readonly CLibBuilder _app = new CLibBuilder();

        private static ListMakerItem File(string path)
        {
            // Every file item claims 1000 bytes and two minutes, which is where the 1000L and
            // two-minute totals asserted below come from.
            return new ListMakerItem { FileName = path, MediaTypes = MediaTypes.Video, ByteSize = 1000, Duration = TimeSpan.FromMinutes(2) };
        }

        private float RunToCompletion(ListMakerList list)
        {
            ManualResetEvent completed = new ManualResetEvent(false);
            float progress = 0;
            // Keeps the highest PercentComplete seen, so a late or out-of-order event can't lower
            // the returned value; a finished run is expected to report 1.
            EventHandler onProgress = delegate { progress = Math.Max(progress, _app.PercentComplete); };
            EventHandler onCompleted = delegate { completed.Set(); };
            _app.ProgressChanged += onProgress;
            _app.Completed += onCompleted;
            Assert.True(_app.CanProceed);
            _app.Launch(list);
            // Fails the test if Completed is not raised within 30 seconds, instead of hanging.
            Assert.True(completed.WaitOne(30000));
            // Handlers are removed so a later launch on the same builder does not also update this
            // call's progress or set its event.
            _app.ProgressChanged -= onProgress;
            _app.Completed -= onCompleted;
            return progress;
        }

        [Fact]
        public void ChosenFilesAndFoldersBecomeAPlaylistAndALibrary()
        {
            string folder = Path.Combine(Scratch, "trip");
            ListMakerList inside = new ListMakerList
            {
                File(AsfFile.Write(Path.Combine(folder, "a.wmv"), "Camp fire", "ann", "night", 600000000)),
                File(WriteFile("trip/b.avi", "x")),
            };
            ListMakerItem trip = new ListMakerItem { FileName = folder, MediaTypes = MediaTypes.Folder, Children = inside };
            ListMakerItem extra = File(WriteFile("c.mov", "x"));
            _app.ItemAdded(trip);
            _app.ItemAdded(extra);
            // The folder adds one to ItemUsed but none of the bytes or time: once extra is
            // removed, 1 item, 0 bytes and zero time remain.
            Assert.Equal(new object[] { 2, 1000L, TimeSpan.FromMinutes(2) }, new object[] { _app.ItemUsed, _app.ByteUsed, _app.TimeUsed });
            _app.ItemRemoved(extra);
            Assert.Equal(new object[] { 1, 0L, TimeSpan.Zero }, new object[] { _app.ItemUsed, _app.ByteUsed, _app.TimeUsed });
            _app.RemoveAllItems();
            Assert.Equal(0, _app.ItemUsed);

            Assert.Equal(1f, RunToCompletion(new ListMakerList { trip, extra }.WithTitle("Summer")));

            Storage storage = new Storage();
            ClipCollection playlist = storage.GetClipCollection(Path.Combine(storage.GetPlaylistDir(), "Summer.xml"));
            ClipItem all = (ClipItem)playlist.Items[0];
            // A title from the ASF header is used when there is one; plain files fall back to the
            // file name without extension, as with b and c.
            Assert.Equal(new[] { "Camp fire", "b", "c" }, all.MediaItems.Cast<MediaMetaData>().Select(m => m.Title));
            ClipShowContent library = storage.GetMediaLibrary(storage.MediaLibraryPath("Summer"));
            Assert.True(library.WatchFolders);
            // Each item's parent folder is watched: the trip folder, and the scratch folder for
            // c.mov.
            Assert.Equal(new[] { folder, Scratch }, library.WatchedFolders.Cast<string>());
            Assert.Equal(new object[] { "All Media", 3L }, new object[] { ((ClipItem)library.KeywordItems[0]).Name, ((ClipItem)library.KeywordItems[0]).Count });
            Assert.Equal(3, storage.GetThumbnailWork().ThumbNailPayload.Count);

            // A second launch on the same app starts afresh; an empty list saves nothing and completes.
            Assert.Equal(1f, RunToCompletion(new ListMakerList { extra }.WithTitle("Just one")));
            Assert.Single(((ClipItem)storage.GetClipCollection(Path.Combine(storage.GetPlaylistDir(), "Just one.xml")).Items[0]).MediaItems);
            RunToCompletion(new ListMakerList().WithTitle("Nothing"));
            Assert.False(System.IO.File.Exists(storage.MediaLibraryPath("Nothing")));
        }
    }

    internal static class ListMakerListExtensions
    {
        public static ListMakerList WithTitle(this ListMakerList list, string title)
        {
            list.ListTitle = title;
            return list;
        }
    }
}
