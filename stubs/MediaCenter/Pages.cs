// Plain stand-in for the Media Center hosting API (Microsoft.MediaCenter.Hosting), continued: the
// single instance flag and opening a page with the properties its markup reads.
using System.Collections.Generic;

namespace Microsoft.MediaCenter.Hosting
{
    public partial class ApplicationContext
    {
        /// <summary>Whether only one copy of the add-in runs at a time.</summary>
        public bool SingleInstance { get; set; }
    }

    public partial class PageSession
    {
        /// <summary>The properties handed to the page last opened with them (its markup reads them, e.g. "Application").</summary>
        public IDictionary<string, object> CurrentPageProperties { get; private set; }

        public void GoToPage(string source, IDictionary<string, object> uiProperties)
        {
            CurrentPageProperties = uiProperties;
            GoToPage(source);
        }
    }
}
