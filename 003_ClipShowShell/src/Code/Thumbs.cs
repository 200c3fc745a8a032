/*
 * Writes missing thumbnail files for a ClipShowContent library on a separate thread, asking the
 * Windows shell for each media file's thumbnail. Each top-level item, and each child of a group
 * item, is checked in turn. A thumbnail is saved to its ThumbnailUrl only when no file exists
 * there yet. A failure on one item is written to the debug output and the loop moves on.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Diagnostics;
using Microsoft.MediaCenter.UI;
using Microsoft.WindowsAPICodePack.Shell;
using ClipShow2.MediaTypes;

namespace ClipShowShell.Code
{
    class Thumbs
    {
        private ClipShowContent _sourceLibrary;

        public Thumbs(ClipShowContent source)
        {
            _sourceLibrary = source;
        }

        public void Start()
        {
            Thread worker = new Thread(Extract);
            worker.Name = "mce_ClipShow_ThumbnailExtraction";
            // A foreground thread keeps the process alive until every item has been visited.
            worker.IsBackground = false;
            worker.Priority = ThreadPriority.Normal;
            worker.Start();
        }

        private void Extract()
        {
            foreach (ClipShowMetadata cm in _sourceLibrary.MediaItems)
            {
                if (!File.Exists(cm.ThumbnailUrl))
                {
                    cm.IsTempThumbnail = false;
                    try
                    {
                        // Bitmap.Save hands its path to GDI+ unmapped, so it gets this platform's separators.
                        using (ShellFile myfile = ShellFile.FromFilePath(cm.Url))
                        using (Bitmap img = myfile.Thumbnail.Bitmap)
                        {
                            img.Save(cm.ThumbnailUrl.Replace('\\', Path.DirectorySeparatorChar));
                        }
                    }
                    catch (System.SystemException ex)
                    {
                        // Only SystemException types are caught; the item's thumbnail stays
                        // missing and the next item is tried.
                        System.Diagnostics.Debug.WriteLine(string.Format("clipShow2.ExtractThumbs:{0}", ex.Message));
                    }
                }

                // Group children are visited whether or not the group's own thumbnail had to be
                // made.
                if (cm.IsGroupItem)
                {
                    foreach (ClipShowMetadata cmg in cm.GroupItems)
                    {
                        // Each child uses its own Url and ThumbnailUrl, not the group's.
                        if (!File.Exists(cmg.ThumbnailUrl))
                        {
                            cmg.IsTempThumbnail = true;
                            try
                            {
                                using (ShellFile myfile = ShellFile.FromFilePath(cmg.Url))
                                using (Bitmap img = myfile.Thumbnail.Bitmap)
                                {
                                    img.Save(cmg.ThumbnailUrl.Replace('\\', Path.DirectorySeparatorChar));
                                }
                            }
                            catch (System.SystemException ex)
                            {
                                System.Diagnostics.Debug.WriteLine(string.Format("clipShow2.ExtractThumbs:{0}", ex.Message));
                            }
                        }
                    }

                }

            }
        }

    }

}
