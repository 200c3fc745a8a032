/*
 * Media Center add-in entry point: on launch it marks the application single-instance, creates a
 * page session kept in a static field, and starts MarkupLoader to open the BrowserShell page.
 */
#region

using System.Collections.Generic;
using Microsoft.MediaCenter.Hosting;
using ClipShowShell.Code;

#endregion

namespace ClipShowShell
{
	public class Gateway : IAddInModule, IAddInEntryPoint
	{
		private static Microsoft.MediaCenter.Hosting.HistoryOrientedPageSession s_session;

		#region IAddInModule Members

		/// <summary>
		/// No setup is needed here, because all the work happens in Launch.
		/// </summary>
		public void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo)
		{
		}

		public void Uninitialize()
		{
		}

		public void Launch(AddInHost host)
		{
			if (host != null && host.ApplicationContext != null)
			{
				host.ApplicationContext.SingleInstance = true;
			}

			s_session = new HistoryOrientedPageSession();

			// Create the markup Loader
			var markupLoader = new MarkupLoader(s_session, host);
			markupLoader.Start();
		}

		#endregion
	}
}
