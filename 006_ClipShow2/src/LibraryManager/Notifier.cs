using ClipShow2.MediaTypes;
using ClipShow2.Storage;
using ClipShow2.MediaFinder;
using System;
using System.Threading;

namespace ClipShow2.LibraryManager
{
    //in-process async invoke mechanism for UI instance, UI may BeginInvoke or Invoke
    public delegate void NotifierExceptionHandler(object sender, NotifierExceptionArgs e);


    /// <summary>
    /// UI duck type instance, only 1 instance that receives UI events
    /// </summary>
    public delegate void NotifierEventHandler(object sender, NotifierEventArgs e);
    public class NotifierEventArgs : EventArgs
    {
        ClipShowContent _eventLibrary;
        public NotifierEventArgs(ClipShowContent eventLibrary)
        {
            _eventLibrary = eventLibrary;
        }

        public ClipShowContent NotifierLibrary
        {
            get
            {
                return _eventLibrary;
            }
        }

    }

    public class NotifierExceptionArgs : EventArgs
    {
        string _errText;
        public NotifierExceptionArgs(string errText)
        {
            _errText = errText;
        }

        public string NotifierExceptionText
        {
            get
            {
                return _errText;
            }
        }

    }


    /// <summary>
    /// Class for UI and LibraryManager instances that wish to interact with Duck Type UI instance
    /// </summary>
    public class Notifier
    {
        const string LIB_FILE = "Local";

        public event NotifierEventHandler NotifierAlert;
        public event NotifierExceptionHandler NotifierException;

        protected virtual void OnNotifierAlert(NotifierEventArgs e)
        {
            if (NotifierAlert != null)
            {
                NotifierAlert(this, e);
            }

        }

        protected virtual void OnNotifierExceptionAlert(NotifierExceptionArgs e)
        {
            if (NotifierException != null)
            {
                NotifierException(this, e);
            }
        }


        public void SoftStart()
        {
            try
            {
                ClipShowContent contentLibrary = StorageEngine.GetMediaLibrary(LIB_FILE);
                NotifierEventArgs eventArgs = new NotifierEventArgs(contentLibrary);

                OnNotifierAlert(eventArgs);
            }
            catch(SystemException sysErr)
            {

                    NotifierExceptionArgs eventArgs = new NotifierExceptionArgs(sysErr.Message);
                    OnNotifierExceptionAlert(eventArgs);
                
            }
        }

        public void Start()
        {
            Thread bgThread = new Thread(CollectMedia);
            bgThread.Name = "mce_ClipShow_LocalMediaCollection";
#if DEBUG
            bgThread.IsBackground = false;
#else
            bgThread.IsBackground = true;
#endif
            bgThread.Priority = ThreadPriority.Normal;
            bgThread.Start();
        }

        private void CollectMedia()
        {

            try
            {
                StorageEngine.Initialize();

                ClipShowContent contentLibrary = SearchEngine.QueryWindowsSearchAll(LIB_FILE);

                StorageEngine.PersistMediaLibrary(contentLibrary);

                NotifierEventArgs eventArgs = new NotifierEventArgs(contentLibrary);

                OnNotifierAlert(eventArgs);
            }
            catch (SystemException sysErr)
            {
                NotifierExceptionArgs eventArgs = new NotifierExceptionArgs(sysErr.Message);
                OnNotifierExceptionAlert(eventArgs);
            }

        }

    }
}
