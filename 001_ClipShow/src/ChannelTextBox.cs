namespace ClipShow
{
    using Dalvatec;
    using Microsoft.MediaCenter.UI;

    /// <summary>
    /// Builds the play page for a channel and saves the channel.
    /// </summary>
    public class ChannelTextBox : CoreUICodeBehind
    {
        private Dalvatec.ClipShow.ClipCollection _mediaChannel;
        private Microsoft.MediaCenter.UI.Choice _myChosenContentItems;

        /// <summary>
        /// ChannelTextBox constructor.
        /// </summary>
        public ChannelTextBox()
        {
            // The name typed into the page's text box names the channel.
            TextBoxCompleted.Invoked += delegate { _mediaChannel.Name = TextBoxValue; };
        }

        /// <summary>
        /// Clip collection from a media library or a playlist.
        /// </summary>
        public Dalvatec.ClipShow.ClipCollection SourceChannel
        {
            get { return _mediaChannel; }
            set { _mediaChannel = value; }
        }

        /// <summary>
        /// Collection of choice nodes to be played in the results page.
        /// </summary>
        public Microsoft.MediaCenter.UI.Choice ChannelItems
        {
            get { return _myChosenContentItems; }
            set { _myChosenContentItems = value; }
        }

        /// <summary>
        /// Returns a MediaPlay page with the channel information to be played. FIRST PAGE TO VIEW CHANNEL OUTCOMES.
        /// </summary>
        public MediaPlayCodeBehind ResultPageWithChannel
        {
            get
            {
                MediaPlayCodeBehind oRC = new MediaPlayCodeBehind();

                // The channel must be set before PlayClip, which plays from it; an unset
                // SourceChannel is passed on as null.
                oRC.CreateChannel(_mediaChannel, _myChosenContentItems);

                ArrayListDataSet TopLineSearchHeaders = new ArrayListDataSet();
                TopLineSearchHeaders.Add(_mediaChannel);

                // The topline holds a single option: the current channel.
                oRC.ToplineChoices.Options = TopLineSearchHeaders;

                oRC.CurrentChannel = _mediaChannel;
                oRC.PlayClip();
                return oRC;
            }
        }


        /// <summary>
        /// Persists the current channel.
        /// </summary>
        public void SaveChannel()
        {
            Dalvatec.ClipShow.Storage oStorage = new Dalvatec.ClipShow.Storage();
            // AppSettings.CreateAsx decides the save format, passed to PersistChannel.
            oStorage.PersistChannel(_mediaChannel, AppSettings.CreateAsx);
        }
    }
}
