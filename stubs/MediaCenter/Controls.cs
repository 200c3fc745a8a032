// Plain stand-in for the Media Center UI library (Microsoft.MediaCenter.UI), continued: the text a
// page edits, colours, copying into a list, and work handed to a worker thread whose result comes
// back on the application thread.
using System.Collections;
using System.Threading;

namespace Microsoft.MediaCenter.UI
{
    /// <summary>Text the viewer edits on a page, e.g. with the onscreen keyboard.</summary>
    public class EditableText : ModelItem
    {
    }

    public enum Colors
    {
        Black,
        Transparent
    }

    public struct Color
    {
        private readonly Colors _color;

        public Color(Colors color)
        {
            _color = color;
        }
    }

    public partial class ArrayListDataSet
    {
        /// <summary>The list becomes a copy of the source.</summary>
        public void CopyFrom(ICollection source)
        {
            Clear();
            AddRange(source);
        }
    }

    public static partial class Application
    {
        /// <summary>Runs the worker on a pool thread, then the after-worker call with the same args on the application thread.</summary>
        public static void DeferredInvokeOnWorkerThread(DeferredHandler workerMethod, DeferredHandler afterWorkerMethod, object args)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                workerMethod(args);
                DeferredInvoke(afterWorkerMethod, args);
            });
        }
    }
}
