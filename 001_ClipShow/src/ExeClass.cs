/*
 * Acts as the entry point that opens the UI: Launch creates a history-oriented page session, keeps
 * it in a static field, and navigates it to the StartUp page in the add-in's resources.
 */
using System.Collections.Generic;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;

namespace ClipShow
{
	public class ExeClass : IAddInModule, IAddInEntryPoint
	{
		static private HistoryOrientedPageSession s_session;

		#region IAddInModule Members
		public void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo)
		{

		}

		public void Uninitialize()
		{

		}
		#endregion


		#region IAddInEntryPoint Members
		public void Launch(AddInHost host)
		{
			s_session = new HistoryOrientedPageSession();
			s_session.GoToPage("resx://ClipShow/ClipShow.Resources/StartUp");
		}
		#endregion
	}
}
