// Plain stand-in for Media Center's playback queue (Microsoft.MediaCenter): the collection an add-in
// hands to PlayMedia, its items with their start and end positions, the queue now playing that
// GetMediaCollection reads, the dialog answer a test or the host example sets, and the onscreen
// keyboard. Nothing is played or shown: each request is printed and kept in AddInHost.Record.
using System;
using System.Collections.ObjectModel;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;

namespace Microsoft.MediaCenter
{
    [Flags]
    public enum MediaItemPlaybackCapabilities
    {
        Pause = 1,
        Seek = 2,
        PlayRate = 4,
        Download = 8,
        Mutable = 16
    }

    /// <summary>One entry of a queue: the media path and, for an excerpt, where it starts and ends.</summary>
    public class MediaCollectionItem
    {
        public string Media { get; set; }

        public MediaItemPlaybackCapabilities PlaybackFlags { get; set; }

        public TimeSpan Start { get; set; }

        public TimeSpan End { get; set; }

        /// <summary>"path" for the whole item, "path start-end" for an excerpt.</summary>
        public override string ToString()
        {
            return End == TimeSpan.Zero ? Media : string.Format("{0} {1}-{2}", Media, Start, End);
        }
    }

    /// <summary>A playback queue. While it is the queue playing (IsActive), an item added to it is queued too.</summary>
    public class MediaCollection : Collection<MediaCollectionItem>
    {
        public bool ContinueOnError { get; set; }

        public bool IsActive { get; internal set; }

        protected override void InsertItem(int index, MediaCollectionItem item)
        {
            base.InsertItem(index, item);
            if (IsActive)
            {
                AddInHost.NoteCurrent("Queue {0}", item);
            }
        }

        public override string ToString()
        {
            return "[" + string.Join(", ", this) + "]";
        }
    }

    public partial class MediaCenterEnvironment
    {
        /// <summary>The viewer's answer to the next dialog only; set by a test or the host example.</summary>
        public DialogResult? NextDialogResult { get; set; }

        public void ShowOnscreenKeyboard(EditableText editableText, bool passwordMode, int maxLength)
        {
            _host.Note("ShowOnscreenKeyboard");
        }
    }

    public partial class MediaExperience
    {
        private MediaCollection _nowPlaying;

        /// <summary>
        /// Fills the collection with the queue now playing, if any; it then stands for that queue
        /// (IsActive), so what is added to it is queued.
        /// </summary>
        public void GetMediaCollection(MediaCollection collection)
        {
            MediaCollection playing = _nowPlaying;
            if (playing != null && playing != collection)
            {
                collection.Clear();
                foreach (MediaCollectionItem item in playing)
                {
                    collection.Add(item);
                }
                Play(collection);
            }
        }

        internal void Play(MediaCollection collection)
        {
            if (_nowPlaying != null)
            {
                _nowPlaying.IsActive = false;
            }
            _nowPlaying = collection;
            if (collection != null)
            {
                collection.IsActive = true;
            }
        }
    }
}
