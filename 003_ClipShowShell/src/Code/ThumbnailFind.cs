/*
 * Picks a random cached thumbnail image. The constructor lists the .jpg files in the storage
 * engine's thumbnail directory once, and each RandomThumbnail read draws from that list, skipping
 * names that end in _temp.jpg.
 */
using System;
using Microsoft.MediaCenter.UI;

namespace ClipShowShell.Code
{
    #region Thumbnail to Start Screen

    public class ThumbnailFind
    {

        private string[] _thumbNails;


        // this constructor finds all the Thumbnails in the Cache Directory
        // will load them into an array
        public ThumbnailFind()
        {

            // Any failure, like a missing directory, leaves an empty array, so _thumbNails is
            // never null when RandomThumbnail reads its Length.
            try
            {
                ClipShow2.Storage.StorageEngine.Initialize();

                string thumbDir = ClipShow2.Storage.StorageEngine.GetThumbnailDir();

                if (System.IO.Directory.Exists(thumbDir))
                {

                    _thumbNails = System.IO.Directory.GetFiles(thumbDir, "*.jpg");
                }
                else
                {
                    _thumbNails = new string[0];
                }

            }
            catch
            {
                _thumbNails = new string[0];

            }
        }

        public Image RandomThumbnail
        {
            //show a random thumbnail that you find

            get
            {

                if (_thumbNails.Length > 0)
                {
                    string fileName = GetThumbnailFilePath();

                    // An empty path means GetThumbnailFilePath gave up, so null is returned, as it
                    // is for an empty list.
                    if (fileName.Length > 0)
                    {


                        return new Image(fileName);
                    }
                    else
                        return null;
                }
                else
                    return null;
            }


        }


        private string GetThumbnailFilePath()
        {
            // Reseeded from the clock's ticks, truncated to int, on every call.
            Random randomNumber = new Random((int)DateTime.Now.Ticks);

            bool exitLoop = false;
            string fileReturn = "";
            int Cnt = 0;

            while (!exitLoop)
            {

                // Next excludes the upper bound, so Indx is always a valid index into the array.
                int Indx = randomNumber.Next(0, _thumbNails.Length);

                if (!_thumbNails[Indx].EndsWith("_temp.jpg"))
                {
                    fileReturn = string.Format("file://{0}", _thumbNails[Indx]);

                    exitLoop = true;
                }

                Cnt++;

                // Caps the search: after the 16th draw Cnt is 16 and the loop ends with an empty
                // path, which is what happens when every file is a _temp.jpg.
                if (Cnt > 15)
                {
                    exitLoop = true;
                    fileReturn = "";
                }
            }

            return fileReturn;
        }
    }
    #endregion
}
