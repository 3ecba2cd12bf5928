// Stand-in for Android.Util: IAttributeSet (the attributes of one layout XML element), LruCache (Java's
// LruCache: size-bounded, least-recently-used first out, sizes from SizeOf), Size, and Log (written to the
// .NET trace and kept for the host in AndroidStandIn.AndroidHost.LogEntries).
using System.Xml.Linq;

namespace Android.Util
{
    public interface IAttributeSet : Android.Runtime.IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string? GetAttributeValue(string? namespaceUri, string name);
    }

    /// <summary>The attributes of one element of a layout file.</summary>
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        public const string AndroidNs = "http://schemas.android.com/apk/res/android";
        public const string AppNs = "http://schemas.android.com/apk/res-auto";

        private readonly XAttribute[] _attributes;

        public XmlAttributeSet(XElement element)
        {
            Element = element;
            _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray();
        }

        public XElement Element { get; }

        public int AttributeCount => _attributes.Length;

        public string GetAttributeName(int index) => _attributes[index].Name.LocalName;

        public string GetAttributeValue(int index) => _attributes[index].Value;

        public string? GetAttributeValue(string? namespaceUri, string name)
            => (string?)Element.Attribute(namespaceUri == null ? XName.Get(name) : XName.Get(name, namespaceUri));

        /// <summary>An android: attribute.</summary>
        public string? Android(string name) => GetAttributeValue(AndroidNs, name);
    }

    public class LruCache : Java.Lang.Object
    {
        private readonly LinkedList<KeyValuePair<Java.Lang.Object, Java.Lang.Object>> _order = new();
        private readonly Dictionary<Java.Lang.Object, LinkedListNode<KeyValuePair<Java.Lang.Object, Java.Lang.Object>>> _map = new();
        private int _maxSize;
        private int _size;

        public LruCache(int maxSize)
        {
            if (maxSize <= 0)
            {
                throw new Java.Lang.IllegalArgumentException("maxSize <= 0");
            }

            _maxSize = maxSize;
        }

        protected LruCache(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int MaxSize() => _maxSize;

        public int Size()
        {
            lock (_map)
            {
                return _size;
            }
        }

        public Java.Lang.Object? Get(Java.Lang.Object key)
        {
            if (key == null)
            {
                throw new Java.Lang.NullPointerException("key == null");
            }

            lock (_map)
            {
                if (!_map.TryGetValue(key, out var node))
                {
                    return null;
                }

                _order.Remove(node);
                _order.AddLast(node);
                return node.Value.Value;
            }
        }

        public Java.Lang.Object? Put(Java.Lang.Object key, Java.Lang.Object value)
        {
            if (key == null || value == null)
            {
                throw new Java.Lang.NullPointerException("key == null || value == null");
            }

            Java.Lang.Object? previous = null;
            lock (_map)
            {
                _size += SafeSizeOf(key, value);
                if (_map.Remove(key, out var old))
                {
                    _order.Remove(old);
                    previous = old.Value.Value;
                    _size -= SafeSizeOf(key, previous);
                }

                _map[key] = _order.AddLast(new KeyValuePair<Java.Lang.Object, Java.Lang.Object>(key, value));
            }

            if (previous != null)
            {
                EntryRemoved(false, key, previous, value);
            }

            TrimToSize(_maxSize);
            return previous;
        }

        public Java.Lang.Object? Remove(Java.Lang.Object key)
        {
            Java.Lang.Object? previous = null;
            lock (_map)
            {
                // A null key reaches Dictionary.Remove unchecked and throws ArgumentNullException
                // in this stub, whereas Android's LruCache.remove throws NullPointerException("key
                // == null").
                if (_map.Remove(key, out var node))
                {
                    _order.Remove(node);
                    previous = node.Value.Value;
                    _size -= SafeSizeOf(key, previous);
                }
            }

            if (previous != null)
            {
                EntryRemoved(false, key, previous, null);
            }

            return previous;
        }

        public void EvictAll() => TrimToSize(-1);

        public virtual void TrimToSize(int maxSize)
        {
            while (true)
            {
                KeyValuePair<Java.Lang.Object, Java.Lang.Object> eldest;
                lock (_map)
                {
                    // If the list empties while _size is still above zero, this stub just returns,
                    // whereas Android's LruCache.trimToSize throws IllegalStateException saying
                    // sizeOf() is reporting inconsistent results.
                    if (_size <= maxSize || _order.First == null)
                    {
                        return;
                    }

                    eldest = _order.First.Value;
                    _order.RemoveFirst();
                    _map.Remove(eldest.Key);
                    _size -= SafeSizeOf(eldest.Key, eldest.Value);
                }

                EntryRemoved(true, eldest.Key, eldest.Value, null);
            }
        }

        protected virtual void EntryRemoved(bool evicted, Java.Lang.Object key, Java.Lang.Object oldValue, Java.Lang.Object? newValue)
        {
        }

        protected virtual int SizeOf(Java.Lang.Object key, Java.Lang.Object value) => 1;

        private int SafeSizeOf(Java.Lang.Object key, Java.Lang.Object value)
        {
            var result = SizeOf(key, value);
            return result < 0 ? throw new Java.Lang.IllegalStateException($"Negative size: {key}={value}") : result;
        }
    }

    public sealed class Size : Java.Lang.Object
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public override bool Equals(Java.Lang.Object? obj) => obj is Size other && other.Width == Width && other.Height == Height;

        public override int GetHashCode() => Height ^ ((Width << 16) | (int)((uint)Width >> 16));

        public override string ToString() => $"{Width}x{Height}";
    }

    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
    }

    public static class Log
    {
        public static int Println(LogPriority priority, string tag, string msg)
        {
            AndroidStandIn.AndroidHost.AddLog(priority, tag, msg);
            System.Diagnostics.Trace.WriteLine($"{priority.ToString()[0]}/{tag}: {msg}");
            return msg.Length;
        }

        public static int Verbose(string tag, string msg) => Println(LogPriority.Verbose, tag, msg);
        public static int Debug(string tag, string msg) => Println(LogPriority.Debug, tag, msg);
        public static int Info(string tag, string msg) => Println(LogPriority.Info, tag, msg);
        public static int Warn(string tag, string msg) => Println(LogPriority.Warn, tag, msg);
        public static int Error(string tag, string msg) => Println(LogPriority.Error, tag, msg);
        public static int Wtf(string tag, string msg) => Println(LogPriority.Assert, tag, msg);
    }
}
