// Plain stand-in for Media Center's list maker (Microsoft.MediaCenter.ListMaker): the list the
// viewer makes (files and folders) and the interface of the app that Media Center drives with it.
using System;
using System.Collections.Generic;

namespace Microsoft.MediaCenter.ListMaker
{
    [Flags]
    public enum MediaTypes
    {
        None = 0,
        Folder = 1,
        Audio = 2,
        Video = 4,
        AudioVideoFiles = Audio | Video
    }

    public enum CapacityFormat
    {
        ByteBased,
        TimeBased,
        ItemBased
    }

    public class ListMakerItem
    {
        public string FileName { get; set; }

        public MediaTypes MediaTypes { get; set; }

        public long ByteSize { get; set; }

        public TimeSpan Duration { get; set; }

        /// <summary>What a folder holds.</summary>
        public ListMakerList Children { get; set; }
    }

    public class ListMakerList : List<ListMakerItem>
    {
        public string ListTitle { get; set; }
    }

    /// <summary>The members Media Center calls on a list maker app while the viewer makes and saves a list.</summary>
    public interface IListMakerApp
    {
        event EventHandler ProgressChanged;

        event EventHandler Completed;

        bool CanProceed { get; }

        float PercentComplete { get; }

        void ItemAdded(ListMakerItem item);

        void ItemRemoved(ListMakerItem item);

        void RemoveAllItems();

        void Launch(ListMakerList list);

        void Cancel();
    }
}
