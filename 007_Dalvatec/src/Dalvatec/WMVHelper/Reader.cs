using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using Dalvatec.ClipShow;
using Meldedex.MediaCenter.Dvrms.Metadata;
using IWshRuntimeLibrary;
using WMFMetadataReader;
using System.Windows;
using System.Windows.Media;

namespace Dalvatec.WMVHelper
{
    public class ReaderEventArgs : EventArgs
    {
        string _eventText;

        public ReaderEventArgs(string eventText)
        {
            _eventText = eventText;
        }

        public string ReaderEventText
        {
            get { return _eventText; }
        }
    }


    public class Reader
    {
        private ReaderEventHandler ReaderEvent;
        private ThumbnailWork _thumbNailWork = new ThumbnailWork();
        // The folders whose crawl is under way, so a shortcut back to one of them is not followed.
        private ArrayList _crawling = new ArrayList();

        public Reader()
        {
            Storage localStorage = new Storage();
            _thumbNailWork = localStorage.GetThumbnailWork();
        }

        public event ReaderEventHandler ReaderAlert 
        {
            add { ReaderEvent += value; }
            remove { ReaderEvent -= value; }
        }
        
        protected virtual void OnReaderAlert(ReaderEventArgs e)
        {
            if(ReaderEvent != null)
            {
                ReaderEvent(this, e);
            }
        }
        #region Public

        public void AddThumbNailJob(string mediaSource, SnagItem siSource)
        {
            ThumbnailPayloadItem localPL = new ThumbnailPayloadItem();

            localPL.StartFrame = (int)TimeSpan.Parse(siSource.ItemTimeSpan).TotalSeconds;
            localPL.SourceMediaFilePath = mediaSource;
            localPL.ThumbnailTargetFilePath = siSource.ThumbnailUrl;
            localPL.Title = siSource.SnagName;
            _thumbNailWork.ThumbNailPayload.Add(localPL);
        }

        public void AddThumbNailJob(string mediaSource, string mediaThumbnailTarget, string mediaTitle)
        {
            ThumbnailPayloadItem localPL = new ThumbnailPayloadItem();

            // A start frame of 0 takes the thumbnail from the very start of the clip.
            localPL.StartFrame = 0;
            localPL.SourceMediaFilePath = mediaSource;
            localPL.Title = mediaTitle;
            localPL.ThumbnailTargetFilePath = mediaThumbnailTarget;
            _thumbNailWork.ThumbNailPayload.Add(localPL);
        }

        public void PersistThumbnailWork()
        {
            try
            {
                Storage localStorage = new Storage();
                localStorage.PersistThumbnailWork(_thumbNailWork);
            }
            catch(System.SystemException localException)
            {
                throw localException;
            }

        }

        public void BuildThumbnails(bool extractThumbnails = true)
        {
            // With an empty queue nothing happens: no count event is raised and the stored work is
            // left alone.
            if(_thumbNailWork.ThumbNailPayload.Count > 0)
            {
                try
                {
                    Storage localStorage = new Storage();
                    // Listeners receive "THUMB_COUNT:n" before any per-item thumbnail events, so
                    // they can size progress displays from it.
                    ReaderEventArgs reA = new ReaderEventArgs(string.Format("THUMB_COUNT:{0}", _thumbNailWork.ThumbNailPayload.Count));
                    //First event will be the count of items to be thumbnailed.
                    OnReaderAlert(reA);
                    System.Windows.Media.MediaPlayer player = new System.Windows.Media.MediaPlayer();
                    Thumbnail autoThumb = new Thumbnail(_thumbNailWork.ThumbNailPayload, player);
                    autoThumb.ThumbnailAlert += new ThumbnailEventHandler(ThumbnailAlert);
                    // A false result means every job was done, so the persisted work object is
                    // removed rather than left to be replayed.
                    bool limitReached = autoThumb.BuildThumbnails(extractThumbnails);
                    if (limitReached == false)
                    {
                        //No jobs were done - so remove work object
                        localStorage.RemoveThumbnailWork();
                    }

                }
                catch
                {
                    //Ignore
                }
            }

        }

        /// <summary>
        /// Passes thumbnail event text through unchanged, so Reader subscribers see the same
        /// strings as Thumbnail raises.
        /// </summary>
        public void ThumbnailAlert(object sender, ThumbnailEventArgs e)
        {
            ReaderEventArgs reA = new ReaderEventArgs(e.ThumbnailEventText);
            //Raise out to test bed.
            OnReaderAlert(reA);
        }

        public MediaMetaData ReadMetaData(string filePath)
        {
            return GetInfo(filePath);
        }

