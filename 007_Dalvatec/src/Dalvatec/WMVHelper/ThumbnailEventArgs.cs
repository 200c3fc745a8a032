/*
 * Carries one text message for a thumbnail event, set in the constructor and exposed read-only.
 */
using System;

namespace Dalvatec.WMVHelper
{
    public class ThumbnailEventArgs : EventArgs
    {
        string _eventText;

        public ThumbnailEventArgs(string eventText)
        {
            _eventText = eventText;
        }

        public string ThumbnailEventText
        {
            get { return _eventText; }
        }
    }
}
