/*
 * Acts as the startup model. The constructor creates the launch command and starts a Notifier
 * whose events drive the rest. An alert is handed to the UI thread, where InitializeLists stores
 * the delivered library, starts a background thread that writes missing thumbnails and invokes
 * LaunchBrowserShell. A notifier exception instead shows a dialog and closes the application, and
 * BrowseCodeBehind passes the stored library to a new BrowserShell.
 */
using System;
using System.Collections.Generic;
using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using System.Diagnostics;
using ClipShow2.MediaTypes;
using ClipShow2.LibraryManager;

namespace ClipShowShell.Code
{
    public class Start : ModelItem
    {
        //declaration variables

        private Notifier _mediaAvailable;
        private Command _launchBrowserShell;

        string _moreVideoContextUrl = "";
        ClipShowContent _mediaLibrary;


        MarkupLoader _addInHostApplication;


        //constructor
        public Start()
        {


            // Created before FindMedia so the command exists by the time an alert invokes it.
            _launchBrowserShell = new Command();

            //Initialize the library of media files
            FindMedia();

        }


        #region Class Methods

        public void FindMedia()
        {

            _mediaAvailable = new Notifier();
            // Handlers are attached before Start so they receive events raised once the notifier
            // runs.
            _mediaAvailable.NotifierAlert += new NotifierEventHandler(MediaAvailable_NotifierAlert);
            _mediaAvailable.NotifierException += new NotifierExceptionHandler(MediaAvailable_NotifierException);
            _mediaAvailable.Start();
        }

        void MediaAvailable_NotifierException(object sender, NotifierExceptionArgs e)
        {

            // Shows the notifier's error text in a modal OK dialog with a timeout argument of
            // 30000, then closes the add-in.
            AddInHost.Current.MediaCenterEnvironment.Dialog(e.NotifierExceptionText, "Media Search", DialogButtons.Ok, 30000, true);

            AddInHost.Current.ApplicationContext.CloseApplication();
        }

        void MediaAvailable_NotifierAlert(object sender, NotifierEventArgs e)
        {
            // DeferredInvoke runs InitializeLists later on the UI thread with the event args as
            // its argument, which is why InitializeLists takes an object and casts it.
            Application.DeferredInvoke(InitializeLists, e);
            
        }






        #endregion

        #region Intialize Virtual List s
        /// <summary>
        /// supports both browseshell child windows
        /// </summary>
        internal void InitializeLists(object Val)
        {

            NotifierEventArgs notifierArgs = (NotifierEventArgs)Val;

            _mediaLibrary = notifierArgs.NotifierLibrary;

            // Thumbnails are extracted on a separate thread so that the UI thread can go on to
            // invoke the launch command; IsBackground keeps the thread from holding the process
            // open at exit.
            System.Threading.Thread ExtractThumb = new System.Threading.Thread(new System.Threading.ThreadStart(ExtractThumbs));

            ExtractThumb.Name = "mc_ClipShow_ExtractThumbs";
            ExtractThumb.IsBackground = true;
            ExtractThumb.Priority = System.Threading.ThreadPriority.Normal;

            ExtractThumb.Start();

            //trigger to start browserShell
            _launchBrowserShell.Invoke();


        }


        private void ExtractThumbs()
        {
            foreach (ClipShowMetadata mItem in _mediaLibrary.MediaItems)
            {

                
                // Only items with no thumbnail file are processed, so existing thumbnails are not
                // rebuilt.
                if (!System.IO.File.Exists(mItem.ThumbnailUrl))
                {
                    try
                    {

                        using (Microsoft.WindowsAPICodePack.Shell.ShellFile tempShellFile = Microsoft.WindowsAPICodePack.Shell.ShellFile.FromFilePath(mItem.Url))
                        using (System.Drawing.Bitmap img = tempShellFile.Thumbnail.Bitmap)
                        {
                            // Backslashes in ThumbnailUrl become the platform directory separator
                            // before the bitmap is saved.
                            img.Save(mItem.ThumbnailUrl.Replace('\\', System.IO.Path.DirectorySeparatorChar));
                        }

                    }
                    catch (System.SystemException seEx)
                    {
                        // A failure is logged under the clipShow2.ExtractThumbs source, and the
                        // loop moves on to the next item.
                        System.Diagnostics.EventLog.WriteEntry("clipShow2.ExtractThumbs", seEx.Message);
                    }

                }
            }
        }



        #endregion


        #region Browser_Shell Classes

        /// <summary>
        /// code behind for BrowseShell.xml file
        /// </summary>
        public BrowserShell BrowseCodeBehind
        {
            get
            {

                // Each read builds and initializes a fresh BrowserShell with whatever library is
                // stored at that moment, which is null until an alert has been handled.
                BrowserShell brwShell = new BrowserShell();

                brwShell.InitializeLists(_mediaLibrary, _moreVideoContextUrl);

                return brwShell;

            }
        }



        #endregion //Browser_Shell Classes

        #region Class Properties

        public Command LaunchBrowserShell
        {
            get
            {
                return _launchBrowserShell;
            }

        }


        public ClipShowContent MediaLibrary
        {
            get
            {
                return _mediaLibrary;
            }
        }

        public MarkupLoader MyAddInHost
        {
            set
            {
                _addInHostApplication = value;
            }
        }





        #endregion
    }
}
