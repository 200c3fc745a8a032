using System.Collections.Generic;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter;
using ClipShow2.MediaTypes;

namespace ClipShowShell.Code
{
    public class MarkupLoader : ModelItem
    {

        AddInHost host;
        HistoryOrientedPageSession session;





        /// <summary>
        /// With no session, Start only writes a debug line and opens no page.
        /// </summary>
        public MarkupLoader()
            : this(null, null)
        {
        }


        public AddInHost MyHost
        {
            get
            {
                return host;
            }
        }

        public MarkupLoader(HistoryOrientedPageSession session, AddInHost host)
        {
            this.session = session;
            this.host = host;


        }

        public MediaCenterEnvironment MediaCenterEnvironment
        {
            get
            {
                // Returns null rather than throwing when created with no host.
                return host == null ? null : host.MediaCenterEnvironment;
            }
        }


        public void Start()
        {



            System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object>();


            // The page reads this loader through the "Application" key.
            data["Application"] = this;

            if (session != null)
            {
                // Start page markup embedded in the ClipShowShell assembly resources.
                string log = "resx://ClipShowShell/ClipShowShell.Resources/BrowserShell#Start";

                session.GoToPage(log, data);

            }
            else
                System.Diagnostics.Debug.WriteLine("Start");
        }


    }




}
