// Plain stand-in for the Media Center UI library (Microsoft.MediaCenter.UI): the model objects
// that the add-ins' code-behind hands to their markup pages, and the application thread.
// Media Center's markup engine is not rebuilt; these types only do their plain work.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Threading;

namespace Microsoft.MediaCenter.UI
{
    public interface IModelItemOwner
    {
    }

    /// <summary>An object a page binds to: it raises PropertyChanged and can be disposed.</summary>
    public class ModelItem : IModelItemOwner, INotifyPropertyChanged, IDisposable
    {
        public ModelItem()
        {
        }

        public ModelItem(IModelItemOwner owner)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(property));
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>Invoke raises Invoked.</summary>
    public class Command : ModelItem
    {
        public event EventHandler Invoked;

        public void Invoke()
        {
            EventHandler handler = Invoked;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>A list of options, one of them chosen (the default index when options are set).</summary>
    public class Choice : ModelItem
    {
        private IList _options;
        private int _chosenIndex;
        private int _defaultIndex;

        public IList Options
        {
            get { return _options; }
            set
            {
                _options = value;
                _chosenIndex = _defaultIndex;
                FirePropertyChanged("Options");
            }
        }

        public int DefaultIndex
        {
            get { return _defaultIndex; }
            set
            {
                _defaultIndex = value;
                _chosenIndex = value;
            }
        }

        public int ChosenIndex
        {
            get { return _chosenIndex; }
            set
            {
                _chosenIndex = value;
                FirePropertyChanged("Chosen");
            }
        }

        public object Chosen
        {
            get
            {
                if (_options == null || _chosenIndex < 0 || _chosenIndex >= _options.Count)
                {
                    return null;
                }
                return _options[_chosenIndex];
            }
            set { ChosenIndex = _options.IndexOf(value); }
        }
    }

    /// <summary>A list a page can show.</summary>
    public partial class ArrayListDataSet : ArrayList
    {
    }

    public enum ReleaseBehavior
    {
        DefaultVisualBehavior,
        Dispose,
        ReleaseReference
    }

    public delegate void ItemRequestCallback(object sender, int index, object item);

    /// <summary>
    /// A list whose items are made on request: a slot that holds nothing is filled by
    /// OnRequestItem when it is read.
    /// </summary>
    public class VirtualList : ModelItem, IList
    {
        private readonly ArrayList _items = new ArrayList();

        public ReleaseBehavior VisualReleaseBehavior { get; set; }

        public bool EnableSlowDataRequests { get; set; }

        public int Count
        {
            get { return _items.Count; }
            set
            {
                while (_items.Count > value)
                {
                    _items.RemoveAt(_items.Count - 1);
                }
                while (_items.Count < value)
                {
                    _items.Add(null);
                }
            }
        }

        public object this[int index]
        {
            get
            {
                if (_items[index] == null)
                {
                    OnRequestItem(index, delegate (object sender, int i, object item) { _items[i] = item; });
                }
                return _items[index];
            }
            set { _items[index] = value; }
        }

        protected virtual void OnRequestItem(int index, ItemRequestCallback callback)
        {
        }

        public int Add(object value)
        {
            return _items.Add(value);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public bool Contains(object value)
        {
            return _items.Contains(value);
        }

        public int IndexOf(object value)
        {
            return _items.IndexOf(value);
        }

        public void Insert(int index, object value)
        {
            _items.Insert(index, value);
        }

        public void Remove(object value)
        {
            _items.Remove(value);
        }

        public void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public void CopyTo(Array array, int index)
        {
            for (int i = 0; i < Count; i++)
            {
                array.SetValue(this[i], index + i);
            }
        }

        public object SyncRoot
        {
            get { return _items.SyncRoot; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }
    }

    /// <summary>An image the host would load from its address (file://, resx:// or http).</summary>
    public class Image : ModelItem
    {
        private readonly string _source;

        public Image(string source)
        {
            _source = source;
        }

        public string Source
        {
            get { return _source; }
        }
    }

    public delegate void DeferredHandler(object args);

    /// <summary>
    /// The application thread: calls handed to DeferredInvoke run there one after another, in the
    /// order they were handed in. IsApplicationThread is true on that thread only.
    /// </summary>
    public static partial class Application
    {
        private static readonly BlockingCollection<Action> s_queue = new BlockingCollection<Action>();
        private static readonly Thread s_thread = StartThread();

        private static Thread StartThread()
        {
            Thread thread = new Thread(delegate ()
            {
                foreach (Action call in s_queue.GetConsumingEnumerable())
                {
                    call();
                }
            });
            thread.Name = "Media Center application thread";
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        public static bool IsApplicationThread
        {
            get { return Thread.CurrentThread == s_thread; }
        }

        public static void DeferredInvoke(DeferredHandler method, object args)
        {
            s_queue.Add(delegate () { method(args); });
        }
    }
}
