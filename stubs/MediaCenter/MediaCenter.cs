// Plain stand-in for the Media Center environment (Microsoft.MediaCenter): dialogs, playback and
// the transport. Nothing is shown or played; each request is printed and kept in
// AddInHost.Record, and the transport keeps the state that playback would give it.
using System;
using Microsoft.MediaCenter.Hosting;

namespace Microsoft.MediaCenter
{
    [Flags]
    public enum DialogButtons
    {
        Ok = 1,
        Cancel = 2,
        Yes = 4,
        No = 8
    }

    public enum DialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Yes = 4,
        No = 8
    }

    public enum MediaType
    {
        Video
    }

    public enum PlayState
    {
        Undefined,
        Stopped,
        Paused,
        Playing,
        Finished
    }

    public partial class MediaCenterEnvironment
    {
        private readonly AddInHost _host;
        private readonly MediaExperience _experience;

        internal MediaCenterEnvironment(AddInHost host)
        {
            _host = host;
            _experience = new MediaExperience(host);
        }

        public MediaExperience MediaExperience
        {
            get { return _experience; }
        }

        /// <summary>The viewer answers with NextDialogResult when it is set, else with the first button offered (OK, else Yes).</summary>
        public DialogResult Dialog(string text, string caption, DialogButtons buttons, int timeout, bool isModal)
        {
            _host.Note("Dialog '{0}': {1}", caption, text);
            DialogResult? answer = NextDialogResult;
            NextDialogResult = null;
            if (answer.HasValue)
            {
                return answer.Value;
            }
            if ((buttons & DialogButtons.Ok) != 0)
            {
                return DialogResult.Ok;
            }
            return (buttons & DialogButtons.Yes) != 0 ? DialogResult.Yes : DialogResult.Cancel;
        }

        /// <summary>
        /// In this stub addToQueue is ignored: a MediaCollection always replaces the queue now
        /// playing and playback restarts at zero, whereas Media Center adds to the current queue
        /// when addToQueue is true.
        /// </summary>
        public bool PlayMedia(MediaType mediaType, object media, bool addToQueue)
        {
            _host.Note("PlayMedia {0} {1}", mediaType, media);
            _experience.Transport.Start();
            _experience.Play(media as MediaCollection);
            return true;
        }

        public bool LaunchEntryPoint(Guid addInId, Guid entryPointId, object[] args)
        {
            _host.Note("LaunchEntryPoint {0} {1}", addInId, entryPointId);
            return true;
        }
    }

    public partial class MediaExperience
    {
        private readonly AddInHost _host;
        private readonly MediaTransport _transport;

        internal MediaExperience(AddInHost host)
        {
            _host = host;
            _transport = new MediaTransport(host);
        }

        public MediaTransport Transport
        {
            get { return _transport; }
        }

        public void GoToFullScreen()
        {
            _host.Note("GoToFullScreen");
        }
    }

    public class MediaTransport
    {
        private readonly AddInHost _host;
        private TimeSpan _position;

        internal MediaTransport(AddInHost host)
        {
            _host = host;
        }

        public float PlayRate { get; set; }

        public PlayState PlayState { get; set; }

        public TimeSpan Position
        {
            get { return _position; }
            // In this stub, setting Position only stores and records the value, whereas Media
            // Center seeks the playing media.
            set
            {
                _position = value;
                _host.Note("Position {0}", value);
            }
        }

        internal void Start()
        {
            _position = TimeSpan.Zero;
            PlayRate = 1;
            PlayState = PlayState.Playing;
        }
    }
}
