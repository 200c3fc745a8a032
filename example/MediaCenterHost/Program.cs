// Plays Media Center's part for the add-ins, and no more: it sets AddInHost.Current, creates the
// entry class an add-in registers, calls Initialize and Launch, and then does what the page that
// opens would do through its markup (which is not rebuilt here).
//
//   MediaCenterHost clipshow            the ClipShow add-in: startup indexing, then the browse page
using System;
using System.Collections.Generic;
using System.Threading;
using ClipShow;
using Dalvatec.ClipShow;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;

namespace MediaCenterHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            AddInHost.Current = new AddInHost();
            string part = args.Length > 0 ? args[0] : "";
            if (part == "clipshow")
            {
                RunClipShow();
                return 0;
            }
            Console.Error.WriteLine("usage: MediaCenterHost clipshow");
            return 2;
        }

        private static void Start(IAddInModule module)
        {
            module.Initialize(new Dictionary<string, object>(), new Dictionary<string, object>());
            ((IAddInEntryPoint)module).Launch(AddInHost.Current);
        }

        /// <summary>Waits until the application thread has run every call handed to it so far.</summary>
        private static void DrainApplicationThread()
        {
            ManualResetEvent drained = new ManualResetEvent(false);
            Application.DeferredInvoke(delegate { drained.Set(); }, null);
            drained.WaitOne();
        }

        private static void RunClipShow()
        {
            Start(new ClipShow.Gateway());
            Start(new ExeClass());

            // The StartUp page: start the crawl, show its status until GoDefault.
            StartupCodeBehind startup = new StartupCodeBehind();
            ManualResetEvent goDefault = new ManualResetEvent(false);
            startup.PropertyChanged += delegate (object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "ReaderStatusText")
                {
                    Console.WriteLine("status: " + startup.ReaderStatusText);
                }
            };
            startup.GoDefault.Invoked += delegate { goDefault.Set(); };
            startup.KickoffCrawl();
            goDefault.WaitOne();
            DrainApplicationThread();

            // GoDefault opens the browse page.
            MediaBrowseCodeBehind browse = CoreUICodeBehind.ReturnNewBrowserPage;
            Console.WriteLine("libraries:");
            foreach (ClipShowContent library in browse.MediaLibraries.Options)
            {
                Console.WriteLine("  {0} ({1} items, {2} topics)", library.ContentSourceName, library.MediaItems.Count, library.KeywordItems.Count);
            }
            Console.WriteLine("filters:");
            for (int i = 0; i < browse.MediaFilters.Options.Count; i++)
            {
                browse.InToplineArea(i, browse.MediaFilters);
                FilterBarItem filter = (FilterBarItem)browse.MediaFilters.Options[i];
                Console.WriteLine("  {0}: {1}", filter.FilterName, browse.CurrentBrowseStatus);
            }
        }
    }
}
