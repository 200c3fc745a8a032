// Small working replacement of the closed captions part of the DVR-MS library for the member that
// 004's ClearCaptionsCache tool calls. Captions parsed out of a recording are cached in a file
// beside it, named after it with ".captions" added ("show.dvr-ms" has "show.dvr-ms.captions").
// ClearCaptionsCache deletes that file, so the captions are parsed afresh next time; it throws
// FileNotFoundException when the recording itself is missing.
using System.IO;

namespace Meldedex.MediaCenter.Dvrms.ClosedCaptions
{
    public static class ClosedCaptionsParser
    {
        public static void ClearCaptionsCache(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(string.Format("The recording {0} does not exist.", path), path);
            }
            File.Delete(path + ".captions");
        }
    }
}
