/*
 * Caches marker bitmap descriptors under a hash of the icon options, within a 10 MiB budget
 * counted in bitmap bytes.
 */
using Android.Graphics;
using MapsCompat.Model;

namespace MapsCompat;

public class DefaultMarkerIconCache : IMarkerIconCache
{
    public static DefaultMarkerIconCache Instance { get; }  = new DefaultMarkerIconCache();

    /// <summary>
    /// Entries are weighed by Item.ByteCount, so a 100 by 100 ARGB bitmap costs 40,000 of these
    /// 10,485,760 bytes.
    /// </summary>
    private const int CacheSize = 1024*1024*10;

    public IBitmapDescriptor? Get(MarkerIconOptions options)
    {
        var key = GetKey(options);
        return _cache.Get(key)?.BitmapDescriptor;
    }

    public IBitmapDescriptor Put(MarkerIconOptions options, Bitmap bitmap)
    {
        var key = GetKey(options);
        var value = new Item(bitmap);
        // Storing under an existing key disposes the displaced Item, and with it that Item's
        // descriptor.
        _cache.Put(key, value)?.Dispose();
        return value.BitmapDescriptor;
    }

    private static int GetKey(MarkerIconOptions options)
    {
        // The key is the combined hash of these six fields, not the options object itself.
        return HashCode.Combine(options.IconId, options.BackgroundId, options.Size, options.IconPadding, options.IconTintColor, options.BackgroundTintColor);
    }

    private readonly LruCacheExtended<int, Item> _cache = new (CacheSize, (_, item) => item.ByteCount);

    private class Item : Java.Lang.Object
    {
        public Item(Bitmap bitmap)
        {
            ByteCount = bitmap.ByteCount;
            BitmapDescriptor = BitmapDescriptorFactory.FromBitmap(bitmap);
        }

        public bool IsDisposed { get; private set; }

        public int ByteCount { get; }
        public IBitmapDescriptor BitmapDescriptor { get; private set; }

        /// <summary>
        /// Marks the item as disposed and releases its descriptor before the base Java object is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            IsDisposed = true;
            BitmapDescriptor.Dispose();
            base.Dispose(disposing);
        }
    }
}
