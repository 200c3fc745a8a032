using System.Collections.Generic;
using Microsoft.MediaCenter.Hosting;
using ClipShowShell.Code;

namespace ClipShowShell
{
    public class Gateway : IAddInModule, IAddInEntryPoint
    {

        static HistoryOrientedPageSession s_session;


        #region IAddInModule Members

        public void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo)
        {
        
            return;
        }

        #region IAddInModule Members


        public void Uninitialize()
        {
            return;
        }

        #endregion

        #endregion

        #region IAddInEntryPoint Members

        public void Launch(AddInHost host)
        {
            if (host != null && host.ApplicationContext != null)
            {
                // SingleInstance is set only when the host and its context exist; a null host
                // still reaches the loader.
                host.ApplicationContext.SingleInstance = true;
            }

            // The session is kept in a static field for the life of the add-in.
            s_session = new HistoryOrientedPageSession();

            MarkupLoader loader = new MarkupLoader(s_session, host);


            // Navigates to the Start page, passing the loader as its "Application" data.
            loader.Start();



        }

        #endregion
    }
}
