/*
 * Lets the viewer build a channel on the spot: media items are offered in MediaLibraryItems, and
 * picks are collected in the ChosenMediaItems choice. The default constructor offers the whole
 * media library and expects FillPlaceholder to seed the chosen list with a placeholder, which
 * AddMediaItem drops on the first real pick. The parent constructor instead offers items sharing a
 * topic keyword with the given item, and starts with that item already chosen. ResultPageToSave
 * and ResultPageWithChannel then wrap the chosen items into a single-topic ClipCollection, either
 * inside a ChannelTextBox or inside a new MainCodeBehind that starts playing at once.
 */
using System;
using Microsoft.MediaCenter.UI;
using System.Xml.Serialization;

namespace ClipShow
{
    /// <summary>
    /// Its integer value is passed to BuildMediaSelector, and only MediaItems produces options
    /// there.
    /// </summary>
    public enum TileViewTypes
    {
        MediaItems,
        Topics
    }
    public class ChannelBuilderCodeBehind:CoreUICodeBehind
    {
        private Choice _myChosenContentItems;
        /// <summary>
        /// True while the chosen list holds only the placeholder from FillPlaceholder; AddMediaItem
        /// clears it on the first pick, and RemoveMediaItem does nothing while it is set.
        /// </summary>
        private bool _firstItemIn = true;
        /// <summary>
        /// False only in the parent-item mode, where ShowParentTitle is shown in place of the video
        /// sources menu.
        /// </summary>
        private bool _showVideoSources = true;
        private string _parentTitle = "";

        public ChannelBuilderCodeBehind()
        {
            BuildLibraryOptions(false, true);
            _myChosenContentItems = new Choice();

            BuildMediaSelector((int)TileViewTypes.MediaItems);
            BuildCommandBar();
        }

        /// <summary>
        /// Related-videos mode: the parent counts as the first chosen item, so _firstItemIn is
        /// cleared and the first AddMediaItem keeps it rather than removing index 0. Because the
        /// chosen list already exists, a later FillPlaceholder leaves it alone.
        /// </summary>
        public ChannelBuilderCodeBehind(Dalvatec.ClipShow.MediaMetaData parent)
        {
            BuildLibraryOptions(false, true);
            _myChosenContentItems = new Choice();
            BuildVideoChildren(parent);
            BuildCommandBar();
            _showVideoSources = false;
            _firstItemIn = false;
            ArrayListDataSet parentAsArray = new ArrayListDataSet();
            parentAsArray.Add(parent);
            _myChosenContentItems.Options = parentAsArray;
            _parentTitle = string.Format("Linked videos to '{0}'",parent.Title);
        }

        private void BuildCommandBar()
        {
            ArrayListDataSet cmdBar = new ArrayListDataSet();
            cmdBar.Add(new CommandBarItem("Watch", "watch selected clips"));
            cmdBar.Add(new CommandBarItem("Select", "select an available playlist or clip collection"));
            cmdBar.Add(new CommandBarItem("Search", "search in all playlists"));
            AddCommandBarItems(cmdBar);
        }

        /// <summary>
        /// The media view offers every clip of every library to choose from.
        /// </summary>
        private void BuildMediaSelector(int viewType)
        {
            if (viewType == (int)TileViewTypes.MediaItems)
            {
                MediaLibraryItems.Options = PopulateMediaLibrary();
            }
        }

        /// <summary>
        /// The topic key is a ';'-separated keyword list; each library item is added once, on the
        /// first keyword CheckForKeyword accepts, so an item matching two keywords is not listed
        /// twice.
        /// </summary>
        private void BuildVideoChildren(Dalvatec.ClipShow.MediaMetaData sourceItem)
        {
            Dalvatec.WMVHelper.Topics topics = new Dalvatec.WMVHelper.Topics();
            string key = topics.BuildSingleTopic(sourceItem);

            ArrayListDataSet ads = PopulateMediaLibrary();
            ArrayListDataSet children = new ArrayListDataSet();
            for (int t = 0; t < ads.Count; t++)
            {
                Dalvatec.ClipShow.MediaMetaData mmd = (Dalvatec.ClipShow.MediaMetaData)ads[t];

                string[] parts = key.Split(';');

                foreach (string s in parts)
                {
                    if (CheckForKeyword(mmd, s))
                    {
                        children.Add(mmd);
                        break;
                    }
                }
            }
            MediaLibraryItems.Options = children;
        }

        public string ParentTitle
        {
            get
            {
                return _parentTitle;
            }
        }

        public Choice ChosenMediaItems
        {
            get
            {
                return _myChosenContentItems;
            }
        }

        public bool ShowParentTitle
        {
            get
            {
                return !_showVideoSources;
            }
        }

        public bool ShowVideoSourcesMenu
        {
            get
            {
                return _showVideoSources;
            }
        }
        public bool VideosAdded
        {
            get
            {
                return !_firstItemIn;
            }
        }

