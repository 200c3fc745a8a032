/*
 * Acts as an entry point that hands off at once: Launch asks the host's Media Center environment
 * to start the entry point named by the two fixed GUIDs, passing an empty argument array, while
 * Initialize and Uninitialize do nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.ListMaker;

namespace ClipShow
{
	public class Gateway : IAddInModule, IAddInEntryPoint
	{
		static Guid s_addinId = new Guid("00f25451-8157-4480-8c2d-68bf7cbfcbe8");
		static Guid s_applicationId = new Guid("8a0946f8-d239-4feb-b48b-1b5759483a99");

		#region IAddInModule Members

		public void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo)
		{
		}

		public void Uninitialize()
		{
		}

		#endregion // IAddInModule Members

		#region IAddInEntryPoint Members

		public void Launch(AddInHost host)
		{
			host.MediaCenterEnvironment.LaunchEntryPoint(s_addinId, s_applicationId, new object[] { });
			
		}

		#endregion // IAddInEntryPoint Members
	}
}
