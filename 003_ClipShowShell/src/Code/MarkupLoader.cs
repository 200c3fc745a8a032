/*
 * Navigates a Media Center page session to the BrowserShell markup and hands that page this object
 * under the key "Application", so the markup can reach the host and its Media Center environment.
 */
#region

using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;

#endregion

namespace ClipShowShell.Code
{
	public class MarkupLoader : ModelItem
	{
		public MarkupLoader() : this(null, null)
		{
		}

		public AddInHost MyHost { get { return host; } }

		public MarkupLoader(HistoryOrientedPageSession session, AddInHost host)
		{
			this.session = session;
			this.host = host;
		}

		public MediaCenterEnvironment MediaCenterEnvironment
		{
			// Null when built with the parameterless constructor, which passes a null host.
			get { return host == null ? null : host.MediaCenterEnvironment; }
		}

		private readonly AddInHost host;
		private readonly HistoryOrientedPageSession session;

		public void Start()
		{
			var d = new Dictionary<string, object>();
			d["Application"] = this;

			if (session != null)
			{
				session.GoToPage("resx://ClipShowShell/ClipShowShell.Resources/BrowserShell#BrowserShellMain", d);
			}
			else
			{
				Debug.WriteLine("Start");
			}
		}
	}
}