        /// <summary>
        /// Needs at least one chosen item, since the first one supplies the topic thumbnail. The
        /// single "My Clips" topic has keyword ALL and holds every chosen item, and the
        /// ChannelTextBox gets both the new collection and the chosen-items choice itself.
        /// </summary>
        public ChannelTextBox ResultPageToSave
        {
            get
            {
                Dalvatec.ClipShow.ClipCollection newChannel = new Dalvatec.ClipShow.ClipCollection();
                // All (whole clips) is set here, but CurrentChannel's setter replaces it with the stored
                // default length.
                newChannel.ClipLength = Dalvatec.ClipShow.MediaClipLengths.All;
                newChannel.Name = "Clip Name";

                Dalvatec.ClipShow.ClipItem topic = new Dalvatec.ClipShow.ClipItem();

                topic.Keywords = "ALL";
                topic.Name = "My Clips";

                Dalvatec.ClipShow.MediaMetaData mmd = (Dalvatec.ClipShow.MediaMetaData)_myChosenContentItems.Options[0];
                topic.ThumbnailUrl = mmd.ThumbnailUrl;
                topic.Count = _myChosenContentItems.Options.Count;

                foreach(Dalvatec.ClipShow.MediaMetaData newItem in _myChosenContentItems.Options)
                {
                    topic.MediaItems.Add(newItem);
                }
                newChannel.Items.Add(topic);

                ChannelTextBox ctb = new ChannelTextBox();
                ctb.SourceChannel = newChannel;
                ctb.ChannelItems = _myChosenContentItems;

                return ctb;

            }

        }


        /// <summary>
        /// Built like ResultPageToSave, but the thumbnail comes from a randomly drawn item; Next
        /// excludes its upper bound, so with 4 items the index is 0 to 3. The new MainCodeBehind
        /// gets the channel as its only top-line option, makes it current and is told to play
        /// before it is returned.
        /// </summary>
        public MainCodeBehind ResultPageWithChannel
        {
            get
            {
                Dalvatec.ClipShow.ClipCollection newChannel = new Dalvatec.ClipShow.ClipCollection();
                newChannel.ClipLength = Dalvatec.ClipShow.MediaClipLengths.All;
                newChannel.Name = "Custom Channel";

                Dalvatec.ClipShow.ClipItem topic = new Dalvatec.ClipShow.ClipItem();

                topic.Keywords = "ALL";
                topic.Name = "My Channel";
                Random rand = new Random((int)DateTime.Now.Ticks);
                int index = rand.Next(0, _myChosenContentItems.Options.Count);
                Dalvatec.ClipShow.MediaMetaData mmd =(Dalvatec.ClipShow.MediaMetaData)_myChosenContentItems.Options[index];

                topic.ThumbnailUrl = mmd.ThumbnailUrl;
                topic.Count = _myChosenContentItems.Options.Count;

                foreach (Dalvatec.ClipShow.MediaMetaData newItem in _myChosenContentItems.Options)
                {
                    topic.MediaItems.Add(newItem);
                }
                newChannel.Items.Add(topic);

                MainCodeBehind mcb = new MainCodeBehind();
                mcb.CreateChannel(newChannel, _myChosenContentItems);
                ArrayListDataSet ads = new ArrayListDataSet();
                ads.Add(newChannel);
                mcb.ToplineChoices.Options = ads;
                mcb.CurrentChannel = newChannel;
                mcb.PlayMedia.Invoke(); 
                return mcb;
            }

        }

        /// <summary>
        /// Only seeds a list that does not exist yet, so a second call, or a call after the parent
        /// constructor has set the list, changes nothing.
        /// </summary>
        public void FillPlaceholder(Image placeHolder)
        {
            if(_myChosenContentItems.Options == null)
            {
                ArrayListDataSet options = new ArrayListDataSet();
                Dalvatec.ClipShow.MediaMetaData initialMmd = new Dalvatec.ClipShow.MediaMetaData();
                initialMmd.Thumbnail = placeHolder;
                options.Add(initialMmd);
                _myChosenContentItems.Options = options;
            }
        }

        /// <summary>
        /// The pick is appended before the placeholder is removed: [placeholder] becomes
        /// [placeholder, X] and then [X]. The chosen list must already exist.
        /// </summary>
        public void AddMediaItem(int mediaIndex)
        {
            Dalvatec.ClipShow.MediaMetaData newItem = (Dalvatec.ClipShow.MediaMetaData)MediaLibraryItems.Options[mediaIndex];

            _myChosenContentItems.Options.Add(newItem);
            if (_firstItemIn)
            {
                _firstItemIn = false;
                _myChosenContentItems.Options.RemoveAt(0);
            }
        }

        /// <summary>
        /// While only the placeholder is in the list, nothing is removed, so the placeholder itself
        /// can't be taken out this way.
        /// </summary>
        public void RemoveMediaItem(int mediaIndex)
        {
            if (!_firstItemIn)
            {
                _myChosenContentItems.Options.RemoveAt(mediaIndex);
            }
        }
    }
}
