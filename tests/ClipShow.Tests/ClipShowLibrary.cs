/*
 * Seeds storage before each test with four clips split across two libraries, a saved playlist and
 * a snag set. It also installs a fresh AddInHost, so host calls recorded by one test do not carry
 * into the next. Clip writes placeholder media and thumbnail files under the sandbox, Library
 * derives its tag tiles from the clips it is given, and Played reads back the host's record.
 */
using System;
using System.Linq;
using Dalvatec.ClipShow;
using Microsoft.MediaCenter.Hosting;

namespace ClipShow.Tests
{
    /// <summary>
    /// Two libraries, a saved playlist and a snagged clip, saved through Storage as the crawl would
    /// leave them, and a fresh host for the add-in's pages.
    /// </summary>
    public abstract class ClipShowLibrary : Sandbox
    {
        protected readonly Storage Store;
        protected readonly MediaMetaData Sunset, Party, Swim, Hike;

        protected ClipShowLibrary()
        {
            AddInHost.Current = new AddInHost();
            Store = new Storage();
            Sunset = Clip("Beach sunset", new DateTime(2010, 7, 1), 120000);
            Party = Clip("Beach party", new DateTime(2010, 7, 15), 60000);
            Swim = Clip("Lake swim", new DateTime(2011, 3, 5), 90000);
            Hike = Clip("Beach hike", new DateTime(2011, 3, 20), -1);
            // Swim's title lacks "beach" but this description supplies it, so Library counts Swim
            // as a beach clip.
            Swim.Description = "after the beach";
            Library("home videos", Sunset, Party, Swim);
            Library("trips", Hike);

            ClipCollection best = new ClipCollection { Name = "best" };
            // Count is set by hand to match the two clips added just below.
            ClipItem all = new ClipItem { Name = "my playlists", Keywords = "ALL", Count = 2, ThumbnailUrl = Party.ThumbnailUrl };
            all.MediaItems.Add(Party);
            all.MediaItems.Add(Swim);
            best.Items.Add(all);
            Store.PersistChannel(best, false);

            ClipShowContent snags = Store.GetSnagCollection();
            MediaMetaData snagged = Sunset.Clone();
            snagged.SnagList = new System.Collections.ArrayList();
            snagged.SnagList.Add(new SnagItem { SnagName = "clip #1", ItemTimeSpan = "00:00:40", ClipLength = MediaClipLengths.Short, ThumbnailUrl = WriteFile("snag1.jpg", "jpg") });
            // The second snag has an empty thumbnail path, unlike the first.
            snagged.SnagList.Add(new SnagItem { SnagName = "clip #2", ItemTimeSpan = "00:01:10", ClipLength = MediaClipLengths.Short, ThumbnailUrl = "" });
            snags.MediaItems.Add(snagged);
            Store.PersistSnagCollection(snags);
        }

        protected MediaMetaData Clip(string title, DateTime taken, int duration)
        {
            // Spaces become underscores, so "Beach sunset" writes media/Beach_sunset.wmv and
            // thumbs/Beach_sunset.jpg.
            string name = title.Replace(' ', '_');
            return new MediaMetaData
            {
                Title = title,
                Description = "",
                Author = "ann",
                Url = WriteFile("media/" + name + ".wmv", "x"),
                ThumbnailUrl = WriteFile("thumbs/" + name + ".jpg", "jpg"),
                CreationDateTime = taken,
                Duration = duration,
            };
        }

        protected void Library(string name, params MediaMetaData[] clips)
        {
            ClipShowContent library = new ClipShowContent { ContentSourceName = name };
            library.MediaItems.AddRange(clips);
            // clips[0] supplies the thumbnail, so at least one clip is required or indexing
            // throws.
            library.KeywordItems.Add(new ClipItem { Name = "All Media", Keywords = "ALL", Count = clips.Length, ThumbnailUrl = clips[0].ThumbnailUrl });
            // This counts clips whose title plus description contains "beach" in any case: 3 for
            // home videos and 1 for trips.
            int beach = clips.Count(c => (c.Title + c.Description).ToLower().Contains("beach"));
            library.KeywordItems.Add(new ClipItem { Name = "Beach", Keywords = "Beach;beach", Count = beach, ThumbnailUrl = clips[0].ThumbnailUrl });
            Store.PersistMediaLibrary(library);
        }

        /// <summary>A new browse page showing the view of the filter named.</summary>
        protected static MediaBrowseCodeBehind BrowseTo(string filterName)
        {
            MediaBrowseCodeBehind page = new MediaBrowseCodeBehind();
            page.BuildMediaByFilter(page.MediaFilters.Options.Cast<FilterBarItem>().Single(f => f.FilterName == filterName));
            return page;
        }

        /// <summary>What the add-in asked the host to play, in order.</summary>
        protected string[] Played()
        {
            // Only record lines starting with PlayMedia are kept, and each is reduced to the text
            // after its last '/', so an entry ending in a path yields just the file name.
            return AddInHost.Current.Record.Where(l => l.StartsWith("PlayMedia")).Select(l => l.Substring(l.LastIndexOf('/') + 1)).ToArray();
        }
    }
}
