/*
 * Checks how Reader turns media files into MediaMetaData. ASF files written by AsfFile get title,
 * author, description, duration and release date from their header. Other files get their name as
 * title and a duration of -1. Crawls raise ReaderAlert text for each subfolder and each file that
 * fails, and queue one thumbnail job per item, which PersistThumbnailWork saves for Storage to
 * read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dalvatec.ClipShow;
using Dalvatec.WMVHelper;
using Xunit;

namespace ClipShow.Tests
{
    public class ReaderTests : Sandbox
    {
        [Fact]
        public void CrawlReadsEachKindOfFileAndQueuesItsThumbnail()
        {
            AsfFile.Write(Path.Combine(Scratch, "a.wmv"), "Beach day", null, "At the beach", 600000000UL);
            AsfFile.Write(Path.Combine(Scratch, "show.dvr-ms"), "News", null, null, 18000000000UL,
                "WM/SubTitleDescription", "Evening news", "WM/OriginalReleaseTime", "2007-03-04", "WM/MediaCredits", "Ann");
            // This file is named like a recording but is not ASF, so reading it fails. The failure
            // is logged and the file left out, giving four items from five files.
            WriteFile("broken.dvr-ms", "not ASF");
            WriteFile("clip.avi", "x");
            WriteFile(Path.Combine("sub", "match.m2t"), "x");
            Reader reader = new Reader();
            List<string> events = new List<string>();
            reader.ReaderAlert += (sender, e) => events.Add(e.ReaderEventText);

            ArrayList items = reader.CrawlDirectory("home", Scratch, true);

            // Only the subfolder gets a Crawling line; the top folder passed in does not.
            Assert.Equal(new[] { "Crawling " + Path.Combine(Scratch, "sub"), "Exception logged while indexing '" + Path.Combine(Scratch, "broken.dvr-ms") + "'" }, events);
            Assert.Equal(4, items.Count);
            // The subfolder's file comes back first.
            MediaMetaData m2t = (MediaMetaData)items[0], wmv = (MediaMetaData)items[1], avi = (MediaMetaData)items[2], dvr = (MediaMetaData)items[3];
            Assert.Equal(new object[] { "match", -1 }, new object[] { m2t.Title, m2t.Duration });
            // Durations come out as the written value divided by 10000: 600000000 gives 60000 ms,
            // and 18000000000 gives 1800000. A null author reads back as an empty string.
            Assert.Equal(new object[] { "Beach day", "", "At the beach", 60000 }, new object[] { wmv.Title, wmv.Author, wmv.Description, wmv.Duration });
            // A file with no header uses its name without extension as both title and description.
            Assert.Equal(new object[] { "clip", "clip", -1 }, new object[] { avi.Title, avi.Description, avi.Duration });
            Assert.Equal(new object[] { "News", "Ann", "Evening news", 1800000, new DateTime(2007, 3, 4) },
                new object[] { dvr.Title, dvr.Author, dvr.Description, dvr.Duration, dvr.CreationDateTime });

            reader.PersistThumbnailWork();
            ArrayList work = new Storage().GetThumbnailWork().ThumbNailPayload;
            Assert.Equal(4, work.Count);
            Assert.StartsWith(new Storage().GetThumbnailDir(), wmv.ThumbnailUrl);
            Assert.EndsWith("_a.jpg", wmv.ThumbnailUrl);
            // Jobs are queued in item order, so work[1] belongs to a.wmv.
            Assert.Equal(wmv.ThumbnailUrl, ((ThumbnailPayloadItem)work[1]).ThumbnailTargetFilePath);
            Assert.Equal(wmv.Url, ((ThumbnailPayloadItem)work[1]).SourceMediaFilePath);
        }

        [Fact]
        public void MetadataIsReadFromUpperCaseNamesMarkedTitlesAndBareRecordings()
        {
            // The upper-case extension must still be read as ASF, and the leading byte order mark
            // is expected to be removed from the title.
            string harbour = AsfFile.Write(Path.Combine(Scratch, "HARBOUR.WMV"), "\uFEFFHarbour boats", "Ann", "sails", 600000000UL);
            string match = AsfFile.Write(Path.Combine(Scratch, "match.dvr-ms"), "Match", null, null, 18000000000UL);
            Reader reader = new Reader();

            MediaMetaData boats = reader.ReadMetaData(harbour);
            Assert.Equal(new object[] { "Harbour boats", "Ann", 60000 }, new object[] { boats.Title, boats.Author, boats.Duration });
            MediaMetaData recording = reader.ReadMetaData(match);
            Assert.Equal(new object[] { "Match", "", 1800000 }, new object[] { recording.Title, recording.Description, recording.Duration });
        }

        [Fact]
        public void CrawlSkipsAShortcutBackToAFolderBeingCrawled()
        {
            Storage storage = new Storage();
            Settings settings = storage.GetSettings();
            // Shortcuts are made crawlable here, so the link back to the trip folder is followed
            // and must then be skipped.
            settings.MediaTypes = new[] { "*.wmv", "*.lnk" };
            storage.PersistSettings(settings);
            AsfFile.Write(Path.Combine(Scratch, "trip", "day", "a.wmv"), "Day one", null, null, 600000000UL);
            ShellLinkFile.Write(Path.Combine(Scratch, "trip", "day", "up.lnk"), Path.Combine(Scratch, "trip"));

            ArrayList items = new Reader().CrawlDirectory("trip", Path.Combine(Scratch, "trip"), true);

            // The shortcut's target is already being crawled, so a.wmv is returned only once.
            Assert.Equal(new[] { "Day one" }, items.Cast<MediaMetaData>().Select(m => m.Title));
        }

        [Fact]
        public void SnagThumbnailStartsAtTheSnagsWholePosition()
        {
            Reader reader = new Reader();
            reader.AddThumbNailJob("/v/a.wmv", new SnagItem { SnagName = "goal", ItemTimeSpan = "01:02:03", ThumbnailUrl = "/v/goal.jpg" });
            reader.PersistThumbnailWork();
            // The start frame is the whole seconds of 01:02:03: 1*3600 + 2*60 + 3 = 3723.
            Assert.Equal(3723, ((ThumbnailPayloadItem)new Storage().GetThumbnailWork().ThumbNailPayload[0]).StartFrame);
        }

        [Fact]
        public void ShortcutGivesTheFolderItPointsTo()
        {
            string target = Path.Combine(Scratch, "videos");
            string lnk = ShellLinkFile.Write(Path.Combine(Scratch, "Videos.lnk"), target);

            Assert.Equal(target, new Reader().GetShortCut(lnk));
        }
    }
}
