/*
 * Bundles a source media path, a thumbnail target path and a starting frame into one mutable
 * object.
 */
namespace Dalvatec.WMVHelper
{
    internal class ThumbnailPayload
    {
        internal string ThumbnailTargetFilePath;
        internal string SourceMediaFilePath;
        internal int StartFrame;
    }
}
