/*
 * Wraps Android's LruCache behind typed keys and values, converting each to a Java object on the
 * way in and back to a .NET object on the way out.
 */
using Android.Runtime;
using Android.Util;
using MapsCompat.Extensions;

namespace MapsCompat;

public class LruCacheExtended<TKey, TValue>
{
    private readonly LruCacheEx _cache;
    private readonly Func<TKey, TValue, int>? _sizeOfDelegate;

    public LruCacheExtended(int maxSize, Func<TKey, TValue, int>? sizeOfDelegate = null)
    {
        _sizeOfDelegate = sizeOfDelegate;
        _cache = new LruCacheEx(maxSize);
        if (sizeOfDelegate != null)
        {
            // Hooked only when a delegate is given; otherwise LruCacheEx falls back to LruCache's
            // own sizing, which counts each entry as one.
            _cache.SizeOfCallback = Sizeof;
        }
    }

    public TValue Put(TKey key, TValue value)
    {
        // Returns the value previously stored under the key, converted back, so the caller can
        // dispose it.
        return _cache.Put(key.ToJavaObject(), value.ToJavaObject()).ToNetObject<TValue>()!;
    }

    public TValue Get(TKey key)
    {
        return _cache.Get(key.ToJavaObject()).ToNetObject<TValue>()!;
    }

    /// <summary>
    /// Called by LruCache whenever it needs an entry's size, turning the Java pair back into typed
    /// values for the delegate.
    /// </summary>
    private int Sizeof(Java.Lang.Object k, Java.Lang.Object v)
    {
        var key = k.ToNetObjectRequired<TKey>();
        var value = v.ToNetObjectRequired<TValue>();
        return _sizeOfDelegate!(key, value);
    }

    private class LruCacheEx : LruCache
    {
        protected LruCacheEx(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public LruCacheEx(int maxSize) : base(maxSize)
        {
        }

        public Func<Java.Lang.Object, Java.Lang.Object, int>? SizeOfCallback { get; set; }

        protected override int SizeOf(Java.Lang.Object key, Java.Lang.Object value) =>
            SizeOfCallback?.Invoke(key, value) ?? base.SizeOf(key, value);
    }
}
