// Plain stand-in for the Media Center hosting API (Microsoft.MediaCenter.Hosting). The host
// program sets AddInHost.Current; what the add-in asks of Media Center (pages, dialogs, playback)
// is printed and kept in AddInHost.Record.
using System;
using System.Collections.Generic;

namespace Microsoft.MediaCenter.Hosting
{
    public interface IAddInModule
    {
        void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo);

        void Uninitialize();
    }

    public interface IAddInEntryPoint
    {
        void Launch(AddInHost host);
    }

    public class AddInHost
    {
        private readonly List<string> _record = new List<string>();
        private readonly MediaCenterEnvironment _environment;
        private readonly ApplicationContext _context;

        public AddInHost()
        {
            _environment = new MediaCenterEnvironment(this);
            _context = new ApplicationContext(this);
        }

        /// <summary>The host of the running add-in; set by the host program.</summary>
        public static AddInHost Current { get; set; }

        public MediaCenterEnvironment MediaCenterEnvironment
        {
            get { return _environment; }
        }

        public ApplicationContext ApplicationContext
        {
            get { return _context; }
        }

        /// <summary>What the add-in asked Media Center to do, in order.</summary>
        public List<string> Record
        {
            get { lock (_record) { return new List<string>(_record); } }
        }

        internal void Note(string format, params object[] args)
        {
            string line = string.Format(format, args);
            lock (_record)
            {
                _record.Add(line);
            }
            Console.WriteLine("[Media Center] " + line);
        }

        internal static void NoteCurrent(string format, params object[] args)
        {
            if (Current != null)
            {
                Current.Note(format, args);
            }
        }
    }

    public partial class ApplicationContext
    {
        private readonly AddInHost _host;

        internal ApplicationContext(AddInHost host)
        {
            _host = host;
        }

        public void CloseApplication()
        {
            _host.Note("CloseApplication");
        }
    }

    public partial class PageSession
    {
        public PageSession()
        {
            Current = this;
        }

        public static PageSession Current { get; private set; }

        public void GoToPage(string source)
        {
            AddInHost.NoteCurrent("GoToPage {0}", source);
        }
    }

    public class HistoryOrientedPageSession : PageSession
    {
    }
}