        //Returns the directory path pointed to by a shortcut url
        public string GetShortCut(string linkUrl)
        {
            try
            {
                WshShell myShell = new WshShellClass();
                IWshShortcut myShortcut = (IWshShortcut)myShell.CreateShortcut(linkUrl);
                return myShortcut.TargetPath;
            }
            catch(System.SystemException localException)
            {
                throw localException;
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when directoryPath does not exist or is already being
        /// crawled. Recursive calls pass that null to AddRange, which throws for a missing subfolder
        /// or shortcut target; for a shortcut the throw is caught and the shortcut skipped.
        /// </summary>
        public ArrayList CrawlDirectory(string channelName, string directoryPath, bool recursiveCrawl)
        {
            Storage localStore = new Storage();
            string[] mediaTypes = localStore.GetSettings().AllMediaTypes;
            string crawlKey = Directory.Exists(directoryPath) ? Path.GetFullPath(directoryPath) : "";
                        
            if (Directory.Exists(directoryPath) && !_crawling.Contains(crawlKey))
            {
                _crawling.Add(crawlKey);
                ArrayList arrayOfMetaData = new ArrayList();
                if (recursiveCrawl)
                {
                    // Subfolders are crawled before this folder's own files, so their items come
                    // first in the result.
                    foreach (string subDirectory in System.IO.Directory.GetDirectories(directoryPath))
                    {
                        //bubble crawl events
                        ReaderEventArgs reA = new ReaderEventArgs(string.Format("Crawling {0}",subDirectory));
                        OnReaderAlert(reA);
                        //crawl the subdirectory
                        arrayOfMetaData.AddRange(CrawlDirectory(channelName, subDirectory, true));
                    }
                }
                // Each media type pattern triggers its own GetFiles pass. A file that matches two
                // patterns is indexed twice.
                foreach (string type in mediaTypes)
                {
                    foreach (string file in System.IO.Directory.GetFiles(directoryPath, type))
                    {
                        // The comparison is exact and case-sensitive, so only the literal pattern
                        // "*.lnk" takes the shortcut branch.
                        if (type.Equals("*.lnk"))
                        {
                            //Need to crawl the directory pointed to by the link instead of the lnk shortcut.
                            try
                            {

                                WshShell myShell = new WshShellClass();
                                IWshShortcut myShortcut = (IWshShortcut)myShell.CreateShortcut(file);
                                // A shortcut target is always crawled recursively, whatever
                                // recursiveCrawl says. A shortcut back to a folder being crawled
                                // gives null and is skipped.
                                arrayOfMetaData.AddRange(CrawlDirectory(channelName, myShortcut.TargetPath, true));
                            }
                            catch
                            {
                                //Failure to resolve the shortcut - bad reference, zero length, something bad like that.
                                //Continue processing w/o error.
                            }
                        }
                        else
                        {
                            try
                            {
                                // A file whose metadata read fails is logged and skipped, so one
                                // bad file does not stop the crawl.
                                arrayOfMetaData.Add(GetInfo(file));
                            }
                            catch(System.SystemException localException)
                            {
                                System.Diagnostics.EventLog.WriteEntry("clipShow",localException.Message);

                                ReaderEventArgs reA = new ReaderEventArgs(string.Format("Exception logged while indexing '{0}'", file));
                                OnReaderAlert(reA);
                            }
                        }
                    }

                }

                _crawling.Remove(crawlKey);
                return arrayOfMetaData;

            }
            else
                return null;
        }

        /// <summary>
        /// Reads metadata by extension and, as a side effect, queues a thumbnail job when the
        /// target jpg is missing. A later PersistThumbnailWork or BuildThumbnails picks the job up.
        /// </summary>
        public MediaMetaData GetInfo(string sourceFilePath)
        {
            MetaDataReader wmVar = new MetaDataReader();
            MediaMetaData myItem = new MediaMetaData();
            Storage localStorage = new Storage();

            // The extension is compared in lower case, so ".WMV" or ".DVR-MS" are read too.
            if (sourceFilePath.ToLower().EndsWith(".dvr-ms") || sourceFilePath.ToLower().EndsWith(".wtv"))
            {
                // ... and to manipulate individual attributes:
                AsfMetadataEditor myEditor = new AsfMetadataEditor(sourceFilePath, /*readOnly*/true);
                IDictionary Attributes = myEditor.GetAttributes(/*useExtended*/true);

                    // enumerate the attributes:
                    MetadataItem Title = (MetadataItem)Attributes["Title"];
                    MetadataItem Description = (MetadataItem)Attributes["WM/SubTitleDescription"];
                    //Nullable - add code to throw error if these blow up.
                    try
                    {
                        MetadataItem mt = (MetadataItem)Attributes["WM/OriginalReleaseTime"];
                        if (mt == null)
                        {
                            myItem.CreationDateTime = File.GetCreationTime(sourceFilePath);
                        }
                        else
                        {
                            // An unparsable date string throws into the catch below, which falls
                            // back to the file creation time.
                            myItem.CreationDateTime = Convert.ToDateTime((string)mt.Value);

                            //Patch for invalid creation dates
                            if (myItem.CreationDateTime.Year < 1900)
                            {
                                myItem.CreationDateTime = File.GetCreationTime(sourceFilePath);
                            }
                        }
                    }
                    catch
                    {
                        myItem.CreationDateTime = File.GetCreationTime(sourceFilePath);
                    }
                    try
                    {
                        MetadataItem mt = (MetadataItem)Attributes["WM/MediaCredits"];
                        if (mt == null)
                        {
                            myItem.Author = "";
                        }
                        else
                        {
                            myItem.Author = (String)mt.Value;
                        }
                    }
                    catch
                    {
                        myItem.Author = "";
                    }

                    //A recording without a title or description takes its file name and no text.
                    myItem.Title = Title == null ? Path.GetFileNameWithoutExtension(sourceFilePath) : (string)Title.Value;
                    myItem.Description = Description == null ? "" : (string)Description.Value;
                    myItem.Url = sourceFilePath;

                    try
                    {
                        /* Duration is returned to us by the ClipShowWMFSDK. But it is returned in
                         * in a raw datatype called uint64. The Media Centre SDK doesn't have this
                         * general type in it's DataType enumeration - so we get the attribute as a 
                         * raw byte array - and then use the BitConverter to convert the 8 bytes to 
                         * their decimal equivalent. Klugey - but it works.
                         */
                        Byte[] durationByteArray = wmVar.GetFieldByteArrayByName(
                            sourceFilePath, "Duration");

                        //Note the decimal in int conversion. This takes the portion returned by the dvr-ms sdk
                        //and builds a decimal value of the correct size to add or subtract. Using a 
                        //regular cast from Decimal to Int will truncate the value - bad. Use of the 
                        //Convert helper method rounds the tail end of the decimal for us.

                        Decimal duration = Convert.ToDecimal(BitConverter.ToUInt64(durationByteArray, 0));
                        // Duration is a QWORD in 100 ns units. Dividing by 10000 gives
                        // milliseconds, e.g. 600,000,000 becomes 60000 ms for a one-minute clip.
                        // Convert.ToInt32 rounds, and overflows past about 24.8 days.
                        myItem.Duration = Convert.ToInt32(duration / new decimal(10000));

                    }
                    catch
                    {
                        // A duration of -1 marks it as unknown. Every failed read and every
                        // unsupported type uses this value.
                        myItem.Duration = -1;
                    }

            }
            else if(sourceFilePath.ToLower().EndsWith(".wmv"))
            {
                myItem.Url = sourceFilePath;
                // ErrorCheck turns the reader's "ERROR:" strings into empty text, so a failed
                // field reads as blank instead of an error message.
                myItem.Title = ErrorCheck(
                        wmVar.GetFieldByName(sourceFilePath,"Title")
                        );
                // An empty title falls back to the file name, so Topics always has some title text
                // to split.
                if (myItem.Title.Length.Equals(0))
                {
                    myItem.Title = Path.GetFileNameWithoutExtension(sourceFilePath);
                }
                myItem.Author = ErrorCheck(
                        (wmVar.GetFieldByName(sourceFilePath, "Author"))
                        );
                myItem.Description = ErrorCheck(
                        (wmVar.GetFieldByName(sourceFilePath, "Description"))
                        );
                myItem.CreationDateTime = File.GetCreationTime(sourceFilePath);
                try
                {
                    Byte[] durationByteArray = wmVar.GetFieldByteArrayByName(
                            sourceFilePath, "Duration");

                    Decimal duration = Convert.ToDecimal(BitConverter.ToUInt64(durationByteArray, 0));
                    myItem.Duration = Convert.ToInt32(duration / new decimal(10000));
                }
                catch
                {
                    myItem.Duration = -1;
                }
            }
            else
            {
                //For mp4's and past until we get Quicktime working.
                myItem.Title = Path.GetFileNameWithoutExtension(sourceFilePath);
                myItem.Description = Path.GetFileNameWithoutExtension(sourceFilePath);
                myItem.CreationDateTime = File.GetCreationTime(sourceFilePath);
                myItem.Duration = -1;
                myItem.Url = sourceFilePath;
            }

            //Queue thumb work and build thumbnail url.

            // Folder separators and the drive colon become underscores to make one flat, unique
            // file name. "C:\Videos\a.wmv" becomes "C__Videos_a.jpg" in the thumbnail directory.
            string flatDirectory = Path.GetDirectoryName(myItem.Url).Replace("\\", "_");
            string thumbUrl = string.Format("{0}\\{1}_{2}.jpg", localStorage.GetThumbnailDir(), flatDirectory.Replace(":", "_"), Path.GetFileNameWithoutExtension(myItem.Url));
            //Only add if file doesn't already exist - Other indexing channels may have already built it.
            if (!File.Exists(thumbUrl))
            {
                ThumbnailPayloadItem local = new ThumbnailPayloadItem();

                local.SourceMediaFilePath = myItem.Url;
                local.ThumbnailTargetFilePath = thumbUrl;
                local.Title = myItem.Title;
                _thumbNailWork.ThumbNailPayload.Add(local);
            }
            myItem.ThumbnailUrl = thumbUrl;

            return myItem;

        }

        private string ErrorCheck(string result)
        {
            // Only the exact "ERROR:" prefix from GetFieldByName is stripped. Any other text
            // passes through.
            if (result.StartsWith("ERROR:"))
                return "";
            else
                return result;
        }
        #endregion
    }
}
