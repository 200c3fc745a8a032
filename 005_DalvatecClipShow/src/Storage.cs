/*
 * Maps the application's XML data onto folders under the common application data directory, and
 * loads or saves settings, the thumbnail work queue, media libraries, playlists, the snag
 * collection and tag files. The constructor creates the folder tree that the other methods expect.
 * Single-file loaders fall back to fresh objects on any error. The folder-scanning list methods
 * skip unreadable files and delete those whose error message matches one exact XML text. Saving a
 * playlist can also export an ASX through ClipCollection.CreateASX into a public videos folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;

namespace Dalvatec.ClipShow
{
    public class Storage
    {
	private const string THUMBNAIL_DIR="MediaThumbnails";
        private const string PLAYLIST_DIR="MediaPlaylists";
        private const string MEDIALIB_DIR="MediaSources";
        private const string APP_WORK_DIR="clipShow Settings";
        private const string TAGS_DIR="TagSettings";

        public Storage()
        {
            // The settings root is created first, then its subfolders. The Channels folder read by
            // GetChannelSources is not among them.
            if (Directory.Exists(GetApplicationSettingsDir()) == false)
            {
                Directory.CreateDirectory(GetApplicationSettingsDir());
            }
            if (Directory.Exists(GetLibraryDir()) == false)
            {
                Directory.CreateDirectory(GetLibraryDir());
            }
            if (Directory.Exists(GetThumbnailDir()) == false)
            {
                Directory.CreateDirectory(GetThumbnailDir());
            }
            if (Directory.Exists(GetPlaylistDir()) == false)
            {
                Directory.CreateDirectory(GetPlaylistDir());
            }
            if (Directory.Exists(GetTagSettingsDir()) == false)
            {
                Directory.CreateDirectory(GetTagSettingsDir());
            }
        }
        public void PersistSettings(Settings source)
        {
            //create the serializer
            XmlSerializer serializer = new XmlSerializer(typeof(Settings));
            // Writes to "<settings dir>\Settings.xml". StreamWriter replaces any earlier file, and
            // GetSettings reads the same path.
            string targetFilePath = String.Format(@"{0}\Settings.xml", GetApplicationSettingsDir());
            TextWriter txtWriter = new StreamWriter(targetFilePath);
            serializer.Serialize(txtWriter, source);
            txtWriter.Close();
        }
        public void RemoveThumbnailWork()
        {
            string targetFilePath = String.Format(@"{0}\Thumbs.xml", GetThumbnailDir());
            try
            {
                // Any failure while deleting is swallowed, so calling this when no queue file
                // exists has no effect.
                File.Delete(targetFilePath);
            }
            catch
            {
                //do nothing, file doesn't exist
            }
        }
         public void PersistThumbnailWork(ThumbnailWork source)
        {
            //create the serializer
            XmlSerializer serializer = new XmlSerializer(typeof(ThumbnailWork));
            // Uses the same Thumbs.xml path that GetThumbnailWork reads and RemoveThumbnailWork
            // deletes.
            string targetFilePath = String.Format(@"{0}\Thumbs.xml",GetThumbnailDir());
            TextWriter txtWriter = new StreamWriter(targetFilePath);
            serializer.Serialize(txtWriter, source);
            txtWriter.Close();
        }
        public ThumbnailWork GetThumbnailWork()
        {
            try
            {
                //create the serializer
                String targetFilePath = String.Format(@"{0}\Thumbs.xml", GetThumbnailDir());
                // A missing file gives an empty queue, and so does any read or parse error in the
                // catch below. Callers therefore always get a non-null object.
                if (File.Exists(targetFilePath) == true)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ThumbnailWork));
                    using (FileStream sr = new FileStream(targetFilePath, FileMode.Open))
                    {
                        return (ThumbnailWork)serializer.Deserialize(sr);
                    }
                }
                else
                {
                    return new ThumbnailWork();
                }
            }
            catch
            {
                return new ThumbnailWork();
            }
        }
        public Settings GetSettings()
        {
            try
            {
                //create the serializer
                string targetFilePath = String.Format(@"{0}\Settings.xml", GetApplicationSettingsDir());
                // As with the thumbnail queue, a missing or unreadable Settings.xml yields a new
                // Settings with its built-in defaults.
                if (File.Exists(targetFilePath) == true)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                    using (FileStream sr = new FileStream(targetFilePath, FileMode.Open))
                    {
                        return (Settings)serializer.Deserialize(sr);
                    }
                }
                else
                {
                    return new Settings();
                }
            }
            catch
            {
                return new Settings();
            }
        }
        public void PurgeCatalog()
        {
            try
            {
                // Scans every library XML file and deletes it only when it is older than the
                // cutoff and its content does not have WatchFolders set.
                string[] storedCatalogs = Directory.GetFiles(GetLibraryDir(), "*.xml");
                for (int i = 0; i < storedCatalogs.Length; i++)
                {
                    string catalogFile = storedCatalogs[i];

                    DateTime now = System.DateTime.Now;

                    TimeSpan ts;
                    try
                    {
                        // Age is measured from the file's last write time, not from any date
                        // stored inside the XML.
                        ts = now.Subtract(System.IO.File.GetLastWriteTime(catalogFile));

                        // Days counts only whole days, so a file written 47 hours ago gives 1 and
                        // is kept, while one written 48 hours ago gives 2 and is removed.
                        if (ts.Days > 1)
                        {

                            try
                            {
                                // If the file cannot be deserialized, the catch below skips it, so
                                // unreadable catalogs are never deleted here.
                                ClipShowContent lib = GetMediaLibrary(catalogFile);
                                if (!lib.WatchFolders)
                                {
                                    System.IO.File.Delete(catalogFile);
                                }
                            }
                            catch
                            {
                                //if the value isn't presistent for this catalog just move on
                            }
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // The rethrown exception reaches the outer catch, which swallows it and
                        // ends the whole pass without checking the remaining files.
                        throw;
                    }
                }
            }
            catch
            {
                //perhaps the directory doesn't exist 
            }
        }
        public int GetMediaLibraryCount()
        {
            try
            {
                string[] storedCatalogs = Directory.GetFiles(GetLibraryDir(), "*.xml");
                // Counts the .xml files in the library folder without parsing them. It returns 0
                // if the folder cannot be listed.
                return storedCatalogs.Length;
            }
            catch
            {
                return 0;
            }
        }
        public ArrayList GetMediaLibraries()
        {
            ArrayList libraries = new ArrayList();
            // Unlike GetMediaLibraryCount, this call is not guarded, so a missing library folder
            // throws to the caller.
            string[] storedCatalogs = Directory.GetFiles(GetLibraryDir(), "*.xml");
            for (int i = 0; i < storedCatalogs.Length; i++)
            {
                string catalogFile = storedCatalogs[i];
                try
                {
                    libraries.Add(GetMediaLibrary(catalogFile));
                }
                catch (SystemException ex)
                {
                    // Only an exception whose message equals this exact text leads to deleting the
                    // file. Any other load error just skips the file and leaves it on disk.
                    if(ex.Message.Equals("There is an error in XML document (0, 0).")==true)
                    {
                        try
                        {
                            File.Delete(catalogFile);
                        }
                        catch
                        {
                            //no permissions likely, so just ignore and go to the next item
                        }
                    }
                }
            }
            return libraries;
        }
        public ArrayList GetMyCollections()
        {
            ArrayList channels = new ArrayList();
            // Loads every playlist XML through GetClipCollection, so each result carries its own
            // file path in MediaSourceFilePath.
            string[] storedChannels = Directory.GetFiles(GetPlaylistDir(), "*.xml");
            for (int i = 0; i < storedChannels.Length; i++)
            {
                string channelFile = storedChannels[i];
                try
                {
                    channels.Add(GetClipCollection(channelFile));
                }
                catch(SystemException ex)
                {
                    if (ex.Message.Equals("There is an error in XML document (0, 0).") == true)
                    {
                        try
                        {
                            File.Delete(channelFile);
                        }
                        catch
                        {
                            //no permissions likely, so just ignore and go to the next item
                        }
                    }
                }
            }
            return channels;
        }
        public ClipShowContent GetMediaLibrary(string sourceFilePath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ClipShowContent));
            // Opens with FileMode.Open, so a missing file throws. Unlike the settings loaders,
            // errors are left for the caller to handle.
            using (FileStream sr = new FileStream(sourceFilePath, FileMode.Open))
            {
                return (ClipShowContent)serializer.Deserialize(sr);
            }
        }
        public ClipCollection GetClipCollection(string sourceFilePath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ClipCollection));
            using (FileStream sr = new FileStream(sourceFilePath, FileMode.Open))
            {
                ClipCollection result = (ClipCollection)serializer.Deserialize(sr);
                // Records where the collection was loaded from, replacing any value read from the
                // XML.
                result.MediaSourceFilePath = sourceFilePath;
                return result;
            }
        }
        public ClipShowContent GetSnagCollection()
        {
            string targetFilePath=String.Format(@"{0}\snagItems.xml",GetApplicationSettingsDir());
            // A missing or unparsable snag file both give a new, empty content object named "my
            // snags".
            if (File.Exists(targetFilePath))
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ClipShowContent));
                    using (FileStream sr = new FileStream(targetFilePath, FileMode.Open))
                    {
                        return (ClipShowContent)serializer.Deserialize(sr);
                    }
                }
                catch
                {
                    ClipShowContent cs = new ClipShowContent();
                    cs.ContentSourceName = "my snags";
                    return cs;
                }
            }
            else
            {
                ClipShowContent cs = new ClipShowContent();
                cs.ContentSourceName = "my snags";
                return cs;
            }
        }
        public String[] GetTagFile(String fileName, String[] defaultResult)
        {
            try
            {
                //get the directory from the application
                String tagSettingsDir = GetTagSettingsDir();
                // The file name is joined to the tag settings folder as given. Any failure,
                // including a missing file, returns defaultResult unchanged.
                String targetFileName = String.Format(@"{0}\{1}", tagSettingsDir, fileName);
                XmlSerializer serializer = new XmlSerializer(typeof(String[]));
                using (FileStream sr = new FileStream(targetFileName, FileMode.Open))
                {
                    return (String[])serializer.Deserialize(sr);
                }
            }
            catch
            {
                return defaultResult;
            }
        }
        public ArrayList GetChannelSources()
        {
            ArrayList channels = new ArrayList();
            // Reads playlists from a "Channels" subfolder of the settings root. The constructor
            // does not create this folder, so Directory.GetFiles throws if it is absent.
            String resourceDir = String.Format(@"{0}\Channels", GetApplicationSettingsDir());
            string[] storedChannels = Directory.GetFiles(resourceDir, "*.xml");
            for (int i = 0; i < storedChannels.Length; i++)
            {
                string channelFile = storedChannels[i];
                try
                {
                    channels.Add(GetClipCollection(channelFile));
                }
                catch (SystemException ex)
                {
                    if (ex.Message.Equals("There is an error in XML document (0, 0).") == true)
                    {
                        try
                        {
                            File.Delete(channelFile);
                        }
                        catch
                        {
                            //no permissions likely, so just ignore and go to the next item
                        }
                    }
                }
            }
            return channels;
        }
        public String PersistMediaLibrary(ClipShowContent cm)
        {
            //create the serializer
            XmlSerializer serializer = new XmlSerializer(typeof(ClipShowContent));
            // The file is named after ContentSourceName. For example, "Movies" gives "<settings
            // dir>\MediaSources\Movies.xml", the same path MediaLibraryPath builds, and the
            // returned value is that path.
            String targetFilePath = String.Format(@"{0}\{1}.xml",GetLibraryDir(), cm.ContentSourceName);
            TextWriter txtWriter = new StreamWriter(targetFilePath);
            serializer.Serialize(txtWriter, cm);
            txtWriter.Close();
            return targetFilePath;
        }
        public void PersistTagFile(String[] source, String fileName)
        {
            //first get the directory from the application
            String tagSettingsDir = GetTagSettingsDir();
            //create the serializer
            XmlSerializer serializer = new XmlSerializer(typeof(String[]));
            String targetFilePath = String.Format(@"{0}\{1}", tagSettingsDir, fileName);
            // Writes only when no file of that name exists, so an existing tag file is never
            // overwritten. Repeated calls with new data do nothing.
            if (File.Exists(targetFilePath) == false)
            {
                TextWriter txtWriter = new StreamWriter(targetFilePath);
                serializer.Serialize(txtWriter, source);
                txtWriter.Close();
            }
        }
        public void PersistChannel(ClipCollection mc, bool createAsx)
        {
            //now write it to the collections directory
            String playlistDir=GetPlaylistDir();
            
            //create the serializer
            XmlSerializer serializer = new XmlSerializer(typeof(ClipCollection));
            // The playlist XML is named after the collection's Name and replaces any earlier file
            // of that name. This write happens before the optional ASX export.
            String targetFilePath = String.Format(@"{0}\{1}.xml", playlistDir, mc.Name);
            TextWriter txtWriter = new StreamWriter(targetFilePath);
            serializer.Serialize(txtWriter, mc);
            txtWriter.Close();
            if (createAsx == true)
            {
                // CreateASX logs its own IO failures, but it throws if the collection has no
                // items.
                mc.CreateASX(GetAsxTargetDir());
            }
        }
        public void PersistSnagCollection(ClipShowContent mc)
        {
            // Uses the same snagItems.xml path that GetSnagCollection reads.
            String targetFilePath=String.Format(@"{0}\snagItems.xml",GetApplicationSettingsDir());

            //create the serializer
            XmlSerializer serializer = new XmlSerializer(typeof(ClipShowContent));
            TextWriter txtWriter = new StreamWriter(targetFilePath);
            serializer.Serialize(txtWriter, mc);
            txtWriter.Close();
        }
        public static String GetAsxTargetDir()
        {
            //find the initial drive
            //check if the appropriate dir exists
            string driveStub = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            // GetPathRoot returns the drive root with its trailing separator, such as "C:\", so no
            // separator is added. The result is "C:\Users\Public\Videos\clipShow playlists".
            string targetDir = String.Format(@"{0}Users\Public\Videos\clipShow playlists", System.IO.Path.GetPathRoot(driveStub));
            if (System.IO.Directory.Exists(targetDir) == false)
            {
                System.IO.Directory.CreateDirectory(targetDir);
            }
            return targetDir;
        }
        public String GetPlaylistDir()
        {
            return String.Format(@"{0}\{1}", GetApplicationSettingsDir(), PLAYLIST_DIR);
        }
        public String GetThumbnailDir()
        {
            return String.Format(@"{0}\{1}", GetApplicationSettingsDir(), THUMBNAIL_DIR);
        }
        public String GetTagSettingsDir()
        {
            return String.Format(@"{0}\{1}", GetApplicationSettingsDir(), TAGS_DIR);
        }
        private String GetLibraryDir()
        {
            return String.Format(@"{0}\{1}", GetApplicationSettingsDir(), MEDIALIB_DIR);
        }
        private String GetApplicationSettingsDir()
        {
            // Every other folder and file path in this class is built from this base: the
            // machine-wide application data folder plus "clipShow Settings".
            return String.Format(@"{0}\{1}", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), APP_WORK_DIR);
        }
        public String MediaLibraryPath(String contentLibName)
        {
            //it is assumed that all media libraries are stored where they are my original format, please see the method PersistMediaLibrary for where and how these files are stored
            return String.Format("{0}\\{1}.xml", GetLibraryDir(), contentLibName);
        }
    }
}
