/*
 * Collects video clips from the Windows Search index into a ClipShowContent library, either every
 * indexed video or only those matching a keyword. Each query builds Windows Search SQL through the
 * search query helper and reads the rows over an OLE DB connection kept in one static field.
 * ExtractFromWDS turns each row into a ClipShowMetadata, filling in fallbacks and a thumbnail
 * path. The local index is read first. Then, when settings allow, a remote SystemIndex scoped to a
 * configured video path is read, followed by the Videos folders of homegroup members, all
 * appending to the same list. Finally, if the GroupAlikeClips setting is on, FindGroupings folds
 * clips that share a creation day into one principal item and applies the configured sort.
 */
using System;
using System.IO;
using ClipShow2.Storage;
using ClipShow2.MediaTypes;
using System.Diagnostics;
using System.Data;
using System.Data.OleDb;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.Search.Interop;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace ClipShow2.MediaFinder
{
    /// <summary>
    /// Holds only static members. The query methods share the static connection field, so each
    /// reader must be finished and its connection closed before the next query opens another.
    /// </summary>
    public class SearchEngine
    {
        /// <summary>
        /// Column order sets the ordinals that ExtractFromWDS reads: 0 item URL, 1 duration, 2 item
        /// date, 3 title, 4 comment, 5 author, 7 parental rating. Reordering this list without
        /// changing those GetValue indices would put values in the wrong fields or send them to the
        /// fallbacks.
        /// </summary>
        private const string WDS_SEARCH_COLUMNS =
            "\"System.ItemUrl\"," +
            "\"System.Media.Duration\"," +
            "\"System.ItemDate\"," +
            "\"System.Title\"," +
            "\"System.Comment\"," +
            "\"System.Author\"," +
            "\"System.Media.SubTitle\"," +
            "\"System.ParentalRating\"";

        /// <summary>
        /// Set by every ExecuteReader call and closed by the caller once its reader is done. Only
        /// the most recent connection is reachable through it.
        /// </summary>
        private static OleDbConnection _connection;


        /// <summary>
        /// Nothing is initialised here; callers use the static methods.
        /// </summary>
        public SearchEngine()
        {
        }


        /// <summary>
        /// Opens a fresh connection to the Windows Search provider and runs one SQL statement. The
        /// reader needs this connection open for as long as rows are read from it, so the caller
        /// closes the connection after the reader.
        /// </summary>
        private static OleDbDataReader ExecuteReader(string query)
        {
            // Search.CollatorDSO is the Windows Search OLE DB provider. The SQL it receives is
            // either what the query helper generates or a statement built from that SQL's WHERE
            // clause.
            string connString = "Provider=Search.CollatorDSO;Extended Properties='Application=Windows';";
            // Replacing the field here is why each caller closes its reader and then _connection
            // before making another query.
            _connection = new OleDbConnection(connString);
            _connection.Open();

            OleDbCommand command = new OleDbCommand();
            command.Connection = _connection;
            command.CommandText = query;

            return command.ExecuteReader();
        }


        /// <summary>
        /// Builds one clip record from the reader's current row. Each field is read in its own try
        /// block, so a missing or wrongly typed value falls back only for that field instead of
        /// dropping the clip: a DBNull or a type mismatch makes the cast throw, and the catch
        /// supplies the default.
        /// </summary>
        private static ClipShowMetadata ExtractFromWDS(string sourceFilePath, OleDbDataReader reader)
        {
            ClipShowMetadata metadata = new ClipShowMetadata();

            metadata.Url = sourceFilePath;

            try
            {
                // The duration column arrives in 100-nanosecond units, boxed as a decimal, so
                // dividing by 10000 gives milliseconds. For example, 600,000,000 units becomes
                // 60,000, a one-minute clip.
                decimal durTicks = (decimal)reader.GetValue(1);
                metadata.Duration = Convert.ToInt64(durTicks) / 10000;
            }
            catch
            {
                // -1 marks an unknown duration, and FindGroupings leaves such clips out of a
                // group's total.
                metadata.Duration = -1;
            }

            try
            {
                metadata.CreationDateTime = (DateTime)reader.GetValue(2);
            }
            catch
            {
                // A clip without a date takes its file's creation time, and the query goes on.
                metadata.CreationDateTime = File.GetCreationTime(sourceFilePath);
            }

            try
            {
                metadata.Title = (string)reader.GetValue(3);
            }
            catch
            {
                // A clip with no title is shown by its file name without extension, so
                // C:\Videos\a.mp4 gets the title a.
                metadata.Title = Path.GetFileNameWithoutExtension(sourceFilePath);
            }

            try
            {
                metadata.Description = (string)reader.GetValue(4);
            }
            catch
            {
                // A missing comment or author becomes an empty string rather than being left
                // unset.
                metadata.Description = "";
            }

            try
            {
                metadata.Author = (string)reader.GetValue(5);
            }
            catch
            {
                metadata.Author = "";
            }

            try
            {
                metadata.ParentalRating = (string)reader.GetValue(7);
            }
            catch
            {
                // A missing rating gets this fixed text rather than an empty string.
                metadata.ParentalRating = "unrated content";
            }

            string url_tmp = metadata.Url;
            string[] url_parts;
            string clip_src_dIR;
            string clip_thumbnail_name;

            // The first two parts show whether the path is UNC: \\server\share\dir\a.mp4 splits
            // into "", "", "server", "share", "dir", "a.mp4".
            url_parts = url_tmp.Split(new Char[] { '\\' });
            clip_src_dIR = "";
            clip_thumbnail_name = "";
            if (url_parts[0].Equals("") &&
                 url_parts[1].Equals(""))
            {
                //UNC PATH
                string unc_dir = string.Format(@"{0}\{1}", StorageEngine.GetThumbnailDir(), url_parts[2]);

                // UNC clips get one thumbnail subdirectory per server, named after the third split
                // part and created on first use.
                if (!Directory.Exists(unc_dir))
                {
                    Directory.CreateDirectory(unc_dir);
                }

                // For \\server\share\dir\a.mp4 the directory becomes __server_share_dir, so the
                // thumbnail path is the thumbnail directory, then server, then
                // __server_share_dir_a.jpg.
                clip_src_dIR = Path.GetDirectoryName(metadata.Url).Replace(@"\", "_");
                clip_thumbnail_name = string.Format(@"{0}\{1}_{2}.jpg",
                       unc_dir,
                       clip_src_dIR.Replace(":", "_"),
                       Path.GetFileNameWithoutExtension(metadata.Url));
            }
            else
            {
                // A local path like C:\Videos\a.mp4 becomes C__Videos_a.jpg in the thumbnail
                // directory, because '\', '/' and ':' are replaced with '_'.
                clip_src_dIR = Path.GetDirectoryName(metadata.Url).Replace(@"\", "_").Replace("/", "_");
                clip_thumbnail_name = string.Format(@"{0}\{1}_{2}.jpg",
                       StorageEngine.GetThumbnailDir(),
                       clip_src_dIR.Replace(":", "_"),
                       Path.GetFileNameWithoutExtension(metadata.Url));
            }

            metadata.ThumbnailUrl = clip_thumbnail_name;

            // The thumbnail path is assigned whether or not the image exists. IsTempThumbnail is
            // true exactly when no file exists at that path yet.
            metadata.IsTempThumbnail = (File.Exists(clip_thumbnail_name) ? false : true);

            return metadata;
        }


        /// <summary>
        /// Performs a group by on dates on similiarly described media items
        /// </summary>
        private static ClipShowContent FindGroupings(ClipShowContent source)
        {
            // Sorting first decides which clip of a day becomes its principal: the first one met
            // in the comparer's order.
            source.MediaItems.Sort(new MediaByDateComparer());

            // Keyed by the creation date's short date string in the current culture, so all clips
            // from one calendar day share an entry and the time of day is ignored.
            Dictionary<string, ClipShowMetadata> groups = new Dictionary<string, ClipShowMetadata>();

            foreach (ClipShowMetadata item in source.MediaItems)
            {
                if (!groups.ContainsKey(item.CreationDateTime.ToShortDateString()))
                {
                    //1st occurrance, add to dict
                    groups.Add(item.CreationDateTime.ToShortDateString(), item);
                }
                else
                {
                    //2nd or more occurance, principle MediaItem - designated as group item
                    ClipShowMetadata item_principle = groups[item.CreationDateTime.ToShortDateString()];
                    // The group's clips are its GroupItems, so a copy of the principal clip comes first.
                    if (!item_principle.IsGroupItem)
                        item_principle.GroupItems.Add(new ClipShowMetadata { Url = item_principle.Url, Title = item_principle.Title, Author = item_principle.Author,
                            Description = item_principle.Description, ParentalRating = item_principle.ParentalRating, Duration = item_principle.Duration,
                            CreationDateTime = item_principle.CreationDateTime, ThumbnailUrl = item_principle.ThumbnailUrl, IsTempThumbnail = item_principle.IsTempThumbnail });
                    // Trace for three clips A, B and C on one day: A is stored. B adds a copy of A
                    // and then B to A's GroupItems and flags A. C finds A already flagged, so no
                    // second copy is made, and C is appended, leaving three GroupItems.
                    item_principle.IsGroupItem = true;
                    // The group's label is the shared date string.
                    item_principle.GroupItemDescription = item.CreationDateTime.ToShortDateString();
                    // Only the member clips' durations are added here, each -1 skipped. The
                    // principal's own duration is not added by this loop.
                    if (!item.Duration.Equals(-1) )
                        item_principle.GroupDuration += item.Duration;

                    // The member's own object goes in, so edits to the principal below do not
                    // reach the copy added at the front of the list.
                    item_principle.GroupItems.Add(item);

                }
            } //foreach

            // A new content object is returned, but the source's list has been sorted in place and
            // its principal items altered, so the source changes as well.
            ClipShowContent content = new ClipShowContent();
            content.ContentSourceType = source.ContentSourceType;
            foreach (ClipShowMetadata item in groups.Values)
            {
                // Days with a single clip were never flagged, so they keep their description
                // unchanged.
                if (item.IsGroupItem)
                {
                    // GroupItems include the principal's copy. For example, a principal with 3
                    // GroupItems shows "(3 similiar clips)".
                    item.Description = string.Format("{0}\n({1} similiar clips)", item.Description, item.GroupItems.Count);
                }
                content.MediaItems.Add(item);

            }


            // Only ByDateReverse and ByName reorder the result. For any other option the items
            // stay in the order the dictionary's Values yields them.
            if (StorageEngine.GetSettings().MediaSortOption.Equals(SortOptions.ByDateReverse))
            {
                content.MediaItems.Sort(new MediaByDateReverseComparer());
            }


            if (StorageEngine.GetSettings().MediaSortOption.Equals(SortOptions.ByName))
            {
                content.MediaItems.Sort(new MediaByNameComparer());
            }


            return content;

        }

        /// <summary>
        /// Queries Windows Search for video clips matching a keyword.
        /// </summary>
        /// <param name="searchStr">User query string</param>
        /// <returns>A set of Media pointers i.e. url of media location with some metadata</returns>
        public static ClipShowContent QueryWindowsSearchKeyword(string searchStr)
        {
            // Returned even on failure: an exception below leaves whatever was collected so far,
            // and that still goes through grouping.
            ClipShowContent contentLibrary = new ClipShowContent();

            try
            {

                CSearchManager srchMgr = new CSearchManagerClass();
                // The query helper from this catalog turns an Advanced Query Syntax string into
                // Windows Search SQL.
                CSearchCatalogManager catalogMgr = srchMgr.GetCatalog("SystemIndex");
                CSearchQueryHelper queryMgr = catalogMgr.GetQueryHelper();

                contentLibrary.ContentSourceType = ContentSource.SearchResults;
                queryMgr.QuerySelectColumns = WDS_SEARCH_COLUMNS;
                // The user's words are combined with kind:videos and store:file, so only video
                // items stored as files match. This SQL's WHERE clause is reused below for every
                // homegroup scope.
                string sql = queryMgr.GenerateSQLFromUserQuery(string.Format("{0} kind:videos store:file", searchStr));
                OleDbDataReader reader = ExecuteReader(sql);
                while (reader.Read())
                {
                    // Column 0 is the item URL. LocalPath turns it into a file system path for the
                    // extension check, File.Exists and ExtractFromWDS.
                    Uri fileToIndex = new Uri(reader.GetString(0));
                    // The comparison is exact and case-sensitive, so only a lowercase .asx
                    // extension is skipped.
                    if (!Path.GetExtension(fileToIndex.LocalPath).Equals(".asx"))
                    {
                        // Rows for files that no longer exist on disk are dropped.
                        if (File.Exists(fileToIndex.LocalPath))
                        {
                            ClipShowMetadata metadata = ExtractFromWDS(fileToIndex.LocalPath, reader);
                            contentLibrary.MediaItems.Add(metadata);
                        }
                    }
                }
                // The reader is closed before its connection, and both are closed before any
                // further query replaces _connection.
                reader.Close();
                _connection.Close();

                // Both settings must be true for the remote query to run.
                if ((true == StorageEngine.GetSettings().WHSAvailable))
                {
                    if ((true == StorageEngine.GetSettings().IncludeWindowsHomeServer))
                    {
                        try
                        {
                            CSearchQueryHelper queryMgr2 = catalogMgr.GetQueryHelper();
                            queryMgr2.QuerySelectColumns = WDS_SEARCH_COLUMNS;
                            // This query selects by an extension list instead of kind:videos, and
                            // only its WHERE clause is used.
                            string sql2 = queryMgr2.GenerateSQLFromUserQuery(string.Format("{0} ext:(.mp4 OR .m4a OR .3gp OR .3g2 OR .aac OR .avi OR .m2t OR .m2ts OR .mts OR .wmv) store:file", searchStr));
                            string WHSName = StorageEngine.GetSettings().WHSName;
                            string WHSVideoSrc = StorageEngine.GetSettings().WHSVideoPath;
                            // Queries the named machine's SystemIndex with the same columns, so
                            // the ExtractFromWDS ordinals still hold. The WHERE clause is copied
                            // from "WHERE " onward. SCOPE limits results to the configured video
                            // path, with '\' turned into '/' and each ' doubled to stay inside the
                            // SQL literal, e.g. Kid's\Clips becomes Kid''s/Clips.
                            string whsSql = string.Format("SELECT {0} FROM {1}.SystemIndex {2} AND SCOPE='file:{3}'",
                                                  WDS_SEARCH_COLUMNS,
                                                  WHSName,
                                                  sql2.Substring(sql2.IndexOf("WHERE ")),
                                                  WHSVideoSrc.Replace("\\", "/").Replace("'", "''"));
                            OleDbDataReader whsReader = ExecuteReader(whsSql);
                            while (whsReader.Read())
                            {
                                Uri fileToIndex = new Uri(whsReader.GetString(0));
                                if (!Path.GetExtension(fileToIndex.LocalPath).Equals(".asx"))
                                {
                                    if (File.Exists(fileToIndex.LocalPath))
                                    {
                                        ClipShowMetadata metadata = ExtractFromWDS(fileToIndex.LocalPath, whsReader);
                                        contentLibrary.MediaItems.Add(metadata);
                                    }
                                }
                            }
                            whsReader.Close();
                            _connection.Close();
                        }
                        catch (SystemException syerr)
                        {
                            // A failing remote query is only logged, so the local results stay and
                            // the homegroup step still runs.
                            Debug.WriteLine(string.Format("WHS Query:{0}", syerr.Message));
                        }
                    }
                } //IncludeWindowsHomeServer


                //Member of a HomeGroup
                if (true == StorageEngine.GetSettings().IncludeHomegroup)
                {
                    // The fixed parsing name opens a non-file-system known folder whose children
                    // are walked as homegroup members. An exception here or during this walk,
                    // outside the per-scope try below, jumps to the outer catch and ends
                    // collection with what was already found.
                    NonFileSystemKnownFolder homeGrp = (NonFileSystemKnownFolder)ShellObject.FromParsingName("::{B4FB3F98-C1EA-428D-A78A-D1F5659CBA93}");
                    foreach (ShellObject shellObj in homeGrp)
                    {
                        ShellProperties props = shellObj.Properties;
                        string itemtype = (string)props.GetProperty("System.KindText").ValueAsObject;
                        // Only children whose kind text is Folder are taken as members.
                        if (itemtype.Equals("Folder"))
                        {
                            ShellContainer memberFolder = shellObj as ShellContainer;

                            string displayName = (string)props.GetProperty("System.ItemName").ValueAsObject;
                            int pos = displayName.IndexOf('(');
                            // The server name is the text between the first '(' and the last
                            // character: "User (SERVER)" has '(' at index 5 and length 13, so
                            // Substring(6, 6) gives SERVER. With no '(' the index is -1, and the
                            // whole name minus its last character is used.
                            string svr_name = displayName.Substring(pos+1, displayName.Length - pos - 2).Trim();

                            //Homegroup Users
                            foreach (ShellObject shellObj2 in memberFolder)
                            {
                                ShellProperties props2 = shellObj2.Properties;
                                string fileName = (string)props2.GetProperty("System.FileName").ValueAsObject;
                                // Only the member's child named Videos is searched, and the break
                                // after it stops looking at that member's other children.
                                if (fileName.Equals("Videos"))
                                {
                                    ShellContainer videosFolder = shellObj2 as ShellContainer;
                                    foreach (ShellObject shellObj3 in videosFolder)
                                    {
                                        ShellProperties props3 = shellObj3.Properties;
                                        // Each child of the Videos folder becomes one query scope,
                                        // reusing the keyword SQL's WHERE clause against that
                                        // server's SystemIndex.
                                        string clipsrc = (string)props3.GetProperty("System.ParsingPath").ValueAsObject;
                                        string homegroupSql = string.Format("SELECT {0} FROM {1}.SystemIndex {2} AND SCOPE='file:{3}'",
                                                              WDS_SEARCH_COLUMNS,
                                                              svr_name,
                                                              sql.Substring(sql.IndexOf("WHERE ")),
                                                              clipsrc.Replace("\\", "/").Replace("'", "''"));
                                        // Each scope has its own try, so a failing location is
                                        // logged and the remaining scopes are still queried.
                                        try
                                        {
                                            OleDbDataReader homegroupReader = ExecuteReader(homegroupSql);
                                            while (homegroupReader.Read())
                                            {
                                                Uri fileToIndex = new Uri(homegroupReader.GetString(0));
                                                if (!Path.GetExtension(fileToIndex.LocalPath).Equals(".asx"))
                                                {
                                                    if (File.Exists(fileToIndex.LocalPath))
                                                    {
                                                        ClipShowMetadata metadata = ExtractFromWDS(fileToIndex.LocalPath, homegroupReader);
                                                        contentLibrary.MediaItems.Add(metadata);
                                                    }
                                                }
                                            }
                                            homegroupReader.Close();
                                            _connection.Close();
                                        }
                                        catch (SystemException syerr)
                                        {
                                            Debug.WriteLine(string.Format("HG Query:{0}", syerr.Message));
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                } //IncludeHomegroup

            }
            catch (SystemException syerr)
            {
                Debug.WriteLine(syerr.Message);
            }


            // Grouping runs on whatever was collected, including a partial list after an
            // exception.
            if(StorageEngine.GetSettings().GroupAlikeClips)
            {
                return FindGroupings(contentLibrary);

            }
            else
            {
                return contentLibrary;
            }
        }


        // Perform a Windows Search for media we can use for ClipShow
        //   e.g. local paths, network shares, WHS - assuming index coverage
        public static ClipShowContent QueryWindowsSearchAll(string contentSourceName)
        {
            // Collects media in the same three stages as QueryWindowsSearchKeyword, with * as the
            // query and Local as the source type. Error handling differs as noted below.
            ClipShowContent contentLibrary = new ClipShowContent();
            try
            {

                CSearchManager srchMgr = new CSearchManagerClass();
                CSearchCatalogManager catalogMgr = srchMgr.GetCatalog("SystemIndex");
                CSearchQueryHelper queryMgr = catalogMgr.GetQueryHelper();

                contentLibrary.ContentSourceType = ContentSource.Local;
                queryMgr.QuerySelectColumns = WDS_SEARCH_COLUMNS;
                // The * matches every indexed video file, and this SQL's WHERE clause is reused
                // for each homegroup scope.
                string sql = queryMgr.GenerateSQLFromUserQuery("* kind:videos store:file");

                OleDbDataReader reader = ExecuteReader(sql);
                while (reader.Read())
                {
                    Uri fileToIndex = new Uri(reader.GetString(0));
                    if (!Path.GetExtension(fileToIndex.LocalPath).Equals(".asx"))
                    {
                        if (File.Exists(fileToIndex.LocalPath))
                        {
                            ClipShowMetadata metadata = ExtractFromWDS(fileToIndex.LocalPath, reader);
                            contentLibrary.MediaItems.Add(metadata);
                        }
                    }
                }
                reader.Close();
                _connection.Close();

                // This try also covers reading the settings, so any failure in the remote stage is
                // logged and the homegroup stage still runs.
                try
                {
                    if ((true == StorageEngine.GetSettings().WHSAvailable))
                    {
                        if ((true == StorageEngine.GetSettings().IncludeWindowsHomeServer))
                        {
                            CSearchQueryHelper queryMgr2 = catalogMgr.GetQueryHelper();
                            queryMgr2.QuerySelectColumns = WDS_SEARCH_COLUMNS;
                            string sql2 = queryMgr2.GenerateSQLFromUserQuery("* ext:(.mp4 OR .m4a OR .3gp OR .3g2 OR .aac OR .avi OR .m2t OR .m2ts OR .mts OR .wmv) store:file");
                            string WHSName = StorageEngine.GetSettings().WHSName;
                            string WHSVideoSrc = StorageEngine.GetSettings().WHSVideoPath;
                            string whsSql = string.Format("SELECT {0} FROM {1}.SystemIndex {2} AND SCOPE='file:{3}'",
                                                  WDS_SEARCH_COLUMNS,
                                                  WHSName,
                                                  sql2.Substring(sql2.IndexOf("WHERE ")),
                                                  WHSVideoSrc.Replace("\\", "/").Replace("'", "''"));
                            OleDbDataReader whsReader = ExecuteReader(whsSql);
                            while (whsReader.Read())
                            {
                                Uri fileToIndex = new Uri(whsReader.GetString(0));
                                if (!Path.GetExtension(fileToIndex.LocalPath).Equals(".asx"))
                                {
                                    if (File.Exists(fileToIndex.LocalPath))
                                    {
                                        ClipShowMetadata metadata = ExtractFromWDS(fileToIndex.LocalPath, whsReader);
                                        contentLibrary.MediaItems.Add(metadata);
                                    }
                                }
                            }
                            whsReader.Close();
                            _connection.Close();
                        }
                    } //IncludeWindowsHomeServer
                }
                catch (SystemException syerr)
                {
                    Debug.WriteLine(syerr.Message);
                }


                //Member of a HomeGroup
                if (true == StorageEngine.GetSettings().IncludeHomegroup)
                {
                    // The member walk is the same as in QueryWindowsSearchKeyword, and failures
                    // outside the per-scope try end at the outer catch.
                    NonFileSystemKnownFolder homeGrp = (NonFileSystemKnownFolder)ShellObject.FromParsingName("::{B4FB3F98-C1EA-428D-A78A-D1F5659CBA93}");
                    foreach (ShellObject shellObj in homeGrp)
                    {
                        ShellProperties props = shellObj.Properties;
                        string itemtype = (string)props.GetProperty("System.KindText").ValueAsObject;
                        if (itemtype.Equals("Folder"))
                        {
                            ShellContainer memberFolder = shellObj as ShellContainer;

                            string displayName = (string)props.GetProperty("System.ItemName").ValueAsObject;
                            int pos = displayName.IndexOf('(');
                            string svr_name = displayName.Substring(pos + 1, displayName.Length - pos - 2).Trim();

                            //Homegroup Users
                            foreach (ShellObject shellObj2 in memberFolder)
                            {
                                ShellProperties props2 = shellObj2.Properties;
                                string fileName = (string)props2.GetProperty("System.FileName").ValueAsObject;
                                if (fileName.Equals("Videos"))
                                {
                                    ShellContainer videosFolder = shellObj2 as ShellContainer;
                                    foreach (ShellObject shellObj3 in videosFolder)
                                    {
                                        ShellProperties props3 = shellObj3.Properties;
                                        string clipsrc = (string)props3.GetProperty("System.ParsingPath").ValueAsObject;
                                        string homegroupSql = string.Format("SELECT {0} FROM {1}.SystemIndex {2} AND SCOPE='file:{3}'",
                                                              WDS_SEARCH_COLUMNS,
                                                              svr_name,
                                                              sql.Substring(sql.IndexOf("WHERE ")),
                                                              clipsrc.Replace("\\", "/").Replace("'", "''"));
                                        // Unlike the keyword search, a failing scope here is
                                        // skipped without logging.
                                        try
                                        {
                                            OleDbDataReader homegroupReader = ExecuteReader(homegroupSql);
                                            while (homegroupReader.Read())
                                            {
                                                Uri fileToIndex = new Uri(homegroupReader.GetString(0));
                                                if (!Path.GetExtension(fileToIndex.LocalPath).Equals(".asx"))
                                                {
                                                    if (File.Exists(fileToIndex.LocalPath))
                                                    {
                                                        ClipShowMetadata metadata = ExtractFromWDS(fileToIndex.LocalPath, homegroupReader);
                                                        contentLibrary.MediaItems.Add(metadata);
                                                    }
                                                }
                                            }
                                            homegroupReader.Close();
                                            _connection.Close();
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                } //IncludeHomegroup

            }
            catch (SystemException syerr)
            {
                // Errors here go to the console rather than Debug output, and the partial list is
                // still returned.
                Console.WriteLine(syerr.Message);
            }

            // Grouping and sorting follow the same settings as the keyword search.
            if (true == StorageEngine.GetSettings().GroupAlikeClips)
            {
                return FindGroupings (contentLibrary);

            }
            else
            {
                return contentLibrary;
            }

        }

    }
}
